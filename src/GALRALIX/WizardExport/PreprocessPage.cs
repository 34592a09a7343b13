/*
 * Shows a read-only summary of the chosen export type, mode and target before processing starts.
 * The designer creates the list with six placeholder rows. Each time the page is entered,
 * OnEnterPage overwrites those rows with pairs: a heading from the resources, then an indented
 * value read from Common.WizardExportManager. Selection is turned off, so the list is for display
 * only.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardExport
{
	public class PreprocessPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private System.Windows.Forms.ListBox PreprocessListBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public PreprocessPage()
		{
			InitializeComponent();

			base.Icon=Common.ResourceManager.GetImage("icon.bmp",Common.Service);
			Title=Common.ResourceManager.GetString("WizardExport.PreprocessPage.Title");
			Subtitle=Common.ResourceManager.GetString("WizardExport.PreprocessPage.Subtitle");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.PreprocessListBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // PreprocessListBox
            // 
            this.PreprocessListBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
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
		#endregion

		/// <summary>
		/// Rows are assigned by index, so this relies on the six placeholder items added in
		/// InitializeComponent; fewer items would make the assignments fail.
		/// </summary>
		public override void OnEnterPage(EventArgs args,int PrevPage)
		{
			base.OnEnterPage (args,PrevPage);
			PreprocessListBox.Items[0]=Common.ResourceManager.GetString("WizardExport.PreprocessPage.PreprocessListBox.Items3");
			// The value is indented ten spaces under its heading. Archive shows the Item2 text and
			// any other type shows Item1, the same strings the type page uses.
			PreprocessListBox.Items[1]="          "+(Common.WizardExportManager.Type==ExportType.Archive ?  Common.ResourceManager.GetString("WizardExport.TypePage.TypeComboBox.Item2") : Common.ResourceManager.GetString("WizardExport.TypePage.TypeComboBox.Item1") );
			PreprocessListBox.Items[2]=Common.ResourceManager.GetString("WizardExport.PreprocessPage.PreprocessListBox.Items1");
			// Selected mode shows Item2 and any other mode shows Item1.
			PreprocessListBox.Items[3]="          "+(Common.WizardExportManager.Mode==ExportMode.Selected ?  Common.ResourceManager.GetString("WizardExport.ModePage.ModeComboBox.Item2") : Common.ResourceManager.GetString("WizardExport.ModePage.ModeComboBox.Item1") );
			PreprocessListBox.Items[4]=Common.ResourceManager.GetString("WizardExport.PreprocessPage.PreprocessListBox.Items2");
			// The target is shown as is; a null target leaves only the indent.
			PreprocessListBox.Items[5]="          "+Common.WizardExportManager.Target;
		}

	}
}
