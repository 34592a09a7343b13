/*
 * Runs the burn step of a wizard. On entering, it saves and closes the current case model, queues
 * that model's file on the shared WizardBurnManager, and starts either an erase or a write. The
 * constructor subscribes to the manager's events and Dispose removes them. processStage_ carries
 * Erasing, Writing and None across callbacks, so an erase that finishes chains into a write. The
 * handlers push UI changes through CrossThreadOperation.Invoke, and Finished, Aborted and Failed
 * reopen the model from casePath_ before moving the wizard forward or back.
 */
using System;

using System.Drawing;
using System.Windows.Forms;

using RennoVia.Controls.Wizard;
using DeviceManager;

namespace GALRALIX.WizardBurn
{
    public class ProcessPage : InteriorPage
    {
        /// <summary>
        /// Tells the Finished handler whether a completed operation was the erase, which must be
        /// followed by a write, or the write, which ends the page.
        /// </summary>
        private enum ProcessStage
        {
            None,
            Erasing,
            Writing
        }

        /// <summary>
        /// Volatile because the manager callbacks and the delegates they queue to the UI thread
        /// both read it, and Finished also writes it.
        /// </summary>
        private volatile ProcessStage processStage_;
        /// <summary>
        /// Set in OnEnterPage before the model is closed; every result handler reopens the model
        /// from it, so it must hold a value before Erase or Write starts.
        /// </summary>
        private string casePath_;
        private System.Windows.Forms.ProgressBar progressBar_;
        private System.Windows.Forms.Label labelTextDetails_;
        private System.Windows.Forms.Label labelElapsedTime_;
        private System.Windows.Forms.Label labelEstimatedTime_;
        private System.Windows.Forms.Label labelElapsedTimeData_;
        private System.Windows.Forms.Label labelEstimatedTimeData_;
        private System.Windows.Forms.Label labelTextTopic_;

        public ProcessPage()
        {
            InitializeComponent();
            HookToManager();
        }

        #region Initialize Component

