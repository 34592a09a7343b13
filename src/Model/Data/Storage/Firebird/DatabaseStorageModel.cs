using System;
using System.Collections.Generic;
using System.IO;

using FirebirdSql.Data.FirebirdClient;

using Model.Data;
using Model.Utils;

namespace Model.Data.Storage.Firebird
{
	/// <summary>
	/// What the case storage and the Link2 workspace share: a database file of the embedded
	/// Firebird engine, open on one connection inside one transaction, and the commands their
	/// wrappers run on it.
	/// </summary>
	public abstract class DatabaseStorageModel : IStorageModel
	{
		#region Private data members
		private Model.Data.ServiceEnum service_;
		private FbConnection connection_ = null;
		private FbTransaction transaction_ = null;
		private readonly object sync_ = new object();
		protected string databasePath_ = string.Empty;
		#endregion

		protected DatabaseStorageModel(Model.Data.Storage.Factory.IComponentFactory factory, Model.Data.Components.Components components,
							Model.Algorithms.AlgorithmsCollection algorithmsCollection, Model.Data.ServiceEnum appService, Model.Services.Services services)
			: base(factory, components, algorithmsCollection, services)
		{
			service_ = appService;
		}

		#region Properties

		public override TreeItem Root
		{
			get { return model_; }
			set { model_ = value; }
		}

		public override bool ReadOnlyMode
		{
			get { return readOnlyMode_; }
			set { readOnlyMode_ = value; }
		}

		/// <summary>
		/// Setting a new value raises IsDirtyChanged.
		/// </summary>
		public override bool IsDirty
		{
			get { return isDirty_; }
			set
			{
				if (isDirty_ != value)
				{
					isDirty_ = value;
					OnIsDirtyChanged(value);
				}
			}
		}

		public Model.Data.ServiceEnum Service
		{
			get { return service_; }
		}

		/// <summary>
		/// True while a database is open.
		/// </summary>
		public bool IsOpen
		{
			get { return connection_ != null; }
		}

		internal object SyncRoot
		{
			get { return sync_; }
		}

		#endregion

		#region File operations

		public override bool Delete(string name)
		{
			if (File.Exists(name))
			{
				File.Delete(name);
			}
			return true;
		}

		public override string GetPath()
		{
			return databasePath_;
		}

		#endregion

		#region Database access

		/// <summary>
		/// Connection string of the embedded engine for the file at path.
		/// </summary>
		internal static string ConnectionString(string path)
		{
			FbConnectionStringBuilder builder = new FbConnectionStringBuilder();
			builder.Database = path;
			builder.ServerType = FbServerType.Embedded;
			builder.UserID = "SYSDBA";
			builder.Charset = "UTF8";
			builder.Pooling = false;
			builder.ClientLibrary = Environment.OSVersion.Platform == PlatformID.Unix ? "libfbclient.so.2" : "fbclient.dll";
			return builder.ToString();
		}

		/// <summary>
		/// Creates the database file at path (an existing file is replaced) with the schema's
		/// statements and its version row; fill adds rows in the version row's transaction.
		/// </summary>
		protected static void CreateDatabase(string path, string[] statements, int version, Action<FbConnection, FbTransaction> fill)
		{
			if (File.Exists(path))
			{
				File.Delete(path);
			}

			string connectionString = ConnectionString(path);
			FbConnection.CreateDatabase(connectionString, 8192, true, true);
			using (FbConnection connection = new FbConnection(connectionString))
			{
				connection.Open();
				foreach (string statement in statements)
				{
					using (FbTransaction transaction = connection.BeginTransaction())
					{
						using (FbCommand command = new FbCommand(statement, connection, transaction))
						{
							command.ExecuteNonQuery();
						}
						transaction.Commit();
					}
				}
				using (FbTransaction transaction = connection.BeginTransaction())
				{
					using (FbCommand command = new FbCommand("INSERT INTO DB_INFO (DB_VERSION) VALUES (@p0)", connection, transaction))
					{
						command.Parameters.AddWithValue("@p0", version);
						command.ExecuteNonQuery();
					}
					if (fill != null)
					{
						fill(connection, transaction);
					}
					transaction.Commit();
				}
			}
			FbConnection.ClearAllPools();
		}

