using System;
using System.Diagnostics;
using System.IO;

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
	public class StorageModel : DatabaseStorageModel
	{
		#region Private data members
		private string workPath_ = null;
		#endregion

		public StorageModel(Factory.ComponentFactory factory, Model.Data.Components.Components components,
							Model.Algorithms.AlgorithmsCollection algorithmsCollection, Model.Data.ServiceEnum appService, Model.Services.Services services)
			: base(factory, components, algorithmsCollection, appService, services)
		{
			Clear();
		}

		#region Properties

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

		#endregion

		#region File operations

		/// <summary>
		/// Creates an empty case file at name (an existing file is replaced) and opens it.
		/// </summary>
		public override bool New(string name)
		{
			Close();
			CreateDatabase(name, Schema.Statements, Schema.Version, FirebirdCaseWrapper.InsertRoot);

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
				lock (SyncRoot)
				{
					workPath_ = Path.Combine(Path.GetTempPath(), "case-" + Guid.NewGuid().ToString("N") + ".fdb");
					File.Copy(name, workPath_, true);
					File.SetAttributes(workPath_, FileAttributes.Normal);
					Connect(workPath_);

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
		/// Rolls back what is not saved, closes the connection and deletes the working file.
		/// </summary>
		protected override void Disconnect()
		{
			lock (SyncRoot)
			{
				base.Disconnect();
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
			lock (SyncRoot)
			{
				CommitAndClose();
				File.Copy(workPath_, target, true);
				Connect(workPath_);
			}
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
