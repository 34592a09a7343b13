/*
 * Shows the progress of an import session on a wizard page. Entering the page subscribes it to the
 * shared import manager's progress event, disables Next and Back, and then starts the import
 * session. Each progress callback is passed through CrossThreadOperation.Invoke with this page
 * before UpdatePage applies it to the bar and three labels. Leaving the page removes the
 * subscription.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardImport
{
	/// <summary>
	/// Page displays progress information when the SIM card is seized.
	/// </summary>
	public class ProcessPage : InteriorPage
	{
		private System.Windows.Forms.ProgressBar progressBar_;
		private System.Windows.Forms.Label labelTextProgress;
		private System.Windows.Forms.Label labelTextDetails;
		private System.Windows.Forms.Label labelTextTopic;
		private System.ComponentModel.IContainer components;

		public ProcessPage()
		{
			InitializeComponent();
			
			base.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			base.Title = Common.ResourceManager.GetString("WizardImport.ProcessPage.Title");
			base.Subtitle = Common.ResourceManager.GetString("WizardImport.ProcessPage.Subtitle");
		}

		#region Дизайн компонентов
		private void InitializeComponent()
		{
			this.progressBar_ = new System.Windows.Forms.ProgressBar();
			this.labelTextProgress = new System.Windows.Forms.Label();
			this.labelTextDetails = new System.Windows.Forms.Label();
			this.labelTextTopic = new System.Windows.Forms.Label();

			this.SuspendLayout();

			this.progressBar_.Location = new System.Drawing.Point(40, 248);
			this.progressBar_.Name = "progressBar_";
			this.progressBar_.Size = new System.Drawing.Size(408, 24);
			this.progressBar_.TabIndex = 1;

			this.labelTextProgress.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelTextProgress.Location = new System.Drawing.Point(48, 168);
			this.labelTextProgress.Name = "labelTextProgress";
			this.labelTextProgress.Size = new System.Drawing.Size(400, 64);
			this.labelTextProgress.TabIndex = 3;
			this.labelTextProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			this.labelTextDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelTextDetails.Location = new System.Drawing.Point(48, 120);
			this.labelTextDetails.Name = "labelTextDetails";
			this.labelTextDetails.Size = new System.Drawing.Size(400, 40);
			this.labelTextDetails.TabIndex = 4;
			this.labelTextDetails.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			this.labelTextTopic.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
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

			this.Controls.SetChildIndex(this.progressBar_, 0);
			this.Controls.SetChildIndex(this.labelTextProgress, 0);
			this.Controls.SetChildIndex(this.labelTextDetails, 0);
			this.Controls.SetChildIndex(this.labelTextTopic, 0);

			this.ResumeLayout(false);

		}
		#endregion

		private void HookToManager()
		{
			Common.WizardBackupImportManager.OnProgressChanged += 
				new WizardBackupImportManager.ProgressChangedEventHandler(
				WizardBackupImportManager_OnProgressChanged);
		}

		private void UnhookFromManager()
		{
			// Removing a new delegate built from the same method and instance detaches the handler
			// added in HookToManager, because delegate equality compares target and method.
			Common.WizardBackupImportManager.OnProgressChanged -= 
				new WizardBackupImportManager.ProgressChangedEventHandler(
				WizardBackupImportManager_OnProgressChanged);
		}

		private void WizardBackupImportManager_OnProgressChanged(int progress, string progressText, string topicText, string detailsText)
		{
			CrossThreadOperation.Invoke(this, new CrossThreadOperation.Func(delegate
			{
				UpdatePage(progress, progressText, topicText, detailsText);
			}));
		}
		
		/// <summary>
		/// Updating the progressbar and three labels of the page
		/// </summary>
		private void UpdatePage(int percent, string messageProgress, string messageTopic, string messageDetails)
		{
			// Values above 100 are capped, so 130 becomes 100. Any negative value hides the bar
			// and leaves its previous Value untouched, so -1 hides it.
			percent = Math.Min(percent, 100);
			if(percent < 0)
			{
				progressBar_.Visible = false;
			}
			else
			{
				progressBar_.Visible = true;
				progressBar_.Value = percent;
			}

			// Each label follows the same rule: null keeps the current text, an empty string
			// clears it, and any other value is used as a key for GetPluginString.
			if(messageProgress != null && messageProgress != string.Empty)
				labelTextProgress.Text = Common.ResourceManager.GetPluginString(messageProgress);
			else if (messageProgress == string.Empty)
				labelTextProgress.Text = string.Empty;

			if(messageTopic != null && messageTopic != string.Empty)
				labelTextTopic.Text = Common.ResourceManager.GetPluginString(messageTopic);
			else if (messageTopic == string.Empty)
				labelTextTopic.Text = string.Empty;

			if(messageDetails != null && messageDetails != string.Empty)
				labelTextDetails.Text = Common.ResourceManager.GetPluginString(messageDetails);
			else if (messageDetails == string.Empty)
				labelTextDetails.Text = string.Empty;
		}

		//	очистка ресурсов, используемых элементом.
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region Реализация InteriorPage
		public override void OnEnterPage(System.EventArgs args, int PrevPage)
		{
			// The handler is attached before ExecuteImportSession is called, so progress raised at
			// the start of the session already reaches this page.
			base.OnEnterPage(args, PrevPage);
			
			// Захват событий
			HookToManager();

			// Запрещаем нажимать кнопки
			this.Wizard.EnableButton(WizardButtons.BUTTON_Next, false);
			this.Wizard.EnableButton(WizardButtons.BUTTON_Back, false);

			// Запускаем процесс сохранения
			Common.WizardBackupImportManager.ExecuteImportSession();
		}

		public override void OnLeavePage(System.EventArgs args)
		{
			// Detaching here stops later progress events from updating a page the wizard has
			// already left.
			UnhookFromManager();
			base.OnLeavePage(args);
		}

		public override void OnCancel(System.EventArgs args)
		{
			base.OnCancel(args);
		}

		#endregion
	}
}
