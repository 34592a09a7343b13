/*
 * Turns selection changes reported by Common.Manager into status bar text, through the
 * constructor, which must be a PDAConstructor. The constructor subscribes to four Manager events
 * and to ModelPool.ModelSwitched, and each model switch hooks DatabaseClosing on the current
 * model. A selected data range or a focused grid cell produces a formatted resource string.
 * Closing the database, selecting a node whose Meaning is not Raw or Unparsed, or selecting a
 * non-null value clears the message by passing null.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using Model.Data;
using Model.Data.Storage;

namespace GALRALIX
{
	public class StatusBar1
	{
		private GuiConstructor constructor;

		public StatusBar1(GuiConstructor constructor)
		{
			this.constructor = constructor;

			Common.Manager.SelectedDataChanged +=	new System.EventHandler(Manager_SelectedDataChanged);
			Common.Manager.GridCellFocusChanged +=	new GridCellFocusCengedDelegate(Manager_SelectedGridCellChanged);
			Common.Manager.SelectedNodeChanged +=	new System.EventHandler(Manager_SelectedNodeChanged);
			Common.Manager.SelectedValueChanged +=	new System.EventHandler(Manager_SelectedValueChanged);

			
			Common.ModelPool.ModelSwitched +=new ModelPool.ModelSwitchedEventHandler(Common_ModelSwitched);

			
		}

		void Common_ModelSwitched(IStorageModel model)
		{
			// Attaches to whatever Common.Model is after the switch; a model that becomes active
			// again is unsubscribed first, so it is subscribed once.
			Common.Model.DatabaseClosing -=new Model.Data.Storage.IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosing);
			Common.Model.DatabaseClosing +=new Model.Data.Storage.IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosing);
		}

		/// <summary>
		/// If constructor is not a PDAConstructor, the as cast yields null and the call throws
		/// NullReferenceException.
		/// </summary>
		private void SetMessage(string message)
		{
			(constructor as PDAConstructor).SetStatusBarMessage(message);
		}

		private void Manager_SelectedDataChanged(object sender, System.EventArgs args)
		{
			// An empty selection clears the text with an empty string, while the other handlers
			// pass null.
			if(!Common.Manager.SelectedData.IsEmpty)
			{
				// Start is passed as the first format argument and End as the second, both turned
				// into strings first.
				string message = string.Format(Common.ResourceManager.GetString("PDAConstructor.Manager_SelectedDataChanged.Text"),
					Common.Manager.SelectedData.Start.ToString(),Common.Manager.SelectedData.End.ToString());

				SetMessage(message);
				return;
			}
			SetMessage("");
		}

		/// <summary>
		/// Column is the first format argument and row the second, with no check on their range.
		/// </summary>
		private void Manager_SelectedGridCellChanged(int col, int row)
		{			
			string message = string.Format(Common.ResourceManager.GetString("PDAConstructor.Manager_SelectedGridCellChanged.Text"),
				col.ToString(),row.ToString());

			SetMessage(message);
		}

		private void Model_DatabaseClosing()
		{
			SetMessage(null);
		}

		private void Manager_SelectedNodeChanged(object sender, System.EventArgs e)
		{			
			// A null node, or a node whose Meaning is Raw or Unparsed, leaves the current message
			// in place.
			if(Common.Manager.SelectedNode!=null)
				if(Common.Manager.SelectedNode.Meaning!=Meaning.Raw&&Common.Manager.SelectedNode.Meaning!=Meaning.Unparsed)			
					SetMessage(null);
		}
		private void Manager_SelectedValueChanged(object sender, System.EventArgs e)
		{			
			if(Common.Manager.SelectedValue!=null)
						SetMessage(null);
		}
	}
}
