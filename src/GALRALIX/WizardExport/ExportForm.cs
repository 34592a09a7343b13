/*
 * Hosts an eight-page export wizard in a fixed dialog with no control box. Initialize registers
 * each page under one of the integer constants, which then serve as page identifiers for the
 * welcome, finish and process-page navigation. Two flags coordinate shutdown. internalClosing
 * marks closes the form starts itself, so the Closing handler lets them through. Any other close
 * is routed into the wizard's cancel logic and vetoed unless that logic chooses to close.
 * internalCancel records that Cancel was pressed, and that suppresses the open-folder prompt when
 * the wizard finishes.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardExport
{
	public class ExportForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// These indices are both the AddPage keys and the values used for SelectedPage,
		/// WelcomePage, FinishPage and the BackPage/NextPage links.
		/// </summary>
		public const int start		=0;
		public const int type		=1;
		public const int mode		=2;
		public const int target		=3;
		public const int preprocess	=4;
		public const int process	=5;
		public const int finish		=6;
		public const int failed		=7;

		private bool internalClosing;
		private bool internalCancel;
		
		private StartPage _start=new StartPage();
		private ModePage _mode=new ModePage();
		private TypePage _type=new TypePage();
		private TargetPage _target=new TargetPage();
		private PreprocessPage _preprocess=new PreprocessPage();
		private ProcessPage _process=new ProcessPage();
		private FinishPage _finish=new FinishPage();
		private FailedPage _failed=new FailedPage();
		private RennoVia.Controls.Wizard.WizardControl ExportWizard;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public ExportForm()
		{
			internalClosing=false;
			internalCancel=false;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Initialize();
		}

		private void Initialize()
		{
			// Welcome and finish are held at -1 while pages are added and get their real indices
			// only after every page has been registered.
			ExportWizard.FinishPage=-1;
			ExportWizard.SelectedPage=start;
			ExportWizard.WelcomePage=-1;
			Text=Common.ResourceManager.GetString("WizardExport.Text");

			ExportWizard.SuspendLayout();
			ExportWizard.AddPage(start,_start);
			ExportWizard.AddPage(type,_type);
			ExportWizard.AddPage(mode,_mode);
			ExportWizard.AddPage(target,_target);
			ExportWizard.AddPage(preprocess,_preprocess);
			ExportWizard.AddPage(process,_process);
			ExportWizard.AddPage(finish,_finish);
			ExportWizard.AddPage(failed,_failed);
			// From the process page, Next goes to finish and Back goes to failed.
			_process.BackPage=failed;
			_process.NextPage=finish;
			ResumeLayout();
			ExportWizard.WelcomePage=start;
			ExportWizard.FinishPage=finish;
			ExportWizard.Activate();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ExportWizard = new RennoVia.Controls.Wizard.WizardControl();
			this.SuspendLayout();
			// 
			// ExportWizard
			// 
			this.ExportWizard.Location = new System.Drawing.Point(0, 0);
			this.ExportWizard.Name = "ExportWizard";
			this.ExportWizard.Size = new System.Drawing.Size(490, 361);
			this.ExportWizard.TabIndex = 0;
			this.ExportWizard.Cancel += new System.EventHandler(this.ExportWizardCancel);
			this.ExportWizard.Finish += new System.EventHandler(this.ExportWizardFinish);
			// 
			// ExportForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(490, 362);
			this.ControlBox = false;
			this.Controls.Add(this.ExportWizard);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExportForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = Common.ResourceManager.GetString("WizardExport.WizardWindow.Text");
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ExportForm_Closing);
			this.ResumeLayout(false);

		}

		#endregion

		private void ExportWizardCancel(object sender,EventArgs e)
		{
			// This is set on every Cancel press, even if the user then answers No, so a later
			// Finish will not offer to open the output folder.
			internalCancel=true;

			// Without the lock, the user is asked to confirm. With the lock set, nothing is asked,
			// and the form closes only when the failed page is showing; otherwise the cancel is
			// ignored.
			if( !Common.WizardExportManager.MessageLock )
		    {
				DialogResult res=MessageBox.Show(this,Common.ResourceManager.GetString("WizardExport.Messages.Cancel"),Common.ResourceManager.GetString("WizardExport.Text"),
					System.Windows.Forms.MessageBoxButtons.YesNo,System.Windows.Forms.MessageBoxIcon.Question);
				if( DialogResult.Yes==res )
				{
					internalClosing=true;
					Close();
				}
			}
			else
				if( ExportWizard.SelectedPage.Equals(failed) )
				{
					internalClosing=true;
					Close();
				}
		}

		private void ExportWizardFinish(object sender,EventArgs e)
		{
			// Set before Close so ExportForm_Closing treats this as an internal close and does not
			// route it back into cancel.
			internalClosing=true;
		  
			Close();

			// The default No means no folder is opened when the prompt is skipped because Cancel
			// was pressed earlier.
			DialogResult res=DialogResult.No;
            if (!internalCancel)
            {
                res = MessageBox.Show(this,
                    Common.ResourceManager.GetString("WizardExport.FinishPage.Message.OpenFolderRequest"),
                    Common.ResourceManager.GetString("WizardExport.Text"),
                    MessageBoxButtons.YesNo);
            }

			if( DialogResult.Yes==res )
			{
				try
				{
					ProcessStartInfo psi; 
					// An existing directory is opened directly. Otherwise Explorer is started with
					// /select so the target item is highlighted.
					if( System.IO.Directory.Exists(Common.WizardExportManager.Target) )
					{
						psi=new ProcessStartInfo(Common.WizardExportManager.Target);
						psi.Verb="Open";
					}
					else
					{
						psi=new ProcessStartInfo("Explorer");
						psi.UseShellExecute=false;
						// A null target becomes empty and embedded quotes are removed so the path
						// stays inside one quoted argument; for example, C:\out\a.zip becomes
						// /select,"C:\out\a.zip".
						psi.Arguments="/select,\""+(Common.WizardExportManager.Target ?? string.Empty).Replace("\"",string.Empty)+"\"";
					}

					System.Diagnostics.Process.Start(psi);
				}
				catch(Exception ex)
				{
					// A failure to launch the folder is only traced and is not shown to the user.
					Trace.WriteLine(ex.Message,ex.StackTrace);
				}
			}
		}
	
		private void Model_EnableCancelButton(bool enable)
		{
			ExportWizard.EnableButton(WizardButtons.Cancel,enable);
		}

		private void ExportForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A close not started by this form, such as from the keyboard, runs the wizard's
			// Cancel path. The close is vetoed unless that path set internalClosing.
			if (!internalClosing) 
			{
				ExportWizard.CancelClick();
				if (!internalClosing) 
				{
				e.Cancel = true;
				}
			}
		}


	}
}
