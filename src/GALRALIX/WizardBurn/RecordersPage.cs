using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardBurn
{
	/// <summary>
	/// Lists the disc recorders IMAPI2 reports; the chosen one becomes the manager's recorder and
	/// its description the recorder lines of the summary. Next needs a supported recorder.
	/// </summary>
	public class RecordersPage : InteriorPage
	{
		private System.Windows.Forms.Label labelRecorders_;
		private System.Windows.Forms.ListBox listBoxRecorders_;
		private System.Windows.Forms.Label labelDetails_;
		private List<RecorderInfo> recorders_ = new List<RecorderInfo>();

		public RecordersPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.labelRecorders_ = new System.Windows.Forms.Label();
			this.listBoxRecorders_ = new System.Windows.Forms.ListBox();
			this.labelDetails_ = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelRecorders_
			// 
			this.labelRecorders_.Location = new System.Drawing.Point(16, 80);
			this.labelRecorders_.Name = "labelRecorders_";
			this.labelRecorders_.Size = new System.Drawing.Size(456, 20);
			this.labelRecorders_.TabIndex = 1;
			this.labelRecorders_.Text = Common.ResourceManager.GetString("WizardBurn.RecordersPage.RecordersLabel.Text");
			// 
			// listBoxRecorders_
			// 
			this.listBoxRecorders_.Location = new System.Drawing.Point(16, 104);
			this.listBoxRecorders_.Name = "listBoxRecorders_";
			this.listBoxRecorders_.Size = new System.Drawing.Size(456, 108);
			this.listBoxRecorders_.TabIndex = 2;
			this.listBoxRecorders_.SelectedIndexChanged += new System.EventHandler(this.listBoxRecorders_SelectedIndexChanged);
			// 
			// labelDetails_
			// 
			this.labelDetails_.Location = new System.Drawing.Point(16, 220);
			this.labelDetails_.Name = "labelDetails_";
			this.labelDetails_.Size = new System.Drawing.Size(456, 76);
			this.labelDetails_.TabIndex = 3;
			// 
			// RecordersPage
			// 
			this.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			this.Title = Common.ResourceManager.GetString("WizardBurn.RecordersPage.Title");
			this.Subtitle = Common.ResourceManager.GetString("WizardBurn.RecordersPage.Subtitle");
			this.Controls.Add(this.labelDetails_);
			this.Controls.Add(this.listBoxRecorders_);
			this.Controls.Add(this.labelRecorders_);
			this.Name = "RecordersPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelRecorders_, 0);
			this.Controls.SetChildIndex(this.listBoxRecorders_, 0);
			this.Controls.SetChildIndex(this.labelDetails_, 0);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Lists the recorders again on each visit and reselects the manager's recorder, or the
		/// first one.
		/// </summary>
		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);
			listBoxRecorders_.Items.Clear();
			try
			{
				recorders_ = Common.WizardBurnManager.GetRecorders();
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message, "Cannot list recorders");
				recorders_ = new List<RecorderInfo>();
			}
			int selected = recorders_.Count > 0 ? 0 : -1;
			for (int i = 0; i < recorders_.Count; i++)
			{
				listBoxRecorders_.Items.Add(RecorderName(recorders_[i]));
				if (recorders_[i].Id == Common.WizardBurnManager.RecorderId)
				{
					selected = i;
				}
			}
			listBoxRecorders_.SelectedIndex = selected;
			UpdateSelection();
		}

		public override void OnLeavePage(EventArgs args)
		{
			Common.WizardBurnManager.WizardRecorderInfo.Clear();
			RecorderInfo recorder = SelectedRecorder;
			if (recorder != null)
			{
				Common.WizardBurnManager.WizardRecorderInfo.Add(string.Format("{0} {1}",
					Common.ResourceManager.GetString("WizardBurn.RecordersPage.RecorderLabel.Text"), RecorderName(recorder)));
				if (recorder.VolumePathNames.Count > 0)
				{
					Common.WizardBurnManager.WizardRecorderInfo.Add(string.Format("{0} {1}",
						Common.ResourceManager.GetString("WizardBurn.RecordersPage.VolumeLabel.Text"), string.Join(", ", recorder.VolumePathNames.ToArray())));
				}
			}
			base.OnLeavePage(args);
		}

		private RecorderInfo SelectedRecorder
		{
			get
			{
				int index = listBoxRecorders_.SelectedIndex;
				return (index >= 0 && index < recorders_.Count) ? recorders_[index] : null;
			}
		}

		private static string RecorderName(RecorderInfo recorder)
		{
			return string.Format("{0} {1} {2}", recorder.VendorId, recorder.ProductId, recorder.ProductRevision).Trim();
		}

		private void UpdateSelection()
		{
			RecorderInfo recorder = SelectedRecorder;
			if (recorder == null)
			{
				labelDetails_.Text = Common.ResourceManager.GetString("WizardBurn.Messages.NoRecorders");
				Wizard.EnableButton(WizardButtons.Next, false);
				return;
			}
			Common.WizardBurnManager.RecorderId = recorder.Id;
			labelDetails_.Text = string.Format("{0}\r\n{1}", string.Join(", ", recorder.SupportedProfiles.ToArray()),
				string.Join(", ", recorder.VolumePathNames.ToArray()));
			Wizard.EnableButton(WizardButtons.Next, recorder.IsSupported);
		}

		private void listBoxRecorders_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateSelection();
		}
	}
}
