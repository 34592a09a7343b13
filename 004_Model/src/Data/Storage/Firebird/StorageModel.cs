using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using FirebirdSql.Data.FirebirdClient;

using Model.Data;
using Model.Utils;

namespace Model.Data.Storage.Firebird
{
	/// <summary>
	/// The main case storage: one Firebird database file per case, used through the embedded
	/// engine. An open case works on a copy of its file in the temporary folder inside one
	/// transaction; Save commits and copies the working file over the case file, SaveAs copies it
	/// to the new path, and Close drops the copy, so the case file changes only on Save.
	/// </summary>
	public class StorageModel : IStorageModel
	{
		#region Private data members
		private Model.Data.ServiceEnum service_;
		private string databasePath_ = string.Empty;
		private string workPath_ = null;
		private FbConnection connection_ = null;
		private FbTransaction transaction_ = null;
		private readonly object sync_ = new object();
		#endregion

		public StorageModel(Factory.ComponentFactory factory, Model.Data.Components.Components components,
							Model.Algorithms.AlgorithmsCollection algorithmsCollection, Model.Data.ServiceEnum appService, Model.Services.Services services)
			: base(factory, components, algorithmsCollection, services)
		{
			service_ = appService;
			Clear();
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

		public override Model.Data.Storage.Factory.IComponentFactory Factory
		{
			get
			{
				(factory_ as Factory.ComponentFactory).SetModel(this);
				return factory_;
			}
		}

		public override Model.Services.Services Services
		{
			get
			{
				(services_ as Model.Services.Firebird.Services).SetModel(this);
				return services_;
			}
		}

		public override Model.Data.Components.Components Components
		{
			get
			{
				(components_ as Model.Data.Components.Firebird.Components).SetModel(this);
				return components_;
			}
		}

		public override Model.Algorithms.AlgorithmsCollection Algorithms
		{
			get
			{
				(algorithmsCollection_ as Model.Algorithms.Firebird.AlgorithmsCollection).SetModel(this);
				return algorithmsCollection_;
			}
		}

		public Model.Data.ServiceEnum Service
		{
			get { return service_; }
		}

		/// <summary>
		/// True while a case is open.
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

		/// <summary>
		/// Creates an empty case file at name (an existing file is replaced) and opens it.
		/// </summary>
		public override bool New(string name)
		{
			Close();

			if (File.Exists(name))
			{
				File.Delete(name);
			}

			string connectionString = ConnectionString(name);
			FbConnection.CreateDatabase(connectionString, 8192, true, true);
			using (FbConnection connection = new FbConnection(connectionString))
			{
				connection.Open();
				foreach (string statement in Schema.Statements)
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
						command.Parameters.AddWithValue("@p0", Schema.Version);
						command.ExecuteNonQuery();
					}
					FirebirdCaseWrapper.InsertRoot(connection, transaction);
					transaction.Commit();
				}
			}
			FbConnection.ClearAllPools();

			Open(name);

			OnDatabaseCreated(name);
			return true;
		}

		/// <summary>
		/// Closes the current case and opens the case file name. Failures are raised as
		/// ModelException with the path as parameter.
		/// </summary>
		public override bool Open(string name)
		{
			Close();

			// Fire DatabaseOpening Event
			OnDatabaseOpening(name);

			if (!File.Exists(name))
			{
				throw new ModelException("Model.Error.CannotOpen", name);
			}

			try
			{
				lock (sync_)
				{
					workPath_ = Path.Combine(Path.GetTempPath(), "case-" + Guid.NewGuid().ToString("N") + ".fdb");
					File.Copy(name, workPath_, true);
					File.SetAttributes(workPath_, FileAttributes.Normal);
					Connect();

					databasePath_ = name;
					model_ = FirebirdCaseWrapper.LoadTree(this);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message + Environment.NewLine + e.StackTrace, "Firebird.StorageModel.Open");
				Disconnect();
				databasePath_ = string.Empty;
				Clear();
				throw new ModelException("Model.Error.CannotOpen", name, e);
			}

			IsDirty = false;

			// Fire DatabaseOpened Event
			OnDatabaseOpened(name);
			return true;
		}

		/// <summary>
		/// Drops every change made since the last Save and closes the case. Both closing events
		/// fire even when nothing is open.
		/// </summary>
		public override void Close()
		{
			// Fire DatabaseClosing Event
			OnDatabaseClosing();

			try
			{
				Disconnect();
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message, "Firebird.StorageModel.Close");
			}

			Clear();

			// Fire DatabaseClosed Event
			OnDatabaseClosed();
		}

		public override bool Save()
		{
			if (!IsOpen)
			{
				return false;
			}

			OnDatabaseSaving(databasePath_);
			CopyWorkingFile(databasePath_);
			IsDirty = false;
			OnDatabaseSaved(databasePath_);
			return true;
		}

		/// <summary>
		/// Writes the case with its unsaved changes to newName and goes on working on that file;
		/// the former case file is left as it was last saved.
		/// </summary>
		public override bool SaveAs(string newName)
		{
			if (!IsOpen)
			{
				return false;
			}

			OnDatabaseSaving(newName);
			CopyWorkingFile(newName);
			databasePath_ = newName;
			IsDirty = false;
			OnDatabaseSaved(newName);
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

		/// <summary>
		/// Replaces the root with an empty, unstored root item and resets path, dirty flag and
		/// components between the clearing and cleared events.
		/// </summary>
		public override void Clear()
		{
			OnDatabaseClearing();

			model_ = new Model.Data.Firebird.TreeItem(this, -1, null, string.Empty, Meaning.Root, IconType.None);
			databasePath_ = string.Empty;
			IsDirty = false;
			if (components_ is Model.Data.Components.Firebird.Components)
			{
				(components_ as Model.Data.Components.Firebird.Components).Reset();
			}

			OnDatabaseCleared();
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

		private void Connect()
		{
			connection_ = new FbConnection(ConnectionString(workPath_));
			connection_.Open();
			transaction_ = connection_.BeginTransaction();
		}

		/// <summary>
		/// Rolls back what is not saved, closes the connection and deletes the working file.
		/// </summary>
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
				if (workPath_ != null)
				{
					try
					{
						File.Delete(workPath_);
					}
					catch (IOException e)
					{
						Trace.WriteLine(e.Message, "Firebird.StorageModel.Disconnect");
					}
					workPath_ = null;
				}
			}
		}

		/// <summary>
		/// Commits, closes the working file, copies it to target and opens it again.
		/// </summary>
		private void CopyWorkingFile(string target)
		{
			lock (sync_)
			{
				transaction_.Commit();
				transaction_.Dispose();
				transaction_ = null;
				connection_.Close();
				connection_.Dispose();
				connection_ = null;

				File.Copy(workPath_, target, true);

				Connect();
			}
		}

		/// <summary>
		/// Command on the open case with values bound as @p0, @p1, ... in order.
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
		/// A new key from the case's sequence.
		/// </summary>
		internal int NextId()
		{
			return Convert.ToInt32(Scalar("SELECT NEXT VALUE FOR GEN_MAIN FROM RDB$DATABASE"));
		}

		/// <summary>
		/// Marks the case as changed. A change of the tree or the attachments also raises
		/// DatabaseChanged; cell and property changes only set the dirty flag.
		/// </summary>
		internal void Changed(bool structural)
		{
			IsDirty = true;
			if (structural)
			{
				OnDatabaseChanged();
			}
		}

		#endregion
	}
}
