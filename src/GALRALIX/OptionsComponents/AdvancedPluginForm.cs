using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.OptionsComponents
{
	/// <summary>
	/// Details of one plug-in from the Plugins page of the options: its file name, its
	/// description and the status of its loading.
	/// </summary>
	public class AdvancedPluginForm : Form
	{
		private Label labelPluginName;
		private Label labelPluginInfo;
		private TextBox textPluginStatus;
		private Button buttonOk;

		public AdvancedPluginForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.labelPluginName = new Label();
			this.labelPluginInfo = new Label();
			this.textPluginStatus = new TextBox();
			this.buttonOk = new Button();
			this.SuspendLayout();

			this.labelPluginName.Location = new Point(12, 12);
			this.labelPluginName.Size = new Size(360, 20);
			this.labelPluginName.Font = new Font(this.Font, FontStyle.Bold);
			this.labelPluginName.Name = "labelPluginName";

			this.labelPluginInfo.Location = new Point(12, 36);
			this.labelPluginInfo.Size = new Size(360, 40);
			this.labelPluginInfo.Name = "labelPluginInfo";

			this.textPluginStatus.Location = new Point(12, 80);
			this.textPluginStatus.Size = new Size(360, 100);
			this.textPluginStatus.Multiline = true;
			this.textPluginStatus.ReadOnly = true;
			this.textPluginStatus.ScrollBars = ScrollBars.Vertical;
			this.textPluginStatus.Name = "textPluginStatus";

			this.buttonOk.Location = new Point(297, 190);
			this.buttonOk.Size = new Size(75, 23);
			this.buttonOk.DialogResult = DialogResult.OK;
			this.buttonOk.Text = "OK";
			this.buttonOk.Name = "buttonOk";

			this.AcceptButton = this.buttonOk;
			this.CancelButton = this.buttonOk;
			this.ClientSize = new Size(384, 225);
			this.Controls.Add(this.labelPluginName);
			this.Controls.Add(this.labelPluginInfo);
			this.Controls.Add(this.textPluginStatus);
			this.Controls.Add(this.buttonOk);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "AdvancedPluginForm";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Shows the plug-in's details as a dialog of the owner.
		/// </summary>
		public void Show(IWin32Window owner, Plugin plugin)
		{
			Text = plugin.Name;
			labelPluginName.Text = plugin.Name;
			labelPluginInfo.Text = plugin.Info;
			textPluginStatus.Text = plugin.Status.Replace("\n", "\r\n");
			ShowDialog(owner);
		}
	}
}