		/// <summary>
		/// The schema version written in the database file at path, or -1 when it is not such
		/// a database.
		/// </summary>
		internal static int ReadVersion(string path)
		{
			try
			{
				using (FbConnection connection = new FbConnection(ConnectionString(path)))
				{
					connection.Open();
					using (FbTransaction transaction = connection.BeginTransaction())
					{
						using (FbCommand command = new FbCommand("SELECT MAX(DB_VERSION) FROM DB_INFO", connection, transaction))
						{
							object value = command.ExecuteScalar();
							transaction.Commit();
							return value == null || value is DBNull ? -1 : Convert.ToInt32(value);
						}
					}
				}
			}
			catch (FbException)
			{
				return -1;
			}
		}

		/// <summary>
		/// Opens the file at path and begins the transaction that Save commits.
		/// </summary>
		protected void Connect(string path)
		{
			lock (sync_)
			{
				connection_ = new FbConnection(ConnectionString(path));
				connection_.Open();
				transaction_ = connection_.BeginTransaction();
			}
		}

		/// <summary>
		/// Commits everything written so far and closes the connection.
		/// </summary>
		protected void CommitAndClose()
		{
			lock (sync_)
			{
				transaction_.Commit();
				transaction_.Dispose();
				transaction_ = null;
				connection_.Close();
				connection_.Dispose();
				connection_ = null;
			}
		}

		/// <summary>
		/// Rolls back what is not saved and closes the connection.
		/// </summary>
		protected virtual void Disconnect()
		{
			lock (sync_)
			{
				if (transaction_ != null)
				{
					transaction_.Rollback();
					transaction_.Dispose();
					transaction_ = null;
				}
				if (connection_ != null)
				{
					connection_.Close();
					connection_.Dispose();
					connection_ = null;
				}
			}
		}

		/// <summary>
		/// Command on the open database with values bound as @p0, @p1, ... in order.
		/// </summary>
		internal FbCommand Command(string sql, params object[] values)
		{
			if (connection_ == null)
			{
				throw new ModelException("Model.Error.NotOpened");
			}
			FbCommand command = new FbCommand(sql, connection_, transaction_);
			for (int i = 0; i < values.Length; i++)
			{
				command.Parameters.AddWithValue("@p" + i, values[i] == null ? DBNull.Value : values[i]);
			}
			return command;
		}

		internal virtual int Execute(string sql, params object[] values)
		{
			lock (sync_)
			{
				using (FbCommand command = Command(sql, values))
				{
					return command.ExecuteNonQuery();
				}
			}
		}

		internal object Scalar(string sql, params object[] values)
		{
			lock (sync_)
			{
				using (FbCommand command = Command(sql, values))
				{
					return command.ExecuteScalar();
				}
			}
		}

		/// <summary>
		/// Reads every result row as an array of column values (DBNull becomes null).
		/// </summary>
		internal List<object[]> Query(string sql, params object[] values)
		{
			List<object[]> result = new List<object[]>();
			lock (sync_)
			{
				using (FbCommand command = Command(sql, values))
				{
					using (FbDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							object[] row = new object[reader.FieldCount];
							reader.GetValues(row);
							for (int i = 0; i < row.Length; i++)
							{
								if (row[i] is DBNull)
								{
									row[i] = null;
								}
							}
							result.Add(row);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A new key from the database's sequence.
		/// </summary>
		internal int NextId()
		{
			return Convert.ToInt32(Scalar("SELECT NEXT VALUE FOR GEN_MAIN FROM RDB$DATABASE"));
		}

		#endregion
	}
}
