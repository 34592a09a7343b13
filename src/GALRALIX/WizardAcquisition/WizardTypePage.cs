/*
 * Wizard page where the user chooses between auto-detecting devices and step-by-step selection;
 * the choice decides which page Next leads to. Each radio button's CheckedChanged handler sets
 * NextPage only when its own button becomes checked, so the event from the button being unchecked
 * has no effect. Step selection is the default. For the SmartPhone service, the page forces step
 * selection and advances automatically on entry.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;
using RennoVia.Controls;

using Model.Data;

namespace GALRALIX.WizardAcquisition
{   
    public class WizardTypePage : InteriorPage
    {
        /// <summary>
        /// Target page IDs for the two choices, assigned to NextPage.
        /// </summary>
        private const int AcqParamsPageId = 32786;
        private const int ViewDetectedDevicesPageId = 32788;

        private System.Windows.Forms.GroupBox groupBoxWizardType;
        private System.Windows.Forms.RadioButton radioButtonCustomSelection;
        private System.Windows.Forms.RadioButton radioButtonAutodetect;

        #region EventsHandler

        void radioButtonAutodetect_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.radioButtonAutodetect.Checked)
            {
                this.NextPage = AcqParamsPageId;                
            }
        }

        void radioButtonCustomSelection_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.radioButtonCustomSelection.Checked)
            {
                this.NextPage = ViewDetectedDevicesPageId;                
            }
        }

        #endregion

        /// <summary>
        /// Event handler. Called by Wizard when this wizard page is entered.
        /// Declared as virtual in InteriorPage.
        /// </summary>
        /// <param name="args">Event data.</param>
        /// <param name="PrevPage">Identifier of the previous wizard page.</param>
        public override void OnEnterPage(System.EventArgs args, int PrevPage)
        {            
            // For SmartPhone the choice is skipped: step selection is forced and Next is clicked
            // before the base entry handling runs.
            if (Common.Service == Model.Data.ServiceEnum.SmartPhone)
            {
                radioButtonCustomSelection.Checked = true;
                Wizard.NextClick();
            }

            base.OnEnterPage (args, PrevPage);
        }

        /// <summary>
        /// Event handler. Called by Wizard when currently displayed wizard
        /// page is about to be changed to some another page.
        /// Declared as virtual in InteriorPage.
        /// </summary>
        /// <param name="args">Event data.</param>
        public override void OnLeavePage(System.EventArgs args)
        {                    
            base.OnLeavePage (args);
        }

        #region Form Designer generated code

        /// <summary>
        /// This method initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxWizardType = new System.Windows.Forms.GroupBox();
            this.radioButtonCustomSelection = new System.Windows.Forms.RadioButton();
            this.radioButtonAutodetect = new System.Windows.Forms.RadioButton();
            this.groupBoxWizardType.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxWizardType
            // 
            this.groupBoxWizardType.Controls.Add(this.radioButtonCustomSelection);
            this.groupBoxWizardType.Controls.Add(this.radioButtonAutodetect);
            this.groupBoxWizardType.Location = new System.Drawing.Point(152, 120);
            this.groupBoxWizardType.Name = "groupBoxWizardType";
            this.groupBoxWizardType.Size = new System.Drawing.Size(168, 128);
            this.groupBoxWizardType.TabIndex = 1;
            this.groupBoxWizardType.TabStop = false;
            // 
            // radioButtonCustomSelection
            // 
            this.radioButtonCustomSelection.Checked = true;
            this.radioButtonCustomSelection.Location = new System.Drawing.Point(24, 72);
            this.radioButtonCustomSelection.Name = "radioButtonCustomSelection";
            this.radioButtonCustomSelection.Size = new System.Drawing.Size(112, 24);
            this.radioButtonCustomSelection.TabIndex = 1;
            this.radioButtonCustomSelection.TabStop = true;
            this.radioButtonCustomSelection.Text = "Step Selection";
            this.radioButtonCustomSelection.CheckedChanged += new System.EventHandler(this.radioButtonCustomSelection_CheckedChanged);
            // 
            // radioButtonAutodetect
            // 
            this.radioButtonAutodetect.Location = new System.Drawing.Point(24, 32);
            this.radioButtonAutodetect.Name = "radioButtonAutodetect";
            this.radioButtonAutodetect.Size = new System.Drawing.Size(136, 24);
            this.radioButtonAutodetect.TabIndex = 0;
            this.radioButtonAutodetect.Text = "Auto-detect devices";
            this.radioButtonAutodetect.CheckedChanged += new System.EventHandler(this.radioButtonAutodetect_CheckedChanged);
            // 
            // WizardTypePage
            // 
            this.Controls.Add(this.groupBoxWizardType);
            this.Name = "WizardTypePage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.groupBoxWizardType, 0);
            this.groupBoxWizardType.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public WizardTypePage()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Needed because the designer checks the custom-selection button before its
            // CheckedChanged handler is attached, so that handler never sets the default.
            this.NextPage = ViewDetectedDevicesPageId;
            this.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
            this.Title = Common.ResourceManager.GetString("WizardAcquisition.WizardTypePage.Title");
            this.Subtitle = Common.ResourceManager.GetString("WizardAcquisition.WizardTypePage.Subtitle");             
        }
    }
}
