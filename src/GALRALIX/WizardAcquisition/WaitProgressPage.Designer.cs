using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GALRALIX.WizardAcquisition
{
	public partial class WaitProgressPage : RennoVia.Controls.Wizard.InteriorPage
	{
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.labelDefault = new System.Windows.Forms.Label();
            this.labelCheckboxDesc = new System.Windows.Forms.Label();
            this.checkPauseBetweenSteps = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // labelDefault
            // 
            this.labelDefault.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelDefault.Location = new System.Drawing.Point(24, 88);
            this.labelDefault.Name = "labelDefault";
            this.labelDefault.Size = new System.Drawing.Size(440, 104);
            this.labelDefault.TabIndex = 0;
            this.labelDefault.Text = "WizardAcquisition.WaitProgressPage.labelDefault.Text";
            // 
            // labelCheckboxDesc
            // 
            this.labelCheckboxDesc.FlatStyle = FlatStyle.System;
            this.labelCheckboxDesc.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.labelCheckboxDesc.Location = new System.Drawing.Point(24, 200);
            this.labelCheckboxDesc.Name = "labelCheckboxDesc";
            this.labelCheckboxDesc.Size = new System.Drawing.Size(440, 72);
            this.labelCheckboxDesc.TabIndex = 1;
            this.labelCheckboxDesc.Text = "WizardAcquisition.WaitProgressPage.labelCheckboxDesc.Text";
            // 
            // checkPauseBetweenSteps
            // 
            this.checkPauseBetweenSteps.FlatStyle = FlatStyle.System;
            this.checkPauseBetweenSteps.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.checkPauseBetweenSteps.Location = new System.Drawing.Point(32, 280);
            this.checkPauseBetweenSteps.Name = "checkPauseBetweenSteps";
            this.checkPauseBetweenSteps.Size = new System.Drawing.Size(432, 24);
            this.checkPauseBetweenSteps.TabIndex = 2;
            this.checkPauseBetweenSteps.Text = "WizardAcquisition.WaitProgressPage.checkPauseBetweenSteps.Text";
            // 
            // WaitProgressPage
            // 
            this.Controls.Add(this.checkPauseBetweenSteps);
            this.Controls.Add(this.labelCheckboxDesc);
            this.Controls.Add(this.labelDefault);
            this.Name = "WaitProgressPage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.labelDefault, 0);
            this.Controls.SetChildIndex(this.labelCheckboxDesc, 0);
            this.Controls.SetChildIndex(this.checkPauseBetweenSteps, 0);
            this.ResumeLayout(false);

		}
	}
}
