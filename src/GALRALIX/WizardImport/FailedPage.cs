using System;
using GALRALIX.PluginManager;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardImport
{
	/// <summary>
	/// Shows why the import failed or was aborted: status, action, result and advice.
	/// </summary>
	public class FailedPage : InteriorPage
	{
		private const int FailedPageCode = 8;

		private MessageListBox listboxMessage_;

		public FailedPage()
		{
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardImport.FailedPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardImport.FailedPage.Subtitle");
		}

		private void InitializeComponent()
		{
			this.listboxMessage_ = new MessageListBox();
			this.SuspendLayout();
			this.listboxMessage_.AutoScroll = true;
			this.listboxMessage_.BackColor = System.Drawing.Color.White;
			this.listboxMessage_.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.listboxMessage_.Location = new System.Drawing.Point(16, 88);
			this.listboxMessage_.Name = "listboxMessage_";
			this.listboxMessage_.Size = new System.Drawing.Size(456, 208);
			this.listboxMessage_.TabIndex = 1;
			this.Controls.Add(this.listboxMessage_);
			this.Name = "FailedPage";
			this.VisibleWizardPage = true;
			this.ResumeLayout(false);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			Wizard.EnableButton(WizardButtons.Back, false);
			Wizard.EnableButton(WizardButtons.Next, false);
			Wizard.EnableButton(WizardButtons.Cancel, true);
			Wizard.ChangeTextButton(WizardButtons.Cancel, Common.ResourceManager.GetString("Wizard.Button.Colse"));
			base.OnEnterPage(args, PrevPage);
		}

		/// <summary>
		/// Fills the page from the session's status and shows it; called on the UI thread.
		/// </summary>
		public void WizardBackupImportManagerFailed(Status status)
		{
			listboxMessage_.Items.Clear();
			listboxMessage_.Items.Add(new ParseMessageEventArgs(ParseMessageType.ERROR,
				Common.ResourceManager.GetString("WizardImport.FailedPage.MessageType.Status"),
				Common.ResourceManager.GetString("WizardImport.FailedPage.MessageType.Failed")));
			listboxMessage_.Items.Add(new ParseMessageEventArgs(ParseMessageType.NONE,
				Common.ResourceManager.GetString("WizardImport.FailedPage.MessageType.Action"), GetCaption(status.Action)));
			listboxMessage_.Items.Add(new ParseMessageEventArgs(ParseMessageType.NONE,
				Common.ResourceManager.GetString("WizardImport.FailedPage.MessageType.Result"), GetCaption(status.Result)));
			listboxMessage_.Items.Add(new ParseMessageEventArgs(ParseMessageType.NONE,
				Common.ResourceManager.GetString("WizardImport.FailedPage.MessageType.Advise"), GetCaption(status.Advice)));

			Wizard.ChangeWizardPage(FailedPageCode);
		}

		/// <summary>
		/// A status text is a resource key or plain text.
		/// </summary>
		private static string GetCaption(string str)
		{
			string caption = Common.ResourceManager.GetString(str);
			return string.IsNullOrEmpty(caption) ? str : caption;
		}
	}
}
