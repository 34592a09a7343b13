namespace GALRALIX.WizardImportStick
{
	partial class FinishPage
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.CongratulationLabel = new System.Windows.Forms.Label();
			this.TextLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// CongratulationLabel
			// 
			this.CongratulationLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.CongratulationLabel.Location = new System.Drawing.Point(184, 16);
			this.CongratulationLabel.Name = "CongratulationLabel";
			this.CongratulationLabel.Size = new System.Drawing.Size(296, 48);
			this.CongratulationLabel.TabIndex = 1;
			this.CongratulationLabel.Text = "WizardImportStick.FinishPage.CongratulationLabel.Text";
			this.CongratulationLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// TextLabel
			// 
			this.TextLabel.Location = new System.Drawing.Point(184, 80);
			this.TextLabel.Name = "TextLabel";
			this.TextLabel.Size = new System.Drawing.Size(296, 64);
			this.TextLabel.TabIndex = 2;
			this.TextLabel.Text = "WizardImportStick.FinishPage.TextLabel.Text";
			// 
			// FinishPage
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.TextLabel);
			this.Controls.Add(this.CongratulationLabel);
			this.Name = "FinishPage";
			this.WatermarkImageSizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.Controls.SetChildIndex(this.CongratulationLabel, 0);
			this.Controls.SetChildIndex(this.TextLabel, 0);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Label CongratulationLabel;
		private System.Windows.Forms.Label TextLabel;
	}
}
