/*
 * Shows a read-only summary of the report wizard's current choices on one page.
 * InitializeComponent builds a six-row list filled with placeholders, and OnEnterPage overwrites
 * those rows by index each time the page is entered. The rows alternate resource headings with
 * values indented by ten spaces, read from Common.WizardReportManager.
 */
using System;
using RennoVia.Controls.Wizard;
using RennoVia.Controls;

namespace GALRALIX.WizardReport
{
	public class PreprocessPage : InteriorPage
    {
        private System.Windows.Forms.ListBox PreprocessListBox;
        private System.ComponentModel.IContainer components;

        public PreprocessPage()
        {
            InitializeComponent();
            Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
            Title = Common.ResourceManager.GetString("WizardReport.PreprocessPage.Title");
            Subtitle = Common.ResourceManager.GetString("WizardReport.PreprocessPage.Subtitle");
        }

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

        /// <summary>
        /// The six placeholder rows are needed because OnEnterPage replaces Items[0] to Items[5] by
        /// index rather than adding them, and SelectionMode None keeps every row unselectable.
        /// </summary>
        private void InitializeComponent()
        {
            this.PreprocessListBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // PreprocessListBox
            // 
            this.PreprocessListBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.PreprocessListBox.HorizontalScrollbar = true;
            this.PreprocessListBox.ItemHeight = 16;
            this.PreprocessListBox.Items.AddRange(new object[] {
																   "[]",
																   "[]",
																   "[]",
																   "[]",
																   "[]",
																   "[]"});
            this.PreprocessListBox.Location = new System.Drawing.Point(16, 80);
            this.PreprocessListBox.Name = "PreprocessListBox";
            this.PreprocessListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.PreprocessListBox.Size = new System.Drawing.Size(456, 212);
            this.PreprocessListBox.TabIndex = 1;
            // 
            // PreprocessPage
            // 
            this.Controls.Add(this.PreprocessListBox);
            this.Name = "PreprocessPage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.PreprocessListBox, 0);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Runs on every entry, so values changed on earlier pages show again after going back.
        /// </summary>
        public override void OnEnterPage(System.EventArgs args, int PrevPage)
        {
            base.OnEnterPage(args, PrevPage);

            PreprocessListBox.Items[0] = Common.ResourceManager.GetString("WizardReport.PreprocessPage.PreprocessListBox.Items0");
            PreprocessListBox.Items[1] = "          " + Common.WizardReportManager.SelectedType + " - " + Common.WizardReportManager.SelectedScheme.Name;
            PreprocessListBox.Items[2] = Common.ResourceManager.GetString("WizardReport.PreprocessPage.PreprocessListBox.Items2");
            // Mode Selected shows the ModeComboBox Item2 text, and any other mode shows Item1.
            PreprocessListBox.Items[3] = "          " + ((Common.WizardReportManager.Mode == ReportMode.Selected) ? Common.ResourceManager.GetString("WizardReport.ModePage.ModeComboBox.Item2") : Common.ResourceManager.GetString("WizardReport.ModePage.ModeComboBox.Item1"));
            PreprocessListBox.Items[4] = Common.ResourceManager.GetString("WizardReport.PreprocessPage.PreprocessListBox.Items4");
            PreprocessListBox.Items[5] = "          " + Common.WizardReportManager.Target;

        }
	}	
}
