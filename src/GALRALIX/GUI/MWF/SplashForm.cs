using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.GUI.MWF
{
	/// <summary>
	/// The start-up window shown while the loader reads the plug-ins: the program name and one
	/// line of progress text. The loader reports from its own thread, so SetText, Update and
	/// CloseForm may be called from any thread.
	/// </summary>
	public class SplashForm : Form
	{
		private Label labelHeader;
		private Label labelText;

		public SplashForm()
		{
			InitializeComponent();

			labelHeader.Text = Common.ResourceManager.GetString("Application.Name.Full");
			Text = labelHeader.Text;
		}

		private void InitializeComponent()
		{
			this.labelHeader = new Label();
			this.labelText = new Label();
			this.SuspendLayout();

			this.labelHeader.Dock = DockStyle.Top;
			this.labelHeader.Height = 60;
			this.labelHeader.Font = new Font(FontFamily.GenericSansSerif, 16F, FontStyle.Bold);
			this.labelHeader.TextAlign = ContentAlignment.MiddleCenter;
			this.labelHeader.Name = "labelHeader";

			this.labelText.Dock = DockStyle.Fill;
			this.labelText.TextAlign = ContentAlignment.MiddleCenter;
			this.labelText.Name = "labelText";

			this.ClientSize = new Size(400, 160);
			this.Controls.Add(this.labelText);
			this.Controls.Add(this.labelHeader);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.ControlBox = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.Name = "SplashForm";
			this.ResumeLayout(false);
		}

		public void SetText(string text)
		{
			CrossThreadOperation.Invoke(this, delegate()
			{
				labelText.Text = text;
				labelText.Update();
			});
		}

		public new void Update()
		{
			CrossThreadOperation.Invoke(this, delegate()
			{
				base.Update();
			});
		}

		public void CloseForm()
		{
			CrossThreadOperation.Invoke(this, delegate()
			{
				Close();
			});
		}
	}
}
