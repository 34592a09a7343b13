/*
 * Shows one image in a scrolling panel with a drop shadow behind it. Setting the image or resizing
 * the panel moves the picture box, then repaints so the shadow follows the new position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX
{
	/// <summary>
	/// Scrollable panel showing a centred image with a shadow
	/// </summary>
	public class ImageView : Panel
	{
		private System.Windows.Forms.PictureBox pictureBox;

		private void InitializeComponent()
		{
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.Location = new System.Drawing.Point(0, 0);
			this.pictureBox.Name = "pictureBox1";
			this.pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// 
			// ImageView
			// 
			this.AutoScroll = true;
			this.BackColor = SystemColors.ControlLightLight;
			this.Controls.Add(this.pictureBox);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Creates an image view
		/// </summary>
		public ImageView()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Displayed image
		/// </summary>
		public Image Image
		{
			get { return this.pictureBox.Image; }
			set
			{
				this.pictureBox.Image = value;
				// ChangeLocation reads the image size, so it is skipped when the image is cleared.
				if( value != null )
				{
					this.ChangeLocation();
				}
				this.Refresh();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint( e );
			Rectangle shadowRect = this.pictureBox.DisplayRectangle;
			Point location = this.pictureBox.Location;
			// The shadow starts at the picture box position and is moved ShadowSize further right
			// and down.
			shadowRect.Offset( location.X + Shadow.ShadowSize, this.pictureBox.Location.Y + Shadow.ShadowSize );
			Shadow.DrawShadow( e, shadowRect, this );
		}

		protected override void OnResize(EventArgs eventargs)
		{
			base.OnResize( eventargs );
			if( this.pictureBox.Image != null )
			{
				this.ChangeLocation();
			}
			this.Refresh();
		}

		private void ChangeLocation()
		{
			Point location = new Point( 0, 0 );
			Size clientSize = this.ClientSize;
			// The image is centred while it fits and pinned to the edge when it doesn't. For
			// example, a 400-wide client area and a 100-wide image give X = 200 - 50 = 150. A
			// 600-wide image gives -100, which is clamped to 0 so scrolling starts at the image's
			// edge.
			location.X = Math.Max( clientSize.Width / 2 - this.pictureBox.Image.Width / 2, 0 );
			location.Y = Math.Max( this.ClientSize.Height / 2 - this.pictureBox.Image.Height / 2, 0 );
			this.pictureBox.Location = location;
		}
	}
}
