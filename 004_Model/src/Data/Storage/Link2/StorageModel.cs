using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using FirebirdSql.Data.FirebirdClient;

using Model.Data;
using Model.Utils;
using Model.Data.Storage.Link2.DBTemplate;

namespace Model.Data.Storage.Link2
{
	/// <summary>
	/// A Link2 workspace (.ws): one Firebird database file on the same embedded engine as the
	/// main case, worked on in place inside one transaction. Save commits, Close drops what is not
	/// saved. The workspace has no case tree, so Root stays empty; its records are read and
	/// written through DatabaseWrapper.
	/// </summary>
	public class StorageModel : IStorageModel
	{
		#region Private data members
		private Model.Data.ServiceEnum service_;
		private string databasePath_ = string.Empty;
		private FbConnection connection_ = null;
		private FbTransaction transaction_ = null;
		private readonly object sync_ = new object();
		#endregion

		public StorageModel(Factory.ComponentFactory factory, Model.Data.Components.Link2.Components components,
							Model.Algorithms.Link2.AlgorithmsCollection algorithmsCollection, Model.Data.ServiceEnum appService,
							Model.Services.Link2.Services services)
			: base(factory, components, algorithmsCollection, services)
		{
			service_ = appService;
			services.SetModel(this);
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

		public override Model.Data.Storage.Factory.IComponentFactory Factory
		{
			get { return factory_; }
		}

		public override Model.Services.Services Services
		{
			get { return services_; }
		}

		public override Model.Data.Components.Components Components
		{
			get { return components_; }
		}

		public override Model.Algorithms.AlgorithmsCollection Algorithms
		{
			get { return algorithmsCollection_; }
		}

		public Model.Data.ServiceEnum Service
		{
			get { return service_; }
		}

		public bool IsOpen
		{
			get { return connection_ != null; }
		}

		#endregion

		#region File operations

		/// <summary>
		/// Creates an empty workspace at name (an existing file is replaced) and opens it.
		/// </summary>
		public override bool New(string name)
		{
			Close();

			if (File.Exists(name))
			{
				File.Delete(name);
			}

			string connectionString = Model.Data.Storage.Firebird.StorageModel.ConnectionString(name);
			FbConnection.CreateDatabase(connectionString, 8192, true, true);
			using (FbConnection connection = new FbConnection(connectionString))
			{
				connection.Open();
				foreach (string statement in Template.Statements)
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
						command.Parameters.AddWithValue("@p0", Template.Version);
						command.ExecuteNonQuery();
					}
					transaction.Commit();
				}
			}
			FbConnection.ClearAllPools();

			Open(name);

			OnDatabaseCreated(name);
			return true;
		}

		public override bool Open(string name)
		{
			Close();

			OnDatabaseOpening(name);

			if (!File.Exists(name))
			{
				throw new ModelException("Model.Error.CannotOpen", name);
			}

			try
			{
				lock (sync_)
				{
					connection_ = new FbConnection(Model.Data.Storage.Firebird.StorageModel.ConnectionString(name));
					connection_.Open();
					transaction_ = connection_.BeginTransaction();
					databasePath_ = name;
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message + Environment.NewLine + e.StackTrace, "Link2.StorageModel.Open");
				Disconnect();
				databasePath_ = string.Empty;
				throw new ModelException("Model.Error.CannotOpen", name, e);
			}

			isDirty_ = false;
			OnDatabaseOpened(name);
			return true;
		}

		/// <summary>
		/// Drops what is not saved and closes the workspace.
		/// </summary>
		public override void Close()
		{
			OnDatabaseClosing();
			try
			{
				Disconnect();
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message, "Link2.StorageModel.Close");
			}
			Clear();
			OnDatabaseClosed();
		}

		/// <summary>
		/// Commits everything written so far and goes on in a new transaction.
		/// </summary>
		public override bool Save()
		{
			if (!IsOpen)
			{
				return false;
			}

			OnDatabaseSaving(databasePath_);
			lock (sync_)
			{
				transaction_.Commit();
				transaction_.Dispose();
				transaction_ = connection_.BeginTransaction();
			}
			IsDirty = false;
			OnDatabaseSaved(databasePath_);
			return true;
		}

		/// <summary>
		/// Saves, copies the workspace file to newName and goes on working on the copy.
		/// </summary>
		public override bool SaveAs(string newName)
		{
			if (!IsOpen)
			{
				return false;
			}

			Save();
			string oldName = databasePath_;
			Disconnect();
			File.Copy(oldName, newName, true);
			Open(newName);
			return true;
		}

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

		public override void Clear()
		{
			OnDatabaseClearing();
			databasePath_ = string.Empty;
			isDirty_ = false;
			OnDatabaseCleared();
		}

		#endregion

		#region Database access

		private void Disconnect()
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
		/// Command on the open workspace with values bound as @p0, @p1, ... in order.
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

		internal int Execute(string sql, params object[] values)
		{
			lock (sync_)
			{
				using (FbCommand command = Command(sql, values))
				{
					isDirty_ = true;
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
		/// A new key from the workspace's sequence.
		/// </summary>
		internal int NextId()
		{
			return Convert.ToInt32(Scalar("SELECT NEXT VALUE FOR GEN_MAIN FROM RDB$DATABASE"));
		}

		/// <summary>
		/// The schema version written in the workspace file at path, or -1 when it is not a
		/// workspace.
		/// </summary>
		internal static int ReadVersion(string path)
		{
			try
			{
				using (FbConnection connection = new FbConnection(Model.Data.Storage.Firebird.StorageModel.ConnectionString(path)))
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

		#endregion
	}
}
