/*
 * Final page of the acquisition wizard. On entry it shows a resource message followed by the
 * current session device's full base name. DeviceManagerSessionFinished then routes the wizard to
 * the report page, the detected-devices page or a second finish page. The route depends on whether
 * the parent WizardForm holds messages and on the acquisition type, and several routes clear the
 * session's IsFullAcquisition flag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using Model.Data;
using RennoVia.Controls.Wizard;
using RennoVia.Controls;

namespace GALRALIX.WizardAcquisition
{	
	public class FinishPage : CompletionPage	
	{
		/// <summary>
		/// Page IDs passed to ChangeWizardPage; they must match the IDs the wizard gives those
		/// pages.
		/// </summary>
		private const int FinishPagePage2ID = 32792;
		private const int LastViewDetectedDevicesPageID = 32796;
		private const int ReportPageID = 32800;

		private System.Windows.Forms.Label labelCaption;

		private System.Windows.Forms.Label labelDesc;		

		#region Form Designer generated code

		/// <summary>
		/// This method initializes the component.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelCaption = new System.Windows.Forms.Label();
			this.labelDesc = new System.Windows.Forms.Label();		

			this.SuspendLayout();

			// labelCaption
			//
			this.labelCaption.Font = new System.Drawing.Font("Microsoft Sans Serif",
				12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
				((System.Byte)(0)));
			this.labelCaption.Location = new System.Drawing.Point(184, 16);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new System.Drawing.Size(296, 48);
			this.labelCaption.TabIndex = 1;
			this.labelCaption.Text = "WizardAcquisition.FinishPage.labelCaption.Text";

			// labelDesc
			// 
			this.labelDesc.Location = new System.Drawing.Point(184, 80);
			this.labelDesc.Name = "labelDesc";
			this.labelDesc.Size = new System.Drawing.Size(296, 64);
			this.labelDesc.TabIndex = 2;
			this.labelDesc.Text = String.Empty;

			// Page
			//
			this.BackColor = SystemColors.Window;
			this.Controls.Add(this.labelDesc);
			this.Controls.Add(this.labelCaption);
			this.Name = "FinishPage";
            this.Controls.SetChildIndex(this.labelCaption, 0);
            this.Controls.SetChildIndex(this.labelDesc, 0);
			this.ResumeLayout(false);
            
            this.TabStop = false;
		}
		#endregion

		public override void OnEnterPage(System.EventArgs args, int PrevPage)
		{
            string labelMsg = Common.ResourceManager.GetString("WizardAcquisition.FinishPage.labelDesc.Text");
            // The description is rebuilt on every entry, replacing any text the constructor set:
            // message, then device name, then a period.
            labelDesc.Text = labelMsg + Common.AcquisitionManager.CurrentSession.DeviceNode.GetPath().FullBaseName + ".";

            this.TabStop = false;            
            Wizard.SelectControl();
            Manager.GUIFactory.MainForm.Activate();
            
			base.OnEnterPage (args, PrevPage);
		}

        public void DeviceManagerSessionFinished()
        {
            System.Diagnostics.Trace.WriteLine("<FinishPage::DeviceManagerSessionFinished>");
            // When the current plugin is not to continue, the session is marked as not a full
            // acquisition before any routing.
            if (!Common.AcquisitionManager.ContinueAcquisitionCurrentPlugin)
            {
                Common.AcquisitionManager.CurrentSession.IsFullAcquisition = false;                
            }

            // Pending messages take priority: Acquisition and QuickAcquisition go to the report
            // page, and any other type returns to the detected-devices list as a partial
            // acquisition.
            if ((this.Wizard.Parent as WizardForm).Messages.Count > 0)
            {
                if (Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.Acquisition)
                {
                    this.Wizard.ChangeWizardPage(ReportPageID);
                    return;
                }
                else if (Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.QuickAcquisition)
                {
                    this.Wizard.ChangeWizardPage(ReportPageID);
                    return;
                }
                else     // BASIC continue
                {
                    Common.AcquisitionManager.CurrentSession.IsFullAcquisition = false;
                    this.Wizard.ChangeWizardPage(LastViewDetectedDevicesPageID);
                    return;
                }
            }

            // With no messages, ContinueAcquire goes to the second finish page; any type not
            // listed here leaves the current page unchanged.
            switch (Common.AcquisitionManager.AcquisitionType)
            {
                case AcquisitionTypes.Acquisition:
                case AcquisitionTypes.QuickAcquisition:
                    this.Wizard.ChangeWizardPage(LastViewDetectedDevicesPageID);
                    break;
                case AcquisitionTypes.ContinueAcquire:
                    Common.AcquisitionManager.CurrentSession.IsFullAcquisition = false;
                    this.Wizard.ChangeWizardPage(FinishPagePage2ID);
                    break;
            }


            System.Diagnostics.Trace.WriteLine("</FinishPage::DeviceManagerSessionFinished>");
        }

		/// <summary>
		/// Default constructor.
		/// </summary>
		public FinishPage()
		{				
			InitializeComponent();

            this.WatermarkImage = Common.ResourceManager.GetImage( "logo.bmp", Common.Service );
            // For other types only the caption is set here; the description is filled in by
            // OnEnterPage.
            if (Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ContinueAcquire)
            {
                this.labelCaption.Text = Common.ResourceManager.GetString("WizardAcquisition.Continue.FinishPage.labelCaption.Text");
                this.labelDesc.Text   = Common.ResourceManager.GetString("WizardAcquisition.Continue.FinishPage.labelDesc.Text");
            }
            else
            this.labelCaption.Text = Common.ResourceManager.GetString("WizardAcquisition.FinishPage.labelCaption.Text");
		}	
	}
}
