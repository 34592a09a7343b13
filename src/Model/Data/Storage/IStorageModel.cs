using System;

namespace Model.Data.Storage
{
	/// <summary>
	/// A case storage: its tree, the factory that creates items in it, its components,
	/// services and algorithms, the file operations (New, Open, Save, SaveAs, Close) and the
	/// events that tell the views about them.
	/// </summary>
	public abstract class IStorageModel
	{
		public delegate void DatabaseOpenEventHandler(string fileName);
		public delegate void DatabaseCloseEventHandler();
		public delegate void DatabaseCreateEventHandler(string fileName);
		public delegate void DatabaseSaveEventHandler(string fileName);
		public delegate void DatabaseCleareEventHandler();
		public delegate void DatabaseAcquiredEventHandler();
		public delegate void DatabaseChangedEventHandler(object sender, EventArgs e);
		public delegate void IsDirtyChangedEventHandler(bool value);
		public delegate void NodeDeletedEventHandler(TreeItem node);
		public delegate void EnableCancelButtonEventHandler(bool enable);

		public event DatabaseOpenEventHandler DatabaseOpening;
		public event DatabaseOpenEventHandler DatabaseOpened;
		public event DatabaseCloseEventHandler DatabaseClosing;
		public event DatabaseCloseEventHandler DatabaseClosed;
		public event DatabaseCreateEventHandler DatabaseCreated;
		public event DatabaseSaveEventHandler DatabaseSaving;
		public event DatabaseSaveEventHandler DatabaseSaved;
		public event DatabaseCleareEventHandler DatabaseClearing;
		public event DatabaseCleareEventHandler DatabaseCleared;
		public event DatabaseAcquiredEventHandler DatabaseAcquired;
		public event DatabaseChangedEventHandler DatabaseChanged;
		public event IsDirtyChangedEventHandler IsDirtyChanged;
		public event NodeDeletedEventHandler NodeDeleting;
		public event NodeDeletedEventHandler NodeDeleted;
		public event EnableCancelButtonEventHandler EnableCancelButton;

		protected Factory.IComponentFactory factory_;
		protected Model.Data.Components.Components components_;
		protected Model.Algorithms.AlgorithmsCollection algorithmsCollection_;
		protected Model.Services.Services services_;
		protected TreeItem model_ = null;
		protected bool readOnlyMode_ = false;
		protected bool isDirty_ = false;

		public IStorageModel(Factory.IComponentFactory factory, Model.Data.Components.Components components,
			Model.Algorithms.AlgorithmsCollection algorithmsCollection, Model.Services.Services services)
		{
			factory_ = factory;
			components_ = components;
			algorithmsCollection_ = algorithmsCollection;
			services_ = services;
		}

		public abstract TreeItem Root { get; set; }
		public abstract bool ReadOnlyMode { get; set; }
		public abstract bool IsDirty { get; set; }
		public abstract Factory.IComponentFactory Factory { get; }
		public abstract Model.Services.Services Services { get; }
		public abstract Model.Data.Components.Components Components { get; }
		public abstract Model.Algorithms.AlgorithmsCollection Algorithms { get; }

		public abstract bool New(string name);
		public abstract bool Open(string name);
		public abstract void Close();
		public abstract bool Save();
		public abstract bool SaveAs(string newName);
		public abstract bool Delete(string name);
		public abstract string GetPath();
		public abstract void Clear();

		#region Event raisers

		public void OnDatabaseOpening(string fileName)
		{
			if (DatabaseOpening != null)
			{
				DatabaseOpening(fileName);
			}
		}

		public void OnDatabaseOpened(string fileName)
		{
			if (DatabaseOpened != null)
			{
				DatabaseOpened(fileName);
			}
		}

		public void OnDatabaseClosing()
		{
			if (DatabaseClosing != null)
			{
				DatabaseClosing();
			}
		}

		public void OnDatabaseClosed()
		{
			if (DatabaseClosed != null)
			{
				DatabaseClosed();
			}
		}

		public void OnDatabaseCreated(string fileName)
		{
			if (DatabaseCreated != null)
			{
				DatabaseCreated(fileName);
			}
		}

		public void OnDatabaseSaving(string fileName)
		{
			if (DatabaseSaving != null)
			{
				DatabaseSaving(fileName);
			}
		}

		public void OnDatabaseSaved(string fileName)
		{
			if (DatabaseSaved != null)
			{
				DatabaseSaved(fileName);
			}
		}

		public void OnDatabaseClearing()
		{
			if (DatabaseClearing != null)
			{
				DatabaseClearing();
			}
		}

		public void OnDatabaseCleared()
		{
			if (DatabaseCleared != null)
			{
				DatabaseCleared();
			}
		}

		/// <summary>
		/// Raised by the acquisition and import wizards once new data has been added to the case.
		/// </summary>
		public void OnDatabaseAcquired()
		{
			if (DatabaseAcquired != null)
			{
				DatabaseAcquired();
			}
		}

		public void OnDatabaseChanged()
		{
			if (DatabaseChanged != null)
			{
				DatabaseChanged(this, EventArgs.Empty);
			}
		}

		public void OnIsDirtyChanged(bool value)
		{
			if (IsDirtyChanged != null)
			{
				IsDirtyChanged(value);
			}
		}

		public void OnNodeDeleting(TreeItem node)
		{
			if (NodeDeleting != null)
			{
				NodeDeleting(node);
			}
		}

		public void OnNodeDeleted(TreeItem node)
		{
			if (NodeDeleted != null)
			{
				NodeDeleted(node);
			}
		}

		public void OnEnableCancelButton(bool enable)
		{
			if (EnableCancelButton != null)
			{
				EnableCancelButton(enable);
			}
		}

		#endregion
	}
}
