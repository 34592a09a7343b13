/*
 * Final acquisition wizard page that lists the messages collected on the parent WizardForm and
 * picks the following page from the acquisition type. On entry it locks Back and Cancel, rebuilds
 * the message list, and sets NextPage before the base entry handler runs. The constructor builds
 * the list box before loading the icon and localized titles.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;
using GALRALIX.WizardBurn; 

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Окончание работы мастера
	/// </summary>
	public class AcqResultPage : InteriorPage
	{
		private RennoVia.Controls.MessageListBox listboxMessage;
		private System.ComponentModel.Container components = null;

    private void InitializeComponent()
    {
      this.listboxMessage = new RennoVia.Controls.MessageListBox();
      this.SuspendLayout();
      // 
      // listboxMessage
      // 
      this.listboxMessage.AutoScroll = true;
      this.listboxMessage.AutoScrollMinSize = new System.Drawing.Size(426, 0);
      this.listboxMessage.BackColor = System.Drawing.Color.White;
      this.listboxMessage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.listboxMessage.Location = new System.Drawing.Point(16, 104);
      this.listboxMessage.Name = "listboxMessage";
      this.listboxMessage.SelectedIndex = -1;
      this.listboxMessage.SelectedItem = null;
      this.listboxMessage.Size = new System.Drawing.Size(456, 169);
      this.listboxMessage.Font = new System.Drawing.Font("Arial", 9.25F);
      this.listboxMessage.TabIndex = 9;
      this.listboxMessage.TabStop = false;
      // 
      // AcqResultPage
      // 
      this.Controls.Add(this.listboxMessage);
      this.Name = "AcqResultPage";
      this.VisibleWizardPage = true;
      this.TabStop = false;
      this.Controls.SetChildIndex(this.listboxMessage, 0);
      this.ResumeLayout(false);

    }

		#region IInteriorPage Members

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    public override void OnEnterPage(EventArgs agrs, int PrevPage)
		{
      Wizard.EnableButton(WizardButtons.Back, false);
      Wizard.EnableButton(WizardButtons.Cancel, false);

      // Clearing first stops messages from an earlier visit piling up when the page is entered
      // again.
      listboxMessage.Items.Clear();
      foreach (GALRALIX.AcquisitionResult.Message msg in ((WizardForm)Wizard.Parent).Messages)
      {
        ParseMessageEventArgs m = new ParseMessageEventArgs(msg.Type, msg.Caption, msg.Text);
        listboxMessage.Items.Add(m);
      }
      listboxMessage.Refresh();

      // The acquisition type is compared by its integer value against a member of a different
      // enumeration. SIM and quick acquisition share one next page, and every other type goes to
      // the other page.
      if ((int)Common.AcquisitionManager.AcquisitionType == (int)Acquisitions.SIM)
      {
        NextPage = 32796;
      }
      else if (Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.QuickAcquisition)
      {
        NextPage = 32796;
      }
      else
      {
        NextPage = 32792;
      }
			base.OnEnterPage (agrs, PrevPage);
		}
	
		public override void OnLeavePage(EventArgs args)
		{
			base.OnLeavePage (args);
		}

		#endregion
    public AcqResultPage()
		{
			// This call is required by the Windows.Forms Designer.
      InitializeComponent();
      Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
      Title = Common.ResourceManager.GetString("WizardAcquisition.AcqResultPage.Title");
      Subtitle = Common.ResourceManager.GetString("WizardAcquisition.AcqResultPage.Subtitle");
		}

	}
}
