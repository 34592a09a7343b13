using System;
using System.Windows.Forms;
using GALRALIX.PluginManager;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardImportStick
{
	/// <summary>
	/// Runs the stick session and shows its progress; at the end it moves to the finish page, or
	/// to the failed page with the plug-in's status. A base the plug-in could not process is
	/// added to the form's messages (import wizard only).
	/// </summary>
	public class ProcessPage : InteriorPage
	{
		private ProgressBar progressBar_;
		private Label labelTextProgress;
		private Label labelTextDetails;
		private Label labelTextTopic;

		/// <summary>Page code in ImportStickForm.</summary>
		public static int Id { get { return 3; } }

		public ProcessPage()
		{
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardImportStick.ProcessPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardImportStick.ProcessPage.Subtitle");
		}

		/// <summary>
		/// Codes of the pages the run ends on, in the hosting form.
		/// </summary>
		protected virtual int FinishPageCode { get { return ImportStickForm.FinishPagetId; } }
		protected virtual int FailedPageCode { get { return ImportStickForm.FailedPagetId; } }

		private void InitializeComponent()
		{
			this.progressBar_ = new ProgressBar();
			this.labelTextProgress = new Label();
			this.labelTextDetails = new Label();
			this.labelTextTopic = new Label();
			this.SuspendLayout();

			this.progressBar_.Location = new System.Drawing.Point(40, 248);
			this.progressBar_.Name = "progressBar_";
			this.progressBar_.Size = new System.Drawing.Size(408, 24);
			this.progressBar_.TabIndex = 1;

			this.labelTextProgress.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Bold);
			this.labelTextProgress.Location = new System.Drawing.Point(48, 168);
			this.labelTextProgress.Name = "labelTextProgress";
			this.labelTextProgress.Size = new System.Drawing.Size(400, 64);
			this.labelTextProgress.TabIndex = 3;
			this.labelTextProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			this.labelTextDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.labelTextDetails.Location = new System.Drawing.Point(48, 120);
			this.labelTextDetails.Name = "labelTextDetails";
			this.labelTextDetails.Size = new System.Drawing.Size(400, 40);
			this.labelTextDetails.TabIndex = 4;
			this.labelTextDetails.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			this.labelTextTopic.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.labelTextTopic.Location = new System.Drawing.Point(48, 88);
			this.labelTextTopic.Name = "labelTextTopic";
			this.labelTextTopic.Size = new System.Drawing.Size(400, 23);
			this.labelTextTopic.TabIndex = 5;
			this.labelTextTopic.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			this.Controls.Add(this.labelTextTopic);
			this.Controls.Add(this.labelTextDetails);
			this.Controls.Add(this.labelTextProgress);
			this.Controls.Add(this.progressBar_);
			this.Name = "ProcessPage";
			this.VisibleWizardPage = true;
			this.ResumeLayout(false);
		}

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);
			Wizard.EnableButton(WizardButtons.Next, false);
			Wizard.EnableButton(WizardButtons.Back, false);
			progressBar_.Visible = false;

			HookToManager();
			Common.WizardImportStickManager.Execute();
		}

		public override void OnLeavePage(EventArgs args)
		{
			UnhookFromManager();
			base.OnLeavePage(args);
		}

		private void HookToManager()
		{
			Common.WizardImportStickManager.Progress += new WizardImportStickManager.ProgressEventHandler(Manager_Progress);
			Common.WizardImportStickManager.Finished += new WizardImportStickManager.FinishedEventHandler(Manager_Finished);
			Common.WizardImportStickManager.Failed += new WizardImportStickManager.FailedEventHandler(Manager_Failed);
			Common.WizardImportStickManager.StepFailed += new WizardImportStickManager.StepFailedEventHandler(Manager_StepFailed);
		}

		private void UnhookFromManager()
		{
			Common.WizardImportStickManager.Progress -= new WizardImportStickManager.ProgressEventHandler(Manager_Progress);
			Common.WizardImportStickManager.Finished -= new WizardImportStickManager.FinishedEventHandler(Manager_Finished);
			Common.WizardImportStickManager.Failed -= new WizardImportStickManager.FailedEventHandler(Manager_Failed);
			Common.WizardImportStickManager.StepFailed -= new WizardImportStickManager.StepFailedEventHandler(Manager_StepFailed);
		}

		private void Manager_Progress(int progress, string progressText, string topicText, string detailsText)
		{
			CrossThreadOperation.Invoke(this, delegate
			{
				UpdatePage(progress, progressText, topicText, detailsText);
			});
		}

		private void Manager_Finished()
		{
			CrossThreadOperation.Invoke(this, delegate
			{
				Wizard.ChangeWizardPage(FinishPageCode);
			});
		}

		private void Manager_Failed(Status status)
		{
			CrossThreadOperation.Invoke(this, delegate
			{
				foreach (WizardPage page in Wizard.Pages)
				{
					FailedPage failedPage = page as FailedPage;
					if (failedPage != null)
					{
						failedPage.LoadMessage(status);
					}
				}
				Wizard.ChangeWizardPage(FailedPageCode);
			});
		}

		private void Manager_StepFailed(string baseName, Status status)
		{
			CrossThreadOperation.Invoke(this, delegate
			{
				ImportStickForm form = Wizard.Parent as ImportStickForm;
				if (form != null)
				{
					form.Messages.Add(new GALRALIX.AcquisitionResult.Message(baseName, status));
				}
			});
		}

		/// <summary>
		/// Same rules as the acquisition progress page: a negative percent hides the bar, null
		/// keeps a label, empty clears it, other text is a plug-in string key.
		/// </summary>
		private void UpdatePage(int percent, string messageProgress, string messageTopic, string messageDetails)
		{
			percent = Math.Min(percent, 100);
			if (percent < 0)
			{
				progressBar_.Visible = false;
			}
			else
			{
				progressBar_.Visible = true;
				progressBar_.Value = percent;
			}

			if (!string.IsNullOrEmpty(messageProgress))
				labelTextProgress.Text = Common.ResourceManager.GetPluginString(messageProgress);
			else if (messageProgress == string.Empty)
				labelTextProgress.Text = string.Empty;

			if (!string.IsNullOrEmpty(messageTopic))
				labelTextTopic.Text = Common.ResourceManager.GetPluginString(messageTopic);
			else if (messageTopic == string.Empty)
				labelTextTopic.Text = string.Empty;

			if (!string.IsNullOrEmpty(messageDetails))
				labelTextDetails.Text = Common.ResourceManager.GetPluginString(messageDetails);
			else if (messageDetails == string.Empty)
				labelTextDetails.Text = string.Empty;
		}
	}
}