        private void InitializeComponent()
        {
            this.progressBar_ = new System.Windows.Forms.ProgressBar();
            this.labelTextDetails_ = new System.Windows.Forms.Label();
            this.labelTextTopic_ = new System.Windows.Forms.Label();
            this.labelElapsedTime_ = new System.Windows.Forms.Label();
            this.labelEstimatedTime_ = new System.Windows.Forms.Label();
            this.labelElapsedTimeData_ = new System.Windows.Forms.Label();
            this.labelEstimatedTimeData_ = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar_
            // 
            this.progressBar_.Location = new System.Drawing.Point(40, 241);
            this.progressBar_.Name = "progressBar_";
            this.progressBar_.Size = new System.Drawing.Size(408, 24);
            this.progressBar_.TabIndex = 1;
            // 
            // labelTextDetails_
            // 
            this.labelTextDetails_.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F,
                System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.labelTextDetails_.Location = new System.Drawing.Point(40, 142);
            this.labelTextDetails_.Name = "labelTextDetails_";
            this.labelTextDetails_.Size = new System.Drawing.Size(408, 40);
            this.labelTextDetails_.TabIndex = 4;
            this.labelTextDetails_.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelTextTopic_
            // 
            this.labelTextTopic_.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F,
                System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.labelTextTopic_.Location = new System.Drawing.Point(40, 105);
            this.labelTextTopic_.Name = "labelTextTopic_";
            this.labelTextTopic_.Size = new System.Drawing.Size(408, 23);
            this.labelTextTopic_.TabIndex = 5;
            this.labelTextTopic_.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelTextTopic_.Text = Common.ResourceManager.GetString("WizardBurn.ProcessPage.TopicLabel.Text");
            // 
            // labelElapsedTime_
            // 
            this.labelElapsedTime_.AutoSize = true;
            this.labelElapsedTime_.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.labelElapsedTime_.Location = new System.Drawing.Point(37, 196);
            this.labelElapsedTime_.Name = "labelElapsedTime_";
            this.labelElapsedTime_.Size = new System.Drawing.Size(62, 16);
            this.labelElapsedTime_.TabIndex = 6;
            this.labelElapsedTime_.Text = Common.ResourceManager.GetString("WizardBurn.ProcessPage.ElapsedTimeLabel.Text");
            // 
            // labelEstimatedTime_
            // 
            this.labelEstimatedTime_.AutoSize = true;
            this.labelEstimatedTime_.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.labelEstimatedTime_.Location = new System.Drawing.Point(377, 196);
            this.labelEstimatedTime_.Name = "labelEstimatedTime_";
            this.labelEstimatedTime_.Size = new System.Drawing.Size(71, 16);
            this.labelEstimatedTime_.TabIndex = 7;
            this.labelEstimatedTime_.Text = Common.ResourceManager.GetString("WizardBurn.ProcessPage.EstimatedTimeLabel.Text");
            this.labelEstimatedTime_.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelElapsedTimeData_
            // 
            this.labelElapsedTimeData_.AutoSize = true;
            this.labelElapsedTimeData_.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.labelElapsedTimeData_.Location = new System.Drawing.Point(37, 217);
            this.labelElapsedTimeData_.Name = "labelElapsedTimeData_";
            this.labelElapsedTimeData_.Size = new System.Drawing.Size(56, 16);
            this.labelElapsedTimeData_.TabIndex = 8;
            this.labelElapsedTimeData_.Text = "00:00:00";
            // 
            // labelEstimatedTimeData_
            // 
            this.labelEstimatedTimeData_.AutoSize = true;
            this.labelEstimatedTimeData_.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.labelEstimatedTimeData_.Location = new System.Drawing.Point(392, 217);
            this.labelEstimatedTimeData_.Name = "labelEstimatedTimeData_";
            this.labelEstimatedTimeData_.Size = new System.Drawing.Size(56, 16);
            this.labelEstimatedTimeData_.TabIndex = 9;
            this.labelEstimatedTimeData_.Text = "00:00:00";
            this.labelEstimatedTimeData_.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ProcessPage
            // 
            this.Controls.Add(this.labelEstimatedTimeData_);
            this.Controls.Add(this.labelElapsedTimeData_);
            this.Controls.Add(this.labelEstimatedTime_);
            this.Controls.Add(this.labelElapsedTime_);
            this.Controls.Add(this.labelTextTopic_);
            this.Controls.Add(this.labelTextDetails_);
            this.Controls.Add(this.progressBar_);
            this.Name = "ProcessPage";
            this.VisibleWizardPage = true;

            this.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
            this.Title = Common.ResourceManager.GetString("WizardBurn.ProcessPage.Title");
            this.Subtitle = Common.ResourceManager.GetString("WizardBurn.ProcessPage.Subtitle");
            this.Controls.SetChildIndex(this.progressBar_, 0);
            this.Controls.SetChildIndex(this.labelTextDetails_, 0);
            this.Controls.SetChildIndex(this.labelTextTopic_, 0);
            this.Controls.SetChildIndex(this.labelElapsedTime_, 0);
            this.Controls.SetChildIndex(this.labelEstimatedTime_, 0);
            this.Controls.SetChildIndex(this.labelElapsedTimeData_, 0);
            this.Controls.SetChildIndex(this.labelEstimatedTimeData_, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Wizard Page

        public override void OnEnterPage(EventArgs args, int PrevPage)
        {
            base.OnEnterPage(args, PrevPage);

            // All three buttons start disabled; WizardBurnManager_Started sets Cancel according to
            // the stage, and nothing on this page re-enables Next or Back.
            Wizard.EnableButton(WizardButtons.Next, false);
            Wizard.EnableButton(WizardButtons.Back, false);
	        Wizard.EnableButton(WizardButtons.Cancel, false);


            // Save runs before GetPath and Close, so the captured path names the saved model; the
            // model stays closed until a result handler reopens it.
            Common.Model.Save();

            casePath_ = Common.Model.GetPath();
            Common.Model.Close();

            // A fresh list replaces any earlier items, so this case file is the single item
            // burned.
            Common.WizardBurnManager.Items = new System.Collections.Generic.List<IMediaItem>();
            Common.WizardBurnManager.Items.Add(new FileItem(casePath_));

            // processStage_ is assigned before Erase or Write is called, because the Started and
            // Finished handlers read it once the operation begins.
            if (Common.WizardBurnManager.EraseMedia)
            {
                processStage_ = ProcessStage.Erasing;
                Common.WizardBurnManager.Erase();
            }
            else
            {
                processStage_ = ProcessStage.Writing;
                Common.WizardBurnManager.Write();
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Unhooking happens on explicit disposal; the manager is shared through Common, and its
        /// event lists would otherwise keep this page alive and keep calling it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnhookFromManager();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Manager Control

        private void HookToManager()
        {
            Common.WizardBurnManager.Started += new WizardBurnManager.StartedEventHandler(WizardBurnManager_Started);
            Common.WizardBurnManager.Finished += new WizardBurnManager.FinishedEventHandler(WizardBurnManager_Finished);
            Common.WizardBurnManager.Aborted += new WizardBurnManager.AbortedEventHandler(WizardBurnManager_Aborted);
            Common.WizardBurnManager.Failed += new WizardBurnManager.FailedEventHandler(WizardBurnManager_Failed);
            Common.WizardBurnManager.EraseProgressChanged += new WizardBurnManager.EraseProgressChangedEventHandler(WizardBurnManager_EraseProgressChanged);
            Common.WizardBurnManager.ImageProgressChanged += new WizardBurnManager.ImageProgressChangedEventHandler(WizardBurnManager_ImageProgressChanged);
            Common.WizardBurnManager.WriteProgressChanged += new WizardBurnManager.WriteProgressChangedEventHandler(WizardBurnManager_WriteProgressChanged);
        }

        private void UnhookFromManager()
        {
            // Removing with new delegate objects works because delegates compare equal when they
            // name the same method on the same instance.
            Common.WizardBurnManager.Started -= new WizardBurnManager.StartedEventHandler(WizardBurnManager_Started);
            Common.WizardBurnManager.Finished -= new WizardBurnManager.FinishedEventHandler(WizardBurnManager_Finished);
            Common.WizardBurnManager.Aborted -= new WizardBurnManager.AbortedEventHandler(WizardBurnManager_Aborted);
            Common.WizardBurnManager.Failed -= new WizardBurnManager.FailedEventHandler(WizardBurnManager_Failed);
            Common.WizardBurnManager.EraseProgressChanged -= new WizardBurnManager.EraseProgressChangedEventHandler(WizardBurnManager_EraseProgressChanged);
            Common.WizardBurnManager.ImageProgressChanged -= new WizardBurnManager.ImageProgressChangedEventHandler(WizardBurnManager_ImageProgressChanged);
            Common.WizardBurnManager.WriteProgressChanged -= new WizardBurnManager.WriteProgressChangedEventHandler(WizardBurnManager_WriteProgressChanged);
        }

        #endregion

        /// <summary>
        /// For spans under a day TimeSpan prints hh:mm:ss, e.g. 125 seconds gives "00:02:05",
        /// matching the "00:00:00" the labels start with.
        /// </summary>
        private string FormatTime(int seconds)
        {
            return TimeSpan.FromSeconds(seconds).ToString();
        }

        #region Manager Event Handlers

        private void WizardBurnManager_Started()
        {
            CrossThreadOperation.Invoke(this, delegate
            {
                // Cancel is enabled when writing and disabled during an erase.
                Wizard.EnableButton(WizardButtons.Cancel, (processStage_ == ProcessStage.Writing));
            });
        }

        /// <summary>
        /// Runs on the thread that raises the event; only the page change is marshalled. When an
        /// erase finishes, the stage becomes Writing and Write starts, so the page stays. When a
        /// write finishes, the stage becomes None, the model is reopened and the wizard moves to
        /// NextPage. With stage None nothing happens.
        /// </summary>
        private void WizardBurnManager_Finished()
        {
            if (processStage_ == ProcessStage.Erasing)
            {
                processStage_ = ProcessStage.Writing;
                Common.WizardBurnManager.Write();
            }
            else if (processStage_ == ProcessStage.Writing)
            {
                processStage_ = ProcessStage.None;

                Common.Model.Open(casePath_);

                CrossThreadOperation.Invoke(this, delegate
                {
                    Wizard.ChangeWizardPage(NextPage);
                });
            }
        }

        private void WizardBurnManager_Aborted()
        {
            // The saved model is reopened before the wizard returns to the previous page.
            Common.Model.Open(casePath_);

            CrossThreadOperation.Invoke(this, delegate
            {
                Wizard.ChangeWizardPage(BackPage);
            });
        }

        private void WizardBurnManager_Failed(string message, bool isInternal)
        {
            // A failure is handled like an abort: the model is reopened and the wizard goes back.
            Common.Model.Open(casePath_);

            CrossThreadOperation.Invoke(this, delegate
            {
                Wizard.ChangeWizardPage(BackPage);
            });
        }

        private void WizardBurnManager_EraseProgressChanged(int elapsedSeconds, int estimatedTotalSeconds)
        {
            CrossThreadOperation.Invoke(this, delegate
            {
                labelTextDetails_.Text = Common.ResourceManager.GetString("WizardBurn.Messages.ErasingDisc");

                labelEstimatedTimeData_.Text = FormatTime(estimatedTotalSeconds);
                labelElapsedTimeData_.Text = FormatTime(elapsedSeconds);

                // Percent of the estimate: 100L keeps the product in long so it cannot overflow
                // int, Math.Min caps the value because elapsed time can pass the estimate, and a
                // zero estimate shows 0. E.g. 45 of 60 gives 75, and 90 of 60 gives 150, shown as
                // 100.
                progressBar_.Value = (estimatedTotalSeconds == 0 ? 0 : Math.Min(100, (int)(100L * elapsedSeconds / estimatedTotalSeconds)));
            });
        }

        private void WizardBurnManager_ImageProgressChanged(string currentFile, int copiedSectors, int totalSectors)
        {
            CrossThreadOperation.Invoke(this, delegate
            {
                // One leading backslash is dropped before the name is shown.
                if (currentFile.StartsWith("\\"))
                {
                    currentFile = currentFile.Substring(1);
                }

                 labelTextDetails_.Text = string.Format(Common.ResourceManager.GetString("WizardBurn.Messages.AddingToImage"), currentFile);

                // This event reports sectors, not times, so both time fields are blanked.
                labelElapsedTimeData_.Text = string.Empty;
                labelEstimatedTimeData_.Text = string.Empty;

                // E.g. 250 of 1000 sectors gives 25; a zero total shows 0.
                progressBar_.Value = (totalSectors == 0 ? 0 : (int)(100L * copiedSectors / totalSectors));
            });
        }

        private void WizardBurnManager_WriteProgressChanged(string action, int elapsedSeconds, int estimatedRemainingSeconds, int estimatedTotalSeconds, long writtenSectors, long sectorCount)
        {
            CrossThreadOperation.Invoke(this, delegate
            {
                // The manager supplies this status text directly, unlike the erase and image
                // handlers, which read resource strings.
                labelTextDetails_.Text = action;

                labelElapsedTimeData_.Text = FormatTime(elapsedSeconds);
                labelEstimatedTimeData_.Text = FormatTime(estimatedTotalSeconds);

                // E.g. 300000 written of 1200000 sectors gives 25.
                progressBar_.Value = (sectorCount == 0 ? 0 : (int)(100L * writtenSectors / sectorCount));
            });
        }
      
        #endregion
    }
}
