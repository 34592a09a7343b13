using System;
using System.Diagnostics;

using Model.Data;
using Model.Data.Old;
using Model.Data.Storage;
using Model.Data.Storage.Factory;
using Model.Data.Storage.Old.Factory;
using Model.Data.Components.Old;

using Foundation;

using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Storage;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel.Storage.Ole2.Windows;

using Model.Services.Old;
using Model.Algorithms.Old;
using Exception = System.Exception;

namespace Model.Data.Storage.Old
{
	/// <summary>
	/// Storage model over the old database. It routes work through the static
	/// GALRALIX.DatabaseModel.Common.
	/// </summary>
	public class StorageModel : IStorageModel
	{
		#region Private data members
		private Model.Data.ServiceEnum service_;
		private string databasePath_ = string.Empty;
		#endregion
		
		public StorageModel(IComponentFactory factory, Model.Data.Components.Components components,
							Model.Algorithms.AlgorithmsCollection algorithmsCollection, Model.Data.ServiceEnum appService, Model.Services.Services services)
		 : base(factory, components, algorithmsCollection, services)
		{
			service_ = appService;
			
			// Common.Service is process-wide and read by the storage wrappers and GridValue.Save.
			// It must be set before Init.
			GALRALIX.DatabaseModel.Common.Service = service_;
			GALRALIX.DatabaseModel.Common.Init();
		}
		
		public override TreeItem Root {
			get {
				return model_;
			}
			set {
				model_ = value;
			}
		}
		
		public override bool ReadOnlyMode {
			get {
				return readOnlyMode_;
			}
			set {
				readOnlyMode_ = value;
			}
		}

		/// <summary>
		/// The factory is rebound to this model on every read. It must be the old ComponentFactory,
		/// or the cast yields null and this throws. Services, Components and Algorithms follow the
		/// same rule.
		/// </summary>
		public override IComponentFactory Factory {
			get {
				(factory_ as ComponentFactory).SetModel(this);
				
				return factory_;
			}
		}

		public override Services.Services Services {
			get {
				(services_ as Services.Old.Services).SetModel(this);
				
				return services_;
			}
		}
		
		public override bool New(string name)
		{
			throw new NotSupportedException();
		}
		
		/// <summary>
		/// Closes the current database first. Open failures are traced and swallowed, and false
		/// is returned. After a successful open the root is built over the old data tree, the case
		/// info is read from the old view, and OnDatabaseOpened fires.
		/// </summary>
		public override bool Open(string name)
		{
			Close();
			
			// Fire DatabaseOpening Event
			OnDatabaseOpening(name);
			
			try
			{
				GALRALIX.DatabaseModel.Common.Model.Open(name);

				databasePath_ = name;
				model_ = new Model.Data.Old.TreeItem(this, GALRALIX.DatabaseModel.Common.Data.Root, null, string.Empty,
				                                     Model.Data.Meaning.Root, Model.Data.DataType.None);
				LoadCaseInfo();

				// Fire DatabaseOpened Event
				OnDatabaseOpened(name);
			}
			catch (Exception e)
			{
				Trace.WriteLine("Message", e.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Copies the Name/Value rows of the old view's case info grid whose names are case info
		/// fields; fields without a row are left empty.
		/// </summary>
		private void LoadCaseInfo()
		{
			Model.Data.CaseInfo info = Components.CaseInfo.GetCaseInfo();
			foreach (string field in Model.Data.CaseInfo.FieldNames)
			{
				info[field] = string.Empty;
			}

			GALRALIX.DatabaseModel.View view = GALRALIX.DatabaseModel.Common.View;
			GridValue grid = (view != null && view.CaseInfo != null) ? view.CaseInfo.GridValue : null;
			if (grid == null || grid.Columns.Count < 2)
				return;

			foreach (GALRALIX.DatabaseModel.Database.Row row in grid.Rows)
			{
				Value name = row[grid.Columns[0]];
				Value value = row[grid.Columns[1]];
				if (name != null && Array.IndexOf(Model.Data.CaseInfo.FieldNames, name.ToString()) >= 0)
				{
					info[name.ToString()] = value == null ? string.Empty : value.ToString();
				}
			}
		}
		
		/// <summary>
		/// Both closing events fire and the path is cleared even when closing fails.
		/// </summary>
		public override void Close()
		{
			// Fire DatabaseClosing Event
			OnDatabaseClosing();
			
			try
			{
				Clear();
				
				GALRALIX.DatabaseModel.Common.Model.Close();
			}
			catch (Exception e)
			{
				Trace.WriteLine("Message", e.Message);
			}

			databasePath_ = string.Empty;
			
			// Fire DatabaseClosed Event
			OnDatabaseClosed();
		}
	
		public override bool Save()
		{			
			// Fire DatabaseSaving Event
			OnDatabaseSaving(databasePath_);

			// Fire DatabaseSaved Event
			OnDatabaseSaved(databasePath_);
			
			return true;
		}
		
		public override bool SaveAs(string newName)
		{			
			return true;
		}
		
		public override bool Delete(string name)
		{			
			return true;
		}
		
		public override string GetPath()
		{
			return databasePath_;
		}
				
		public override bool IsDirty
		{
			get {
				return isDirty_;
			}
			set {
				isDirty_ = value;
			}
		}
		
		/// <summary>
		/// Replaces the root with an empty Root item and resets path and dirty flag between the
		/// clearing and cleared events.
		/// </summary>
		public override void Clear()
		{
			OnDatabaseClearing();
			
			model_ = new Model.Data.Old.TreeItem(this, null, null, string.Empty, Model.Data.Meaning.Root, Model.Data.DataType.None);
			
			databasePath_ = string.Empty;
			IsDirty = false;
			
			OnDatabaseCleared();
		}

		#region Properties
		public override Model.Data.Components.Components Components {
			get {
				(components_ as Model.Data.Components.Old.Components).SetModel(this);
				
				return components_;
			}
		}
		
		public override Model.Algorithms.AlgorithmsCollection Algorithms {
			get {
				(algorithmsCollection_ as Model.Algorithms.Old.AlgorithmsCollection).SetModel(this);
				
				return algorithmsCollection_;
			}
		}

		#endregion
	}	
}
