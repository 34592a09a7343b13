/*
 * Dockable document tab that fills itself with a grid and shows only while the selected node is a
 * table. Selection changes reach ReDraw, which either repopulates the grid or clears it and hides
 * the tab. On each model switch it reattaches to the current model's events: saving stores the
 * grid's column settings, and closing hides the tab. UnhookFromManager detaches every
 * subscription.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

using GALRALIX.GUI;
using Model.Data;
using ExportLibrary;
using Utils;

using DockState = WeifenLuo.WinFormsUI.Docking.DockState;
using Elegant.Grid;

namespace GALRALIX
{
	public class GridTabPage : TabViewPage
	{
		public ElegantGridControl dataGrid;
		
		public GridTabPage()
		{	
			GridLicenser.LicenseKey = "GRID-LICENSE-KEY-PLACEHOLDER";
			InitializeComponent();
			Initialization();
			
		}
		
		private void InitializeComponent()
		{

		}

		private void Initialization()
		{
			dataGrid = new ElegantGridControl();
			dataGrid.Dock = DockStyle.Fill;
			Controls.Add(dataGrid);
			
			// HideOnClose keeps the tab alive after the user closes it, so ReDraw can show it
			// again.
			DockAreas = DockAreas.Document;
			HideOnClose = true;
			Icon = Common.ResourceManager.GetIcon("DockablePanels.Grid.ico");
		}

		#region hooking
		
		private void HookToModel()
		{
			Common.Model.DatabaseSaving += new Model.Data.Storage.IStorageModel.DatabaseSaveEventHandler(Model_DatabaseSaving);			
			Common.Model.DatabaseClosing += new Model.Data.Storage.IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosing);
		}
		
		/// <summary>
		/// Removing with new delegate instances works because delegates compare equal by target and
		/// method.
		/// </summary>
		private void UnhookFromModel()
		{
			Common.Model.DatabaseSaving -= new Model.Data.Storage.IStorageModel.DatabaseSaveEventHandler(Model_DatabaseSaving);			
			Common.Model.DatabaseClosing -= new Model.Data.Storage.IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosing);		
		}
		
		private void Model_DatabaseClosing()
		{
			OnMenuStatusChanged(false);
			Hide();
		}
		
		#region copy implementation
		/// <summary>
		/// Only acts while this tab is active, and skips hex-typed values. Any failure is shown in
		/// a message box instead of propagating.
		/// </summary>
		private void Manager_Copy()
		{
			try
			{
				if (IsActivated)
				{
					if ((dataGrid.FocusedCell.DataValue as Model.Data.AbstractItemModel).DataType != Model.Data.DataType.Hex)
					{
						System.Windows.Forms.Clipboard.SetDataObject((dataGrid.FocusedCell.DataValue as Model.Data.AbstractItemModel).ToString());
					}
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message);
			}

		}	
		#endregion
		#endregion
		
		#region editting
		public override void Repopulate()
		{
			dataGrid.Repopulate();
		}
		#endregion
		
		#region handlers
		public override void ReDraw()
		{
			// The grid is shown only for table nodes (the grid reads the node as a Table). Any other selection clears and hides it.
			if (Common.Manager.SelectedNode is Model.Data.Table)
			{	
				Common.Manager.CurrentFile = true;
				OnMenuStatusChanged(true);
				
				// A tab the user hid stays hidden but is still repopulated.
				if (!IsCustomHidden)
					Show(Common.Manager.DockPanel, DockState.Document);

				Repopulate();
			}
			else
			{
				OnMenuStatusChanged(false);
				dataGrid.Clear();
				Hide();
			}
		}
		
		protected override void HookToManager()
		{
			Common.ModelPool.ModelSwitched += Common_ModelSwitched;
			Common.Manager.Copy += new GuiEventHandler(Manager_Copy);
			
			base.HookToManager();
		}

		/// <summary>
		/// Removing before adding stops a handler already on Common.Model from being attached
		/// twice; removing one that isn't attached does nothing.
		/// </summary>
		private void Common_ModelSwitched(Model.Data.Storage.IStorageModel model)
		{
			UnhookFromModel();
			HookToModel();
		}

		protected override void UnhookFromManager()
		{
			UnhookFromModel();
			Common.ModelPool.ModelSwitched -= Common_ModelSwitched;
			Common.Manager.Copy -= new GuiEventHandler(Manager_Copy);			
			
			base.UnhookFromManager();
		}

		/// <summary>
		/// ReDraw touches controls, so it runs through CrossThreadOperation.Invoke with this
		/// control instead of being called directly.
		/// </summary>
		protected override void Manager_SelectedNodeChanged(object sender, EventArgs args)
		{
			CrossThreadOperation.Invoke(this, () => { ReDraw(); });
		}

		private void Model_DatabaseSaving(string filename)
		{
			dataGrid.SaveColumnsSettings();
		}
		#endregion
	}
}
