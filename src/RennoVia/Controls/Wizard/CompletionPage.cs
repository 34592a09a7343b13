using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls.Wizard
{
	/// <summary>
	/// A welcome or closing page: a picture band down the left side and a white area to its right
	/// (the page's own labels start at x 184).
	/// </summary>
	public class CompletionPage : WizardPage
	{
		public const int WatermarkWidth = 170;

		private PictureBox pictureWatermark;

		public CompletionPage()
		{
			this.pictureWatermark = new PictureBox();
			this.pictureWatermark.Name = "pictureWatermark";
			this.pictureWatermark.Location = new Point(0, 0);
			this.pictureWatermark.Size = new Size(WatermarkWidth, this.Height);
			this.pictureWatermark.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			this.pictureWatermark.BackColor = SystemColors.ActiveCaption;
			this.pictureWatermark.SizeMode = PictureBoxSizeMode.Normal;
			this.pictureWatermark.TabStop = false;
			this.BackColor = SystemColors.Window;
			this.Controls.Add(this.pictureWatermark);
		}

		/// <summary>
		/// The picture shown in the left band.
		/// </summary>
		[Category("Wizard")]
		public Image WatermarkImage
		{
			get { return this.pictureWatermark.Image; }
			set { this.pictureWatermark.Image = value; }
		}

		/// <summary>
		/// How the picture fits the left band.
		/// </summary>
		[Category("Wizard")]
		[DefaultValue(PictureBoxSizeMode.Normal)]
		public PictureBoxSizeMode WatermarkImageSizeMode
		{
			get { return this.pictureWatermark.SizeMode; }
			set { this.pictureWatermark.SizeMode = value; }
		}
	}
}
