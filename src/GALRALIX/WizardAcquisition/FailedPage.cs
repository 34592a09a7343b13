/*
 * Shows why an acquisition failed, as rows in a message list. DeviceManagerSessionFailed clears
 * the current session's full-acquisition flag, refills the list with four rows (status, action,
 * result, advice) built from a Status, and then moves the wizard to the failed page that matches
 * the acquisition type. The page change is marshalled through CrossThreadOperation.Invoke.
 * OnEnterPage sets the buttons: Back is enabled only when the page is reached from
 * continue-acquire plug-in selection, which also replaces the list with one fixed message, and
 * Cancel always reads "Close".
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;


using RennoVia.Controls;
using RennoVia.Controls.Wizard;

using GALRALIX.WizardAcquisition;
using GALRALIX.PluginManager;

namespace GALRALIX.WizardAcquisition
{
	public class FailedPage : InteriorPage
	{
        private RennoVia.Controls.MessageListBox	listboxMessage_;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public FailedPage()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp",Common.Service);
			Title = Common.ResourceManager.GetString("WizardAcquisition.FailedPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardAcquisition.FailedPage.Subtitle");
		}

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.listboxMessage_ = new RennoVia.Controls.MessageListBox();
			this.SuspendLayout();
			// 
			// listboxMessage_
			// 
			this.listboxMessage_.AutoScroll = true;
			this.listboxMessage_.AutoScrollMinSize = new System.Drawing.Size(426, 0);
			this.listboxMessage_.BackColor = System.Drawing.Color.White;
			this.listboxMessage_.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.listboxMessage_.Location = new System.Drawing.Point(16, 88);
			this.listboxMessage_.Name = "listboxMessage_";
			this.listboxMessage_.SelectedIndex = -1;
			this.listboxMessage_.SelectedItem = null;
			this.listboxMessage_.Size = new System.Drawing.Size(456, 208);
			this.listboxMessage_.TabIndex = 1;
			// 
			// FailedPage
			// 
			this.Color = System.Drawing.Color.White;
			this.Controls.Add(this.listboxMessage_);
			this.Name = "FailedPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.listboxMessage_, 0);
			this.ResumeLayout(false);

		}
		#endregion

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		public override void OnEnterPage(EventArgs agrs, int PrevPage)
		{
			// Arriving from plug-in selection means the chosen plug-in could not be used, so any
			// earlier rows are replaced by a single explanatory row.
			if (PrevPage == (int)Wizards.WizardPage.CONTINUE_ACQUIRE_PLUGIN_SELECTION)
			{
				listboxMessage_.Items.Clear();

				ParseMessageEventArgs msg = new ParseMessageEventArgs(ParseMessageType.NONE,
					"The plug-in you've selected cannot be used for continue acquisition.",
					"Check if specified plugin exists in plug-ins directory. If so check whether it has been initialized successfully.");

				listboxMessage_.Items.Add(msg);

				Wizard.EnableButton(WizardButtons.Back, true);
				Wizard.EnableButton(WizardButtons.Next, false);
				Wizard.EnableButton(WizardButtons.Cancel, true);
				Wizard.ChangeTextButton(WizardButtons.Cancel, "Close");

				// Makes Back return to the plug-in selection page, so the user can pick another
				// plug-in.
				BackPage = (int)Wizards.WizardPage.CONTINUE_ACQUIRE_PLUGIN_SELECTION;
			}
			else
			{
				Wizard.EnableButton(WizardButtons.Back, false);
				Wizard.EnableButton(WizardButtons.Next, false);
				Wizard.EnableButton(WizardButtons.Cancel, true);
				Wizard.ChangeTextButton(WizardButtons.Cancel, "Close");
			}

			base.OnEnterPage (agrs, PrevPage);
		}

		public void DeviceManagerSessionFailed(Status status)
		{
            Trace.WriteLine("<FailedPage::DeviceManagerSessionFailed>");
			
            // The flag is cleared before the page changes, so anything reading the session
            // afterwards sees a partial acquisition.
            Common.AcquisitionManager.CurrentSession.IsFullAcquisition = false;

            // The rows are added before the page switch, so the page already holds them when it is
            // shown.
            LoadMessage(status);
			
            SwitchToThisPage();

            Trace.WriteLine("</FailedPage::DeviceManagerSessionFailed>");
		}

		private void SwitchToThisPage()
		{
			// Normal and quick acquisition share the FAILED page; continue-acquire has its own
			// page. Any other type throws and no page change happens.
			switch (Common.AcquisitionManager.AcquisitionType)
			{
				case AcquisitionTypes.Acquisition:
					CrossThreadOperation.Invoke(this, () => { Wizard.ChangeWizardPage((int)Wizards.WizardPage.FAILED); });
					break;

				case AcquisitionTypes.QuickAcquisition:
					CrossThreadOperation.Invoke(this, () => { Wizard.ChangeWizardPage((int)Wizards.WizardPage.FAILED); });
					break;

				case AcquisitionTypes.ContinueAcquire:
					CrossThreadOperation.Invoke(this, () => { Wizard.ChangeWizardPage((int)Wizards.WizardPage.CONTINUE_ACQUIRE_FAILED); });
					break;

				default:
					throw new Exception("Unknown Acquisition Type...");
			}
		}

		private void LoadMessage(Status status)
		{
			// Clearing first keeps each failure's four rows from piling up on an earlier failure's
			// rows.
			listboxMessage_.Items.Clear();

			DrawStatus(status);
			DrawAction(status);
			DrawResult(status);
			DrawAdvice(status);
		}


		
		/// <summary>
		/// Displays the failed status message
		/// </summary>
		private void DrawStatus(Status status)
		{
			ParseMessageEventArgs msg = new ParseMessageEventArgs(
				ParseMessageType.ERROR,
				Common.ResourceManager.GetString("WizardAcquisition.FailedPage.MessageType.Status"),
				Common.ResourceManager.GetString("WizardAcquisition.FailedPage.MessageType.Failed"));

			listboxMessage_.Items.Add(msg);
		}

		private void DrawAction(Status status)
		{
			string strStatus = GetAction(status);

			ParseMessageEventArgs msg = new ParseMessageEventArgs(
				ParseMessageType.NONE,
				Common.ResourceManager.GetString("WizardAcquisition.FailedPage.MessageType.Action"),
				strStatus);

			listboxMessage_.Items.Add(msg);
		}

		private void DrawResult(Status status)
		{
			string strStatus = GetResult(status);
			
			ParseMessageEventArgs msg = new ParseMessageEventArgs(
				ParseMessageType.NONE,
				Common.ResourceManager.GetString("WizardAcquisition.FailedPage.MessageType.Result"),
				strStatus);

			listboxMessage_.Items.Add(msg);
		}

		private void DrawAdvice(Status status)
		{
			string strStatus = GetAdvice(status);
			
			ParseMessageEventArgs msg = new ParseMessageEventArgs(
				ParseMessageType.NONE,
				Common.ResourceManager.GetString("WizardAcquisition.FailedPage.MessageType.Advise"),
				strStatus);

			listboxMessage_.Items.Add(msg);
		}

		private string GetAction(Status status)
		{
			return GetCaption(status.Action);
		}

		private string GetAdvice(Status status)
		{
			return GetCaption(status.Advice);
		}

		private string GetResult(Status status)
		{
			return GetCaption(status.Result);
		}

		private string GetCaption(string str)
		{
			// An empty lookup result falls back to the key itself. For example, if Status.Action
			// holds text with no resource entry, that text is shown as it is.
			string strCaption = Common.ResourceManager.GetString(str);
			
			if (string.Empty == strCaption)
			{
				strCaption = str;
			}

			return strCaption;
		}
	}
}
