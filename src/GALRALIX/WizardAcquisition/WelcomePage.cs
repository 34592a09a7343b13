/*
 * First acquisition wizard page, showing a localized caption and description. The text switches to
 * alternate strings when the acquisition type is ContinueAcquire. The constructor creates the
 * labels and then lets InitResources replace their placeholder text. On entry, the Next button is
 * enabled only when the loader reports it is initialized.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardAcquisition
{
  public class WelcomePage : CompletionPage
  {
    Label labelCaption;
    Label labelDesc;

    private void InitializeComponent()
    {
      labelCaption = new Label();
      labelDesc = new Label();
      SuspendLayout();

      labelCaption.Font = new Font("Microsoft Sans Serif", 12, FontStyle.Bold, GraphicsUnit.Point, 0);
      labelCaption.Location = new Point(184, 16);
      labelCaption.Name = "labelCaption";
      labelCaption.Size = new Size(296, 40);
      labelCaption.TabIndex = 1;
      labelCaption.Text = "WizardAcquisition.WelcomePage.labelCaption.Text";
      
      labelDesc.Location = new Point(184, 72);
      labelDesc.Name = "labelDesc";
      labelDesc.Size = new Size(296, 80);
      labelDesc.TabIndex = 2;
      labelDesc.Text = "WizardAcquisition.WelcomePage.labelDesc.Text";

      BackColor = SystemColors.Window;
      Controls.Add(labelDesc);
      Controls.Add(labelCaption);
      Name = "WelcomePage";
      Controls.SetChildIndex(labelCaption, 0);
      Controls.SetChildIndex(labelDesc, 0);
      ResumeLayout(false);
    }
  
		#region IInteriorPage Members
    private void InitResources()
		{
      WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
      labelCaption.Text = Common.ResourceManager.GetString("WizardAcquisition.WelcomePage.labelCaption.Text");
      labelDesc.Text = Common.ResourceManager.GetString("WizardAcquisition.WelcomePage.labelDesc.Text");
	
  		// The continue-acquisition strings overwrite the defaults loaded just above, so every
  		// other acquisition type keeps the default text.
  		if (Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ContinueAcquire)
			{
				labelCaption.Text = Common.ResourceManager.GetString("WizardAcquisition.Continue.WelcomePage.labelCaption.Text");
				labelDesc.Text = Common.ResourceManager.GetString("WizardAcquisition.Continue.WelcomePage.labelDesc.Text");	
			}
		}

		#endregion

    public override void OnEnterPage(EventArgs args, int PrevPage)
    {
      TabStop = false;
      Wizard.EnableButton(WizardButtons.Next, Common.Loader.IsInitialized);

      base.OnEnterPage(args, PrevPage);
    }

    public WelcomePage()
		{
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            InitResources();
		}

	}
}
