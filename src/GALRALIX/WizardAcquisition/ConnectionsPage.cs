/*
 * Wizard page that lists the connections of the current acquisition session's plugin as radio
 * buttons. OnEnterPage subscribes to the checked event, refills the list from Plugin.Connections,
 * checks the first entry and sets up the Next button. OnLeavePage passes the checked index to the
 * plugin's SelectConnection. It also stores the matching string in SummaryInfo.Connection, then
 * unsubscribes. The constructor replaces the designer text with resource strings and loads the
 * icon.
 */
using System;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardAcquisition
{
	public class ConnectionsPage : InteriorPage
	{
		private System.Windows.Forms.Label labelMain;
		private GALRALIX.Controls.RadioButtonsList radioButtonsListConnections;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The list indices map onto this array, because captions are added in array order and
		/// Sorted is false.
		/// </summary>
		string[] connections_;

		private void SetupNextButton()
		{
			// Next is disabled when the list is empty and enabled as soon as it has at least one
			// entry.
			Wizard.EnableButton(WizardButtons.Next, (0 == radioButtonsListConnections.ItemsCount ? false : true));
		}

		private void InitializeComponent()
		{
			this.labelMain = new System.Windows.Forms.Label();
			this.radioButtonsListConnections = new GALRALIX.Controls.RadioButtonsList();
			this.SuspendLayout();
			// 
			// labelMain
			// 
			this.labelMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelMain.Location = new System.Drawing.Point(10, 80);
			this.labelMain.Name = "labelMain";
			this.labelMain.Size = new System.Drawing.Size(224, 24);
			this.labelMain.TabIndex = 0;
			this.labelMain.Text = "WizardAcquisition.ConnectionPage.labelMain.Text";
			this.labelMain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// radioButtonsListConnections
			// 
			this.radioButtonsListConnections.AutoScrollList = true;
			this.radioButtonsListConnections.BoldOnCheck = true;
			this.radioButtonsListConnections.ColumnCount = 1;
			this.radioButtonsListConnections.Location = new System.Drawing.Point(13, 107);
			this.radioButtonsListConnections.Name = "radioButtonsListConnections";
			this.radioButtonsListConnections.RadioButtonBoldFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.radioButtonsListConnections.RadioButtonDefaultFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.radioButtonsListConnections.RadioButtonDefaultSize = new System.Drawing.Size(400, 20);
			this.radioButtonsListConnections.Size = new System.Drawing.Size(463, 193);
			this.radioButtonsListConnections.Sorted = false;
			this.radioButtonsListConnections.TabIndex = 6;
			// 
			// ConnectionsPage
			// 
			this.Controls.Add(this.radioButtonsListConnections);
			this.Controls.Add(this.labelMain);
			this.Name = "ConnectionsPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelMain, 0);
			this.Controls.SetChildIndex(this.radioButtonsListConnections, 0);
			this.ResumeLayout(false);

		}

		private void GetConnections()
		{
			radioButtonsListConnections.Clear();

			// A null Connections array would make the foreach below throw NullReferenceException.
			connections_ = Common.AcquisitionManager.CurrentSession.Plugin.Connections;
			
			foreach(string connection in connections_)
			{
				radioButtonsListConnections.Captions.Add(connection);
			}

			radioButtonsListConnections.RefreshList();
			radioButtonsListConnections.CheckedIndex = 0;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			// The handler is added on each entry and removed in OnLeavePage, so each visit holds
			// one subscription.
			radioButtonsListConnections.OnRadioButtonChecked += new GALRALIX.Controls.RadioButtonsList.RadioButtonCheckedEventHandler(this.radioButtonsListConnections_OnRadioButtonChecked);

			radioButtonsListConnections.Clear();

			GetConnections();

			SetupNextButton();

			radioButtonsListConnections.Focus();

			base.OnEnterPage (args, PrevPage);
		}

		public override void OnLeavePage(EventArgs args)
		{
			// A CheckedIndex of -1 means nothing is checked, so the plugin and the summary keep
			// their earlier values.
			if(radioButtonsListConnections.CheckedIndex != -1)
			{
				Common.AcquisitionManager.CurrentSession.Plugin.SelectConnection(radioButtonsListConnections.CheckedIndex);
				// The plugin gets the index while the summary gets the caption text, and both
				// refer to the same connections_ entry.
				Common.AcquisitionManager.CurrentSession.SummaryInfo.Connection = connections_[radioButtonsListConnections.CheckedIndex];
			}

			radioButtonsListConnections.OnRadioButtonChecked -= new GALRALIX.Controls.RadioButtonsList.RadioButtonCheckedEventHandler(this.radioButtonsListConnections_OnRadioButtonChecked);

			base.OnLeavePage (args);
		}

		public override void OnBack(EventArgs args, ref int pageBack)
		{
			base.OnBack (args, ref pageBack);
		}

		public override void OnNext(EventArgs args, ref int pageNext)
		{
			base.OnNext (args, ref pageNext);
		}

		public override void OnCancel(EventArgs e)
		{
			base.OnCancel (e);
		}

		/// <summary>
		/// Checking any entry enables Next, even if SetupNextButton disabled it.
		/// </summary>
		private void radioButtonsListConnections_OnRadioButtonChecked()
		{
			Wizard.EnableButton(WizardButtons.Next, true);
		}

		public ConnectionsPage()
		{
			InitializeComponent();

			this.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);

			this.Title = Common.ResourceManager.GetString("WizardAcquisition.ConnectionPage.Title");
			this.Subtitle = Common.ResourceManager.GetString("WizardAcquisition.ConnectionPage.Subtitle");
			// This overwrites the resource key that InitializeComponent set as placeholder text.
			this.labelMain.Text = Common.ResourceManager.GetString("WizardAcquisition.ConnectionPage.labelMain.Text");
			
		}
	}
}
