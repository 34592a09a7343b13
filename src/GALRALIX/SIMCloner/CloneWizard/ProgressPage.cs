using System;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.SIMCloner.CloneWizard
{
	/// <summary>
	/// Runs the copy and shows its progress. The PIN page returns here, so the copy is started
	/// only when the page is entered from the target page.
	/// </summary>
	public class ProgressPage : InteriorPage
	{
		private ProgressBar progressBar_;
		private Label labelTextTopic_;
		private Label labelTextDetails_;

		public ProgressPage()
		{
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("SimClonerWizard.ProgressPage.Title");
			Subtitle = Common.ResourceManager.GetString("SimClonerWizard.ProgressPage.Subtitle");
		}

		private void InitializeComponent()
		{
			this.progressBar_ = new ProgressBar();
			this.labelTextTopic_ = new Label();
			this.labelTextDetails_ = new Label();
			this.SuspendLayout();

			this.labelTextTopic_.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.labelTextTopic_.Location = new System.Drawing.Point(40, 96);
			this.labelTextTopic_.Name = "labelTextTopic_";
			this.labelTextTopic_.Size = new System.Drawing.Size(408, 23);
			this.labelTextTopic_.TabIndex = 0;
			this.labelTextTopic_.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			this.labelTextDetails_.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.labelTextDetails_.Location = new System.Drawing.Point(40, 128);
			this.labelTextDetails_.Name = "labelTextDetails_";
			this.labelTextDetails_.Size = new System.Drawing.Size(408, 40);
			this.labelTextDetails_.TabIndex = 1;
			this.labelTextDetails_.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			this.progressBar_.Location = new System.Drawing.Point(40, 248);
			this.progressBar_.Name = "progressBar_";
			this.progressBar_.Size = new System.Drawing.Size(408, 24);
			this.progressBar_.TabIndex = 2;

			this.Controls.Add(this.progressBar_);
			this.Controls.Add(this.labelTextDetails_);
			this.Controls.Add(this.labelTextTopic_);
			this.Name = "ProgressPage";
			this.VisibleWizardPage = true;
			this.ResumeLayout(false);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);
			Wizard.EnableButton(WizardButtons.Back, false);
			Wizard.EnableButton(WizardButtons.Next, false);

			if (PrevPage == CloneWizardForm.TargetPageCode)
			{
				progressBar_.Visible = false;
				Common.SimCloningManager.ProgressChanged += new CloningManager.ProgressChangedEventHandler(Manager_ProgressChanged);
				Common.SimCloningManager.Execute();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (Common.SimCloningManager != null)
			{
				Common.SimCloningManager.ProgressChanged -= new CloningManager.ProgressChangedEventHandler(Manager_ProgressChanged);
			}
			base.Dispose(disposing);
		}

		private void Manager_ProgressChanged(int progress, string progressText, string topicText, string detailsText)
		{
			CrossThreadOperation.Invoke(this, delegate
			{
				progress = Math.Min(progress, 100);
				progressBar_.Visible = progress >= 0;
				if (progress >= 0)
				{
					progressBar_.Value = progress;
				}
				if (!string.IsNullOrEmpty(topicText))
				{
					labelTextTopic_.Text = Common.ResourceManager.GetPluginString(topicText);
				}
				if (!string.IsNullOrEmpty(detailsText))
				{
					labelTextDetails_.Text = Common.ResourceManager.GetPluginString(detailsText);
				}
			});
		}
	}
}
