using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Model.Services;

namespace GALRALIX.GUI.MWF
{
	/// <summary>
	/// Modal window that runs the operation queued on the active model's OperationsManager
	/// (ThreadFunc with Parameter) on a worker thread once it is shown. It shows the operation's
	/// messages and progress and closes itself when the operation reports Done.
	/// </summary>
	public class WaitingForm : Form
	{
		private Label labelMessage;
		private ProgressBar progressBar;

		private OperationsManager operationsManager_;

		public WaitingForm()
		{
			InitializeComponent();

			Text = Common.ResourceManager.GetString("Application.Name.Full");
		}

		private void InitializeComponent()
		{
			this.labelMessage = new Label();
			this.progressBar = new ProgressBar();
			this.SuspendLayout();

			this.labelMessage.Location = new Point(12, 12);
			this.labelMessage.Size = new Size(376, 40);
			this.labelMessage.TextAlign = ContentAlignment.MiddleLeft;
			this.labelMessage.Name = "labelMessage";

			this.progressBar.Location = new Point(12, 60);
			this.progressBar.Size = new Size(376, 18);
			this.progressBar.Style = ProgressBarStyle.Marquee;
			this.progressBar.Name = "progressBar";

			this.ClientSize = new Size(400, 92);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.progressBar);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "WaitingForm";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The operation starts only once the window is on screen, so its Done can always close
		/// it.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			operationsManager_ = Common.Model.Services.OperationsManager;
			operationsManager_.SetMessage += new OperationsManager.SetMessageEventHandler(OperationsManager_SetMessage);
			operationsManager_.ProgressChanged += new OperationsManager.ProgressChangedEventHandler(OperationsManager_ProgressChanged);
			operationsManager_.Done += new OperationsManager.DoneEventHandler(OperationsManager_Done);

			Thread thread = new Thread(new ThreadStart(operationsManager_.Run));
			thread.IsBackground = true;
			thread.Start();
		}

		private void OperationsManager_SetMessage(string key, object param, OperationsManager.MessageLevel level)
		{
			string text = Common.ResourceManager.GetString(key);
			if (text == string.Empty)
			{
				text = key;
			}
			if (param != null)
			{
				text = string.Format(text, param);
			}

			CrossThreadOperation.Invoke(this, delegate()
			{
				labelMessage.Text = text;
			});
		}

		private void OperationsManager_ProgressChanged(int progress)
		{
			CrossThreadOperation.Invoke(this, delegate()
			{
				progressBar.Style = ProgressBarStyle.Continuous;
				progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, progress));
			});
		}

		private void OperationsManager_Done()
		{
			operationsManager_.SetMessage -= new OperationsManager.SetMessageEventHandler(OperationsManager_SetMessage);
			operationsManager_.ProgressChanged -= new OperationsManager.ProgressChangedEventHandler(OperationsManager_ProgressChanged);
			operationsManager_.Done -= new OperationsManager.DoneEventHandler(OperationsManager_Done);

			CrossThreadOperation.Invoke(this, delegate()
			{
				Close();
			});
		}
	}
}
