/*
 * Shows a dialog where the user picks a case file and converts it through the converter manager in
 * Common, with progress reporting and a final message box. The constructor initializes Common with
 * the service, storage model and pool before it builds the controls and loads the captions. A
 * click on Convert checks the path and then calls Convertation. Convertation subscribes to the
 * manager's events only for that one run, disables the inputs while it works, and re-enables them
 * and unsubscribes in a finally block. Progress callbacks are passed to the UI thread through
 * Invoke.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;

using System.Windows.Forms;
using Model.Data;
using Model.Data.Storage;
using Utils;
using Trace=System.Diagnostics.Trace;

namespace GALRALIX.Converter
{
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ProgressBar ProgressBar;
		private System.Windows.Forms.Button buttonConvert;
		private System.Windows.Forms.PictureBox LogoPictureBox;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.TextBox PathTextBox;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.Label labelProgress;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Holds the path of the most recent conversion attempt. The click handler declares a local
		/// variable with the same name, which hides this field.
		/// </summary>
		private string			fileName = string.Empty;

		public MainForm(Model.Data.ServiceEnum service, Model.Data.Storage.IStorageModel model, ModelPool modelPool)
		{

			// Shared state is initialized first because every conversion goes through
			// Common.ConverterManager.
			Common.Init(service, model, modelPool);
			InitializeComponent();
			InitCaptions();
		}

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

		protected override void OnClosed( EventArgs e )
		{
			base.OnClosed (e);
		}


		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.ProgressBar = new System.Windows.Forms.ProgressBar();
			this.buttonConvert = new System.Windows.Forms.Button();
			this.LogoPictureBox = new System.Windows.Forms.PictureBox();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.PathTextBox = new System.Windows.Forms.TextBox();
			this.buttonClose = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.labelProgress = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.LogoPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// ProgressBar
			// 
			this.ProgressBar.Location = new System.Drawing.Point(12, 104);
			this.ProgressBar.Name = "ProgressBar";
			this.ProgressBar.Size = new System.Drawing.Size(458, 24);
			this.ProgressBar.Step = 1;
			this.ProgressBar.TabIndex = 3;
			// 
			// buttonConvert
			// 
			this.buttonConvert.Enabled = false;
			this.buttonConvert.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonConvert.Location = new System.Drawing.Point(296, 168);
			this.buttonConvert.Name = "buttonConvert";
			this.buttonConvert.Size = new System.Drawing.Size(80, 24);
			this.buttonConvert.TabIndex = 4;
			this.buttonConvert.Click += new System.EventHandler(this.buttonConvert_Click);
			// 
			// LogoPictureBox
			// 
			this.LogoPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("LogoPictureBox.Image")));
			this.LogoPictureBox.Location = new System.Drawing.Point(12, 13);
			this.LogoPictureBox.Name = "LogoPictureBox";
			this.LogoPictureBox.Size = new System.Drawing.Size(48, 48);
			this.LogoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.LogoPictureBox.TabIndex = 8;
			this.LogoPictureBox.TabStop = false;
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonBrowse.Location = new System.Drawing.Point(392, 40);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new System.Drawing.Size(80, 23);
			this.buttonBrowse.TabIndex = 7;
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// PathTextBox
			// 
			this.PathTextBox.Location = new System.Drawing.Point(77, 41);
			this.PathTextBox.Name = "PathTextBox";
			this.PathTextBox.Size = new System.Drawing.Size(299, 20);
			this.PathTextBox.TabIndex = 6;
			this.PathTextBox.TextChanged += new System.EventHandler(this.PathTextBox_TextChanged);
			// 
			// buttonClose
			// 
			this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonClose.Location = new System.Drawing.Point(392, 168);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(80, 24);
			this.buttonClose.TabIndex = 9;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// labelProgress
			// 
			this.labelProgress.Location = new System.Drawing.Point(16, 81);
			this.labelProgress.Name = "labelProgress";
			this.labelProgress.Size = new System.Drawing.Size(454, 20);
			this.labelProgress.TabIndex = 10;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(81, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(389, 23);
			this.label1.TabIndex = 11;
			this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(0, 152);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(480, 8);
			this.groupBox1.TabIndex = 12;
			this.groupBox1.TabStop = false;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(482, 199);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labelProgress);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.LogoPictureBox);
			this.Controls.Add(this.buttonBrowse);
			this.Controls.Add(this.PathTextBox);
			this.Controls.Add(this.buttonConvert);
			this.Controls.Add(this.ProgressBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Case Converter";
			this.Load += new System.EventHandler(this.MainForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.LogoPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		
		/// <summary>
		/// The designer sets no button or label text, so the controls show empty captions until
		/// this method runs.
		/// </summary>
		public void InitCaptions()
		{
			buttonConvert.Text = GALRALIX.Common.ResourceManager.GetString("DBConverter.MainForm.ButtonConvert");
			buttonBrowse.Text = GALRALIX.Common.ResourceManager.GetString("DBConverter.MainForm.ButtonBrowse");
			buttonClose.Text = GALRALIX.Common.ResourceManager.GetString("DBConverter.MainForm.ButtonClose");
			label1.Text = GALRALIX.Common.ResourceManager.GetString("DBConverter.MainForm.LabelCase");
			Text = GALRALIX.Common.ResourceManager.GetString("DBConverter.MainForm.Caption");
		}



		/// <summary>
		/// Picks the message to show from three cases: an empty path gives EnterName, a missing
		/// file gives FileNotFound, and otherwise the result comes from Convertation. Any exception
		/// that escapes Convertation is traced and its message is shown instead.
		/// </summary>
		private void buttonConvert_Click(object sender, System.EventArgs e)
		{
			string			message = "";

			labelProgress.Text = "";
			string fileName = PathTextBox.Text;

			// Clears the manager's success flag and file name before each attempt, so a rejected
			// path leaves them reset rather than holding values from an earlier run.
			Common.ConverterManager.ConvertSuccess = false;
			Common.ConverterManager.FileName = null;

			if (fileName.Length > 0)
			{
				if (!System.IO.File.Exists(fileName))
				{
					message = GALRALIX.Common.ResourceManager.GetString("DBConverter.MainForm.Convert.FileNotFound");
				}
				else
				{
					try
					{
						message = Convertation(fileName);
					}
					catch (Exception ex)
					{
                        Trace.WriteLine(ex.Message, "Exception >>> ");
						message = ex.Message;
					}
				}
			}
			else
			{
				message = GALRALIX.Common.ResourceManager.GetString("DBConverter.MainForm.Convert.EnterName");
			}


			// This runs after the finally block in Convertation has re-enabled Convert, so the
			// button stays off until the path is edited or a file is browsed again.
			buttonConvert.Enabled = false;
			MessageBox.Show(this, message,
				GALRALIX.Common.ResourceManager.GetString("Application.Name.Full"), 
				MessageBoxButtons.OK, 
				MessageBoxIcon.Information);
			
		}



		/// <summary>
		/// These subscriptions exist only during one Convertation call, so the form reacts to
		/// manager events only while it is converting.
		/// </summary>
		private void HookToConverterManager()
		{
			Common.ConverterManager.Converting += new EventHandler(ConverterManager_Converting);
			Common.ConverterManager.Converted += new EventHandler(ConverterManager_Converted);
			Common.ConverterManager.ProgressInitialization +=
				new ConverterManager.ProgressInitializationEventHandler(ConvertionManager_ProgressInitialization);
			Common.ConverterManager.ProgressChanged +=
				new ConverterManager.ProgressChangedEventHandler(ConvertionManager_ProgressChanged);
			Common.ConverterManager.ProgressTextChanged +=
				new ConverterManager.ProgressTextChangedEventHandler(ConverterManager_ProgressTextChanged);
		}


		/// <summary>
		/// New delegate instances remove the earlier subscriptions because delegates compare equal
		/// when their target and method match.
		/// </summary>
		private void UnhookFromConverterManager()
		{
			Common.ConverterManager.Converting -= new EventHandler(ConverterManager_Converting);
			Common.ConverterManager.Converted -= new EventHandler(ConverterManager_Converted);
			Common.ConverterManager.ProgressInitialization -=
				new ConverterManager.ProgressInitializationEventHandler(ConvertionManager_ProgressInitialization);
			Common.ConverterManager.ProgressChanged -=
				new ConverterManager.ProgressChangedEventHandler(ConvertionManager_ProgressChanged);
			Common.ConverterManager.ProgressTextChanged -=
				new ConverterManager.ProgressTextChangedEventHandler(ConverterManager_ProgressTextChanged);
		}


		/// <summary>
		/// Returns the Converted resource string on success, or the exception message on failure.
		/// The finally block re-enables the controls and removes the handlers on both paths.
		/// </summary>
		private string Convertation(string fileName)
		{
			HookToConverterManager();
			this.fileName = fileName;
			Common.ConverterManager.FileName = fileName;
			DisableButtons();
			labelProgress.Text = GALRALIX.Common.ResourceManager.GetString("DBConverter.MainForm.Convert.SavingOldCase");
			// Lets the label repaint before Convert blocks the UI thread.
			Application.DoEvents();

			try
			{
				Common.ConverterManager.Convert(fileName);
				Common.ConverterManager.ConvertSuccess = true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(" $Exception: Conversion is fault: " + ex.Message + Environment.NewLine + ex.StackTrace);
				Common.ConverterManager.ConvertSuccess = false;
				return ex.Message;
			}
			finally
			{
				EnableButtons();
				UnhookFromConverterManager();
			}

			return GALRALIX.Common.ResourceManager.GetString("DBConverter.MainForm.Convert.Converted");
		}


		/// <summary>
		/// StartConvertation is called from this handler, so that call only happens while the form
		/// is subscribed.
		/// </summary>
		private void ConverterManager_Converting(object sender, EventArgs e)
		{
			Application.DoEvents();
			labelProgress.Text = GALRALIX.Common.ResourceManager.GetString("DBConverter.MainForm.Convert.Convertation");
			Common.ConverterManager.StartConvertation();
		}


		/// <summary>
		/// One delegate type serves both integer callbacks, for the maximum and for the current
		/// step.
		/// </summary>
		private delegate void ProgressChangedInvokeDelegate(int step);

		/// <summary>
		/// Invoke runs the update on the control's thread and waits for it to finish. If it is
		/// already called on the UI thread, the update runs directly.
		/// </summary>
		private void ConvertionManager_ProgressInitialization(int maximum)
		{
			Invoke(new ProgressChangedInvokeDelegate(ProgressInitializationInvoke), new object[] { maximum });
		}


		private void ConvertionManager_ProgressChanged(int step)
		{
			Invoke(new ProgressChangedInvokeDelegate(ProgressChangedInvoke), new object[] { step });
		}


		private void ConverterManager_ProgressTextChanged(string text)
		{
			Invoke(new ConverterManager.ProgressTextChangedEventHandler(ProgressTextChangedInvoke), new object[] { text });
		}


		/// <summary>
		/// Sets the range to 0 through maximum. For example, with a maximum of 200, a step of 100
		/// fills half the bar. A later step outside this range makes ProgressBar.Value throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		private void ProgressInitializationInvoke(int maximum)
		{
			Application.DoEvents();
			ProgressBar.Minimum = 0;
			ProgressBar.Maximum = maximum;
		}


		private void ProgressChangedInvoke(int step)
		{
			Application.DoEvents();
			ProgressBar.Value = step;
		}


		private void ProgressTextChangedInvoke(string text)
		{
			Application.DoEvents();
			labelProgress.Text = text;
		}


		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}


		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			// The filter string comes from resources, so the allowed file types can change without
			// a code change.
			openFileDialog.Filter = GALRALIX.Common.ResourceManager.GetString("Application.DBConverter.Filter.Format_Device");
			if (openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				buttonConvert.Enabled = true;
				PathTextBox.Text = openFileDialog.FileName;
			}
		}


		/// <summary>
		/// Resets the label and the bar so the next run starts from empty.
		/// </summary>
		private void ConverterManager_Converted(object sender, EventArgs e)
		{
			EnableButtons();
			labelProgress.Text = "";
			ProgressBar.Value = ProgressBar.Minimum;
		}


		private void DisableButtons()
		{
			buttonBrowse.Enabled = false;
			buttonClose.Enabled = false;
			buttonConvert.Enabled = false;
			PathTextBox.Enabled = false;
		}


		private void EnableButtons()
		{
			buttonBrowse.Enabled = true;
			buttonClose.Enabled = true;
			buttonConvert.Enabled = true;
			PathTextBox.Enabled = true;
		}

		/// <summary>
		/// Any non-empty text enables Convert, even a path that does not exist. Whether the file
		/// exists is checked only when Convert is clicked.
		/// </summary>
		private void PathTextBox_TextChanged(object sender, System.EventArgs e)
		{
			if (PathTextBox.Text != String.Empty)
				buttonConvert.Enabled = true;
			else
				buttonConvert.Enabled = false;
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{

		}
	}
}
