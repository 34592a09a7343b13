/*
 * Shows a wizard page whose list box cannot be selected and is refilled from the shared backup
 * import manager's display entries each time the page is entered. The constructor builds the list
 * box, then loads the icon, title and subtitle from resources.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardImport 
{
	public class PreprocessPage : InteriorPage
	{
		private ListBox preprocessListBox_;
		private System.ComponentModel.IContainer components_;

		public PreprocessPage()
		{
			InitializeComponent();
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("Wizard.PreprocessPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardImport.PreprocessPage.Subtitle");
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components_ != null){
				components_.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.preprocessListBox_ = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// preprocessListBox_
			// 
			this.preprocessListBox_.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.preprocessListBox_.HorizontalScrollbar = true;
			this.preprocessListBox_.ItemHeight = 16;
			this.preprocessListBox_.Location = new System.Drawing.Point(16, 80);
			this.preprocessListBox_.Name = "preprocessListBox_";
			this.preprocessListBox_.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.preprocessListBox_.Size = new System.Drawing.Size(456, 212);
			this.preprocessListBox_.TabIndex = 1;
			// 
			// PreprocessPage
			// 
			this.Controls.Add(this.preprocessListBox_);
			this.Name = "PreprocessPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.preprocessListBox_, 0);
			this.ResumeLayout(false);

		}


		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage (args, PrevPage);
			// Clearing first stops entries from an earlier visit being repeated when the user
			// returns to this page.
			preprocessListBox_.Items.Clear();
			preprocessListBox_.Items.AddRange(Common.WizardBackupImportManager.DisplayInfo.ToArray());
		}

	}
}
