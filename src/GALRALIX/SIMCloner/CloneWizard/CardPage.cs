using System;
using System.IO;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.SIMCloner.CloneWizard
{
	/// <summary>
	/// Choice of a card the SIM-cloner plug-in can open (its file filter); base of the source and
	/// target pages.
	/// </summary>
	public abstract class CardPage : InteriorPage
	{
		private Label labelMain_;
		private TextBox textBoxCard_;
		private Button buttonBrowse_;
		private OpenFileDialog openFileDialog_;

		protected CardPage(string resourcePrefix)
		{
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString(resourcePrefix + ".Title");
			Subtitle = Common.ResourceManager.GetString(resourcePrefix + ".Subtitle");
			labelMain_.Text = Common.ResourceManager.GetString(resourcePrefix + ".labelMain.Text");
			buttonBrowse_.Text = Common.ResourceManager.GetString("SimClonerWizard.CardPage.buttonBrowse.Text");
		}

		/// <summary>
		/// The card chosen on this page, as the manager keeps it.
		/// </summary>
		protected abstract string CardPath { get; set; }

		private void InitializeComponent()
		{
			this.labelMain_ = new Label();
			this.textBoxCard_ = new TextBox();
			this.buttonBrowse_ = new Button();
			this.openFileDialog_ = new OpenFileDialog();
			this.SuspendLayout();
			// 
			// labelMain_
			// 
			this.labelMain_.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
			this.labelMain_.Location = new System.Drawing.Point(24, 96);
			this.labelMain_.Name = "labelMain_";
			this.labelMain_.Size = new System.Drawing.Size(440, 24);
			this.labelMain_.TabIndex = 0;
			// 
			// textBoxCard_
			// 
			this.textBoxCard_.Location = new System.Drawing.Point(24, 128);
			this.textBoxCard_.Name = "textBoxCard_";
			this.textBoxCard_.Size = new System.Drawing.Size(352, 20);
			this.textBoxCard_.TabIndex = 1;
			this.textBoxCard_.TextChanged += new EventHandler(this.textBoxCard__TextChanged);
			// 
			// buttonBrowse_
			// 
			this.buttonBrowse_.Location = new System.Drawing.Point(384, 126);
			this.buttonBrowse_.Name = "buttonBrowse_";
			this.buttonBrowse_.Size = new System.Drawing.Size(80, 24);
			this.buttonBrowse_.TabIndex = 2;
			this.buttonBrowse_.Click += new EventHandler(this.buttonBrowse__Click);
			// 
			// openFileDialog_
			// 
			this.openFileDialog_.CheckFileExists = true;
			// 
			// CardPage
			// 
			this.Controls.Add(this.buttonBrowse_);
			this.Controls.Add(this.textBoxCard_);
			this.Controls.Add(this.labelMain_);
			this.Name = "CardPage";
			this.VisibleWizardPage = true;
			this.ResumeLayout(false);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);
			openFileDialog_.Filter = Common.SimCloningManager.GetFilter();
			textBoxCard_.Text = CardPath;
			Wizard.EnableButton(WizardButtons.Next, File.Exists(textBoxCard_.Text));
		}

		public override void OnLeavePage(EventArgs args)
		{
			CardPath = textBoxCard_.Text;
			base.OnLeavePage(args);
		}

		private void textBoxCard__TextChanged(object sender, EventArgs e)
		{
			Wizard.EnableButton(WizardButtons.Next, File.Exists(textBoxCard_.Text));
		}

		private void buttonBrowse__Click(object sender, EventArgs e)
		{
			if (textBoxCard_.Text != string.Empty)
			{
				openFileDialog_.InitialDirectory = Path.GetDirectoryName(textBoxCard_.Text);
			}
			if (DialogResult.OK == openFileDialog_.ShowDialog(this))
			{
				textBoxCard_.Text = openFileDialog_.FileName;
			}
		}
	}
}
