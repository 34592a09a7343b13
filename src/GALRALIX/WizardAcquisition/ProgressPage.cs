/*
 * Shows the progress of a running acquisition: a step bar with three text labels, a total bar, and
 * an estimate of the time remaining. The constructor subscribes to three AcquisitionManager events
 * and Dispose unsubscribes them. Entering from the information page that matches the acquisition
 * type starts a worker thread that executes the current session. The session reports back through
 * the events, whose handlers marshal onto the UI thread and call the two UpdatePage overloads. The
 * remaining-time estimate is kept in timerEnabled_, startPercent_, time_ and counter_.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

using System.Windows.Forms;
using System.Drawing;

using RennoVia.Controls.Wizard;

using GALRALIX.PluginManager;
using GALRALIX;

namespace GALRALIX.WizardAcquisition
{
	public class ProgressPage:InteriorPage
	{
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.ProgressBar totalProgressBar;

		private System.Windows.Forms.Label labelTextTopic;
		private System.Windows.Forms.Label labelTextDetails;
		private System.Windows.Forms.Label labelTextProgress;
		private System.Windows.Forms.Label labelTextTimer;


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Total percent when the estimate baseline was taken; progress is measured from here.
		/// </summary>
		private double startPercent_;
		/// <summary>
		/// False until the first non-negative total update after entering the page or after a
		/// reset; that update sets the baseline.
		/// </summary>
		private bool timerEnabled_;

        public ProgressPage()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();


			Icon = Common.ResourceManager.GetImage("icon.bmp",Common.Service);
			Title = Common.ResourceManager.GetString("WizardAcquisition.ProgressPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardAcquisition.ProgressPage.Subtitle");

			Common.AcquisitionManager.ProgressChanged+=new AcquisitionManager.ProgressChangedEventHandler(AcquisitionManager_ProgressChanged);
			Common.AcquisitionManager.TotalProgressChanged+=new AcquisitionManager.TotalProgressChangedEventHandler(AcquisitionManager_TotalProgressChanged);
			Common.AcquisitionManager.EnableCancel+=new AcquisitionManager.EnableCancelEventHandler(AcquisitionManager_EnableCancel);
		}

        /// <summary>
        /// Moment the baseline was taken; elapsed time for the estimate is measured from it.
        /// </summary>
        private System.DateTime time_ = System.DateTime.Now;
        /// <summary>
        /// Counts from -10 up to 0, so the ten total updates after the baseline are skipped before
        /// any estimate is shown.
        /// </summary>
        private int counter_ = -10;

		#region InitializeComponent

		private void InitializeComponent()
		{
			this.labelTextTopic = new System.Windows.Forms.Label();
			this.labelTextDetails = new System.Windows.Forms.Label();
			this.labelTextProgress = new System.Windows.Forms.Label();
			this.labelTextTimer = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.totalProgressBar = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// labelTextTopic
			// 
			this.labelTextTopic.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelTextTopic.Location = new System.Drawing.Point(40, 88);
			this.labelTextTopic.Name = "labelTextTopic";
			this.labelTextTopic.Size = new System.Drawing.Size(408, 23);
			this.labelTextTopic.TabIndex = 0;
			this.labelTextTopic.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelTextDetails
			// 
			this.labelTextDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelTextDetails.Location = new System.Drawing.Point(40, 120);
			this.labelTextDetails.Name = "labelTextDetails";
			this.labelTextDetails.Size = new System.Drawing.Size(408, 40);
			this.labelTextDetails.TabIndex = 1;
			this.labelTextDetails.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelTextProgress
			// 
			this.labelTextProgress.AutoEllipsis = true;
			this.labelTextProgress.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelTextProgress.Location = new System.Drawing.Point(40, 168);
			this.labelTextProgress.Name = "labelTextProgress";
			this.labelTextProgress.Size = new System.Drawing.Size(408, 64);
			this.labelTextProgress.TabIndex = 2;
			this.labelTextProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelTextTimer
			// 
			this.labelTextTimer.Location = new System.Drawing.Point(272, 232);
			this.labelTextTimer.Name = "labelTextTimer";
			this.labelTextTimer.Size = new System.Drawing.Size(176, 16);
			this.labelTextTimer.TabIndex = 2;
			this.labelTextTimer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(40, 248);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(408, 24);
			this.progressBar.TabIndex = 3;
			this.progressBar.Visible = false;
			// 
			// totalProgressBar
			// 
			this.totalProgressBar.Location = new System.Drawing.Point(40, 280);
			this.totalProgressBar.Name = "totalProgressBar";
			this.totalProgressBar.Size = new System.Drawing.Size(408, 24);
			this.totalProgressBar.TabIndex = 4;
			this.totalProgressBar.Visible = false;
			// 
			// ProgressPage
			// 
			this.Controls.Add(this.totalProgressBar);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.labelTextTimer);
			this.Controls.Add(this.labelTextProgress);
			this.Controls.Add(this.labelTextDetails);
			this.Controls.Add(this.labelTextTopic);
			this.Name = "ProgressPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelTextTopic, 0);
			this.Controls.SetChildIndex(this.labelTextDetails, 0);
			this.Controls.SetChildIndex(this.labelTextProgress, 0);
			this.Controls.SetChildIndex(this.labelTextTimer, 0);
			this.Controls.SetChildIndex(this.progressBar, 0);
			this.Controls.SetChildIndex(this.totalProgressBar, 0);
			this.ResumeLayout(false);

		}
		#endregion

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			// Unsubscribed whatever the value of disposing, so the shared manager stops calling
			// handlers of a disposed page.
			Common.AcquisitionManager.ProgressChanged -= new AcquisitionManager.ProgressChangedEventHandler(AcquisitionManager_ProgressChanged);
            Common.AcquisitionManager.TotalProgressChanged -= new AcquisitionManager.TotalProgressChangedEventHandler(AcquisitionManager_TotalProgressChanged);
            Common.AcquisitionManager.EnableCancel -= new AcquisitionManager.EnableCancelEventHandler(AcquisitionManager_EnableCancel);
			
            if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion


        public override void OnEnterPage(EventArgs args,int PrevPage)
        {
            Trace.WriteLine("<ProgressPage::OnEnterPage>");
            // Forces the next total update to take a fresh baseline instead of reusing one from an
            // earlier run.
            timerEnabled_ = false;
            TabStop = false;
            Wizard.EnableButton(WizardButtons.Back, false);
            Wizard.EnableButton(WizardButtons.Next, false);
            
            base.OnEnterPage (args,PrevPage);

            totalProgressBar.Visible = false;

            int page = 0;
            
            // Types not listed leave page at 0.
            switch ( Common.AcquisitionManager.AcquisitionType )
            {
                case AcquisitionTypes.Acquisition:
                    page = (int)Wizards.WizardPage.ACQUISITION_INFORMATION;
                    break;
                case AcquisitionTypes.QuickAcquisition:
                    page = (int)Wizards.WizardPage.ACQUISITION_INFORMATION;
                    break;
                case AcquisitionTypes.ContinueAcquire:
                    page = (int)Wizards.WizardPage.CONTINUE_ACQUIRE_INFORMATION;
                    break;
                    
            }

            // The thread starts only when arriving from the matching information page, so
            // re-entering from any other page does not start a second acquisition.
            if ( PrevPage == page )
            {
                // Continue-acquire sessions need their nodes taken from the device node before
                // Execute runs.
                if ( Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.ContinueAcquire )
                {
                    ( Common.AcquisitionManager.CurrentSession as ContinueAcquisitionSession).ContAcqNodes = Common.AcquisitionManager.GetContAcqNodes(Common.AcquisitionManager.CurrentSession.DeviceNode);
                }

                // Execute runs off the UI thread so the page can keep repainting; its progress
                // comes back through the manager's events.
                Thread AcquisitionThread = new Thread(
                            new ThreadStart(AcquisitionThreadFunction));
                AcquisitionThread.Start();
            }
            Trace.WriteLine("</ProgressPage::OnEnterPage>");
        }
        private void AcquisitionThreadFunction()
        {
            (Common.AcquisitionManager.CurrentSession as ASession).Execute();
        }

        private void AcquisitionManager_ProgressChanged(int progress, string progressText, string topicText, string detailsText)
        {
            CrossThreadOperation.Invoke(this, () =>
            {
                UpdatePage(progress, progressText, topicText, detailsText);
            }
            );
        }

        private void AcquisitionManager_TotalProgressChanged(double totalProgres)
        {
            // Any exception raised while marshalling the update is written to the trace and
            // dropped.
            try
            {
                CrossThreadOperation.Invoke(this, () =>
                {
                    UpdatePage(totalProgres);
                }
                );
            }
            catch (Exception ex)
            {
                string exception = "Exception: " + ex.Message;
                Trace.WriteLine(exception);
            }
        }

        private void AcquisitionManager_TotalProgressChangedInvoke(double totalProgres)
        {
            UpdatePage(totalProgres);
        }


        private void AcquisitionManager_EnableCancel(bool enabled)
        {
            CrossThreadOperation.Invoke(this, () =>
            {
                Wizard.EnableButton(WizardButtons.Cancel, enabled);
            });
        }


        public override void OnLeavePage(EventArgs args)
        {
            base.OnLeavePage(args);
        }


        public void UpdatePage(int percent, string messageProgress, string messageTopic, string messageDetails)
        {
            // Values above 100 are capped at 100. A negative value hides the step bar instead of
            // setting it.
            percent = Math.Min(percent, 100);

            if (percent < 0)
            {
                progressBar.Visible = false;
            }
            else
            {
                progressBar.Visible = true;
                progressBar.Value = percent;
            }

            // For each label, null leaves the text as it is, an empty string clears it, and any
            // other value is looked up through GetPluginString.
            if (messageProgress != null && messageProgress != string.Empty)
            {
                labelTextProgress.Text = Common.ResourceManager.GetPluginString(messageProgress);
            }
            else if (messageProgress == string.Empty)
            {
                labelTextProgress.Text = string.Empty;
            }

            if (messageTopic != null && messageTopic != string.Empty)
            {
                labelTextTopic.Text = Common.ResourceManager.GetPluginString(messageTopic);
            }
            else if (messageTopic == string.Empty)
            {
                labelTextTopic.Text = string.Empty;
            }

            if (messageDetails != null && messageDetails != string.Empty)
            {
                labelTextDetails.Text = Common.ResourceManager.GetPluginString(messageDetails);
            }
            else if (messageDetails == string.Empty)
            {
                labelTextDetails.Text = string.Empty;
            }
        }

        public void UpdatePage(double totalPercent)
        {
            totalPercent = Math.Min(totalPercent, 100);

            // A negative total hides the bar and resets all estimate state, so the next
            // non-negative value starts a new baseline.
            if (totalPercent < 0)
            {
                totalProgressBar.Visible = false;
                timerEnabled_ = false;
                startPercent_ = 0;
                counter_ = -10;
                time_ = System.DateTime.Now;
                labelTextTimer.Text = string.Empty;
            }
            else
            {
                totalProgressBar.Visible = true;
                totalProgressBar.Value = (int)totalPercent;

                if (!timerEnabled_)
                {
                    timerEnabled_ = true;
                    counter_ = -10;
                    startPercent_ = totalPercent;
                    time_ = System.DateTime.Now;
                    labelTextTimer.Text = string.Empty;
                }
                else
                {
                    if (counter_ < 0)
                    {
                        counter_++;
                        return;
                    }

                    // Example: baseline 20%, now 30%, 60 s elapsed: 10 points done, so (100 - 30)
                    // / 10 * 60 = 420 s, which shows as "about 7 min. remaining". With no progress
                    // since the baseline, the previous text stays.
                    double PercentsDone = totalPercent - startPercent_;
                    if (PercentsDone > 0)
                    {
                        TimeSpan Elapsed = System.DateTime.Now - time_;

                        TimeSpan LengthTime = System.TimeSpan.FromSeconds(((100.0d - totalPercent) / PercentsDone) * Elapsed.TotalSeconds);

                        labelTextTimer.Text = GetTimedText(LengthTime);
                    }
                }
            }
        }

        private string GetTimedText(System.TimeSpan res)
        {
            string TimerText = "about ";

            // Only the Hours and Minutes parts are used. For example, 1 h 5 min gives "about 1 h.
            // 5 min. remaining", and anything under a minute gives "about 1 min. remaining".
            int hours = res.Hours;
            int minutes = res.Minutes;

            if (hours > 0)
            {
                TimerText = TimerText + hours.ToString() + " h. ";
            }

            if (minutes > 0)
            {
                TimerText = TimerText + minutes.ToString() + " min. ";
            }

            if (hours == 0 && minutes == 0)
            {
                TimerText += "1 min. ";
            }

            TimerText += "remaining";

            return TimerText;
        }
	}

}
