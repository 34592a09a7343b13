/*
 * Wizard page where the user picks the stick file to import. Its texts come from resources, and on
 * entry it shows the first path of the manager's WorkedStickBaseInfo when a file import is already
 * set up, enabling Next only then. The browse button is the only way to fill the disabled text
 * box, and a chosen file is passed straight to Common.WizardImportStickManager. OnNext checks that
 * the file exists and that the manager holds base information before moving on, setting the
 * manager's acquire and delete flags along the way.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using RennoVia.Controls.Wizard;
using GALRALIX;

namespace GALRALIX.WizardImportStick
{
	/// <summary>
	/// Source page of the import wizard
	/// </summary>
	public class SourcePage : InteriorPage
	{
		/// <summary>Page code in ImportStickForm.</summary>
		public static int Id { get { return 8; } }

		public SourcePage()
		{
			InitializeComponent();
			UpdateResources();
		}

		private void UpdateResources()
		{			
			Icon		= Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title		= Common.ResourceManager.GetString("WizardImportStick.SourcePage.Title");			
			Subtitle	= Common.ResourceManager.GetString("WizardImportStick.SourcePage.Subtitle");	
			sourceGroupBox_.Text = Common.ResourceManager.GetString("WizardImportStick.SourcePage.sourceGroupBox.Text");
			// The filter is built as "<localized text> (*.stk)|*.stk", a single entry limiting the
			// dialog to stick files.
			sourceOpenDialog_.Filter = Common.ResourceManager.GetString("WizardImportStick.SummaryPage.MessageText.File") + " (" + "*.stk"+ ")|" + "*.stk";
		}

		private const string stkFilter	= "*.stk";
	
		private GroupBox sourceGroupBox_;
		private TextBox sourceTextBox_;
		private Button sourceButton_;
		private System.ComponentModel.IContainer components_;
		private OpenFileDialog sourceOpenDialog_;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components_ != null )
				{
					components_.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourcePage));
            this.sourceGroupBox_ = new System.Windows.Forms.GroupBox();
            this.sourceButton_ = new System.Windows.Forms.Button();
            this.sourceTextBox_ = new System.Windows.Forms.TextBox();
            this.sourceOpenDialog_ = new System.Windows.Forms.OpenFileDialog();
            this.sourceGroupBox_.SuspendLayout();
            this.SuspendLayout();
            // 
            // sourceGroupBox_
            // 
            this.sourceGroupBox_.Controls.Add(this.sourceButton_);
            this.sourceGroupBox_.Controls.Add(this.sourceTextBox_);
            this.sourceGroupBox_.Location = new System.Drawing.Point(24, 136);
            this.sourceGroupBox_.Name = "sourceGroupBox_";
            this.sourceGroupBox_.Size = new System.Drawing.Size(440, 64);
            this.sourceGroupBox_.TabIndex = 1;
            this.sourceGroupBox_.TabStop = false;
            this.sourceGroupBox_.Text = "Source file";
            // 
            // sourceButton_
            // 
            this.sourceButton_.Image = ((System.Drawing.Image)(resources.GetObject("sourceButton_.Image")));
            this.sourceButton_.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.sourceButton_.Location = new System.Drawing.Point(400, 22);
            this.sourceButton_.Name = "sourceButton_";
            this.sourceButton_.Size = new System.Drawing.Size(24, 24);
            this.sourceButton_.TabIndex = 1;
            this.sourceButton_.Click += new System.EventHandler(this.sourceButton_Click);
            // 
            // sourceTextBox_
            // 
            this.sourceTextBox_.BackColor = System.Drawing.SystemColors.Control;
            this.sourceTextBox_.Enabled = false;
            this.sourceTextBox_.Location = new System.Drawing.Point(16, 24);
            this.sourceTextBox_.Name = "sourceTextBox_";
            this.sourceTextBox_.Size = new System.Drawing.Size(376, 20);
            this.sourceTextBox_.TabIndex = 0;
            // 
            // SourcePage
            // 
            this.Controls.Add(this.sourceGroupBox_);
            this.Name = "SourcePage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.sourceGroupBox_, 0);
            this.sourceGroupBox_.ResumeLayout(false);
            this.sourceGroupBox_.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		public override void OnEnterPage(System.EventArgs args, int PrevPage)
		{
			base.OnEnterPage (args, PrevPage);
			// Next is enabled only when an earlier visit left file-import information; otherwise
			// the box is cleared and the user must browse first.
			if( Common.WizardImportStickManager.ImportType == ImportStickType.File && Common.WizardImportStickManager.WorkedStickBaseInfo != null )
			{				
				sourceTextBox_.Text = Common.WizardImportStickManager.WorkedStickBaseInfo[0].Path;
				Wizard.EnableButton(WizardButtons.Next, true);
			}
			else
			{
				sourceTextBox_.Text = string.Empty;
				Wizard.EnableButton(WizardButtons.Next, false);
			}

			sourceButton_.Focus();
		}

		public override void OnNext(EventArgs args, ref int pageNext)
		{			
			base.OnNext (args, ref pageNext);
			// The file may have been removed since it was chosen in the dialog, so its existence
			// is checked again here.
			if( !File.Exists(sourceTextBox_.Text) )
			{
				MessageBox.Show(this, String.Format(Common.ResourceManager.GetString("WizardImportStick.SourcePage.NotExists"), sourceTextBox_.Text), 
					Common.ResourceManager.GetString("WizardImportStick.SourcePage.Title"), 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				pageNext = -2;
			}
			else
			{
				// These flags are set for any existing file before WorkedStickBaseInfo is checked,
				// so they stay set even when the import is refused below.
				Common.WizardImportStickManager.NeedAcquire= true;

				Common.WizardImportStickManager.NeedDelete	= false;

				if( Common.WizardImportStickManager.WorkedStickBaseInfo == null )
				{
					MessageBox.Show(this, String.Format(Common.ResourceManager.GetString("WizardImportStick.SourcePage.UnableToImport"), sourceTextBox_.Text), 
						Common.ResourceManager.GetString("WizardImportStick.SourcePage.Title"), 
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					pageNext = -2;
				}
				else
					pageNext = 2;
			}
		}

		public override void OnBack(EventArgs args, ref int pageBack)
		{
			base.OnBack (args, ref pageBack);
			// Back always goes to page 1, whichever page led here.
			pageBack=1;
		}

		private void sourceButton_Click(object sender, System.EventArgs e)
		{			
			// The dialog opens in the folder of the previous choice when there is one.
			if( string.Empty != sourceTextBox_.Text )
				sourceOpenDialog_.InitialDirectory = Path.GetDirectoryName(sourceTextBox_.Text);

			if( DialogResult.OK == sourceOpenDialog_.ShowDialog(this) )
			{
				sourceTextBox_.Text = sourceOpenDialog_.FileName;				
                // The manager is told about the file as soon as it is chosen, before Next is
                // pressed.
                Common.WizardImportStickManager.SetImportStickFile(sourceTextBox_.Text);

				Wizard.EnableButton(WizardButtons.Next, true);
			}
		}

	}
}
