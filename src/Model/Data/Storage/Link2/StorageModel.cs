using System;
using System.Diagnostics;
using System.IO;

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
	public class StorageModel : Model.Data.Storage.Firebird.DatabaseStorageModel
	{
		public StorageModel(Factory.ComponentFactory factory, Model.Data.Components.Link2.Components components,
							Model.Algorithms.Link2.AlgorithmsCollection algorithmsCollection, Model.Data.ServiceEnum appService,
							Model.Services.Link2.Services services)
			: base(factory, components, algorithmsCollection, appService, services)
		{
			services.SetModel(this);
		}

		#region Properties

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

		#endregion

		#region File operations

		/// <summary>
		/// Creates an empty workspace at name (an existing file is replaced) and opens it.
		/// </summary>
		public override bool New(string name)
		{
			Close();
			CreateDatabase(name, Template.Statements, Template.Version, null);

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
				Connect(name);
				databasePath_ = name;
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
			lock (SyncRoot)
			{
				CommitAndClose();
				Connect(databasePath_);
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

		public override void Clear()
		{
			OnDatabaseClearing();
			databasePath_ = string.Empty;
			isDirty_ = false;
			OnDatabaseCleared();
		}

		#endregion

		#region Database access

		/// <summary>
		/// Every write marks the workspace as changed.
		/// </summary>
		internal override int Execute(string sql, params object[] values)
		{
			int count = base.Execute(sql, values);
			isDirty_ = true;
			return count;
		}

		#endregion
	}
}
