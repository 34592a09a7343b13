/*
 * Shows an image in a picture box with a bottom toolbar for zooming in 10% steps, turning by
 * quarter turns and resetting the view. The Image setter keeps a private clone, and every zoom
 * builds a new bitmap from that clone. imageState_ holds the current rotation and the zoomed size
 * before rotation. Each zoom rebuilds the bitmap at the new size and then reapplies the stored
 * rotation, because the rebuilt bitmap starts unrotated. The rotate buttons turn the shown bitmap
 * in place and update the stored rotation, so the next zoom keeps the same orientation.
 */
#region using
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Common = GALRALIX.Common;

#endregion

namespace GALRALIX
{
	/// <summary>
	///  ак же как и в ImageForm в данном контроле 
	///  используетс€ следующа€ логика проведени€ операций вращени€ 
	///  поэтому крайне желательно прочитать максимум здесь! 
	///  
	///  ≈сли в дизайнере задаетс€ изображение, то оно нигде не 
	///  дублируетс€, т.е. размер возвращаемого значени€ из Image
	///  и размер картинки будут одинаковым (то же самое и при использовании
	///  свойства Image)
	/// </summary>
	public class ImageViewControl : UserControl
	{
		#region ImageControl members
		/// <summary>
		/// Each zoom step multiplies both sides by 1.1 or 0.9. The result is truncated to an int,
		/// so zooming in and then out does not return to the start: 1000 becomes 1100 and then 990.
		/// </summary>
		private const float SCALE_FACTOR		= 0.1f;
		//должны совпадать размер с ImageForm 
		private const int MIN_ZOOM_SIZE			= 5;
		/// <summary>
		/// Bounds in pixels. A step that would take either side above MAX or below MIN is refused
		/// as a whole.
		/// </summary>
		private const int MAX_ZOOM_SIZE			= 7000;


		/// <summary>
		/// Source for every zoom and reset. It is never rotated or resized, so repeated steps do
		/// not pile up resampling loss.
		/// </summary>
		private Image	imageOriginal_;
		/// <summary>
		/// Width and Height are the zoomed size without rotation, which is the size the next bitmap
		/// is built at. CurrentRotate is reapplied after each rebuild.
		/// </summary>
		private ImageState imageState_	= new ImageState(RotatePosition.None,0,0);

		/// <summary>
		/// Set for the whole zoom step, so a zoom click that arrives while one is running is
		/// ignored.
		/// </summary>
		private	bool zoomOperationInProcess_;
		#endregion
		
		#region ImageControl events
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripLabel toolStripItemZoomLabel;
		private System.Windows.Forms.ToolStripButton toolStripItemZoomIn;
		private System.Windows.Forms.ToolStripButton toolStripItemZoomOut;
		private System.Windows.Forms.ToolStripLabel toolStripSpace;
		private System.Windows.Forms.ToolStripButton toolStripItemRotateLeft;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.ToolStripButton toolStripItemRotateRight;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
		private System.Windows.Forms.ToolStripButton toolStripItemReset;
		#endregion
		
		#region ImageControl constructors
		public ImageViewControl()
		{

			InitializeComponent();
			InitResources();
		}
		#endregion

		#region ImageControl resources
		public void InitResources()
		{
			toolStripItemRotateLeft.Image = Common.ResourceManager.GetImage("MainMenu.RotateLeft.ico");
			toolStripItemRotateRight.Image = Common.ResourceManager.GetImage("MainMenu.RotateRight.ico");
			toolStripItemZoomIn.Image = Common.ResourceManager.GetImage("MainMenu.Plus.ico");
			toolStripItemZoomOut.Image = Common.ResourceManager.GetImage("MainMenu.Minus.ico");
		}

		#endregion

		#region ImageControl properties
		/// <summary>
		/// задает картинку контроэл
		/// </summary>
		public Image Image
		{
			get	{ return imageOriginal_; }
			set 
			{ 
				if(value != null)
				{
					// The clone becomes the zoom source, while the picture box shows the passed
					// image itself.
					imageOriginal_ = (Image) value.Clone();
					imageState_	= new ImageState(RotatePosition.None, imageOriginal_.Width, imageOriginal_.Height);	
				}
				else
				{
					imageOriginal_ = null;
					imageState_	= new ImageState(RotatePosition.None, 0, 0);
				}

				pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
				pictureBox.Image = value;
				// The state was just reset to None, so this call turns nothing.
				OnRotateImage(imageState_.CurrentRotate);
			}
		}
		
		#endregion
		
		/// <summary>
		/// Chooses fit-to-area when the shown image is wider or taller than the parent's client
		/// area. For example, a 500x200 image in a 400x300 parent gets Zoom, and otherwise the
		/// image is centred at its own size.
		/// </summary>
		private void pictureBox_SizeChanged(object sender, EventArgs e)
		{
			if ((imageOriginal_ != null) && (pictureBox.Image != null) )
			{
				Size pictureBoxSize = this.Parent.ClientSize;
				if ( (pictureBoxSize.Width < pictureBox.Image.Width) ||
					(this.Parent.ClientSize.Height < pictureBox.Image.Height) )
					pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
				else pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
			}		
		}
			
		#region ImageControl private fuctions

		private void toolStripItemZoomIn_Click(object sender, EventArgs e)
		{
			if( (imageOriginal_ != null)&&(!zoomOperationInProcess_ )) 
			{
				zoomOperationInProcess_	= true;
				pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;

				// Checks the size after the step before changing anything. At 6400x3000 the next
				// width would be 7040, so nothing changes.
				if( ((imageState_.Width * (1.0f + SCALE_FACTOR))) > MAX_ZOOM_SIZE ||
					((imageState_.Height * (1.0f + SCALE_FACTOR))) > MAX_ZOOM_SIZE  )
				{	
					zoomOperationInProcess_	= false;
					return;
				}

				// For example, 1000x800 becomes 1100x880.
				imageState_.Width	= (int)(imageState_.Width * (1.0f + SCALE_FACTOR));
				imageState_.Height	= (int)(imageState_.Height * (1.0f + SCALE_FACTOR));
				
				// Built from the stored original at the new size, so the result is unrotated.
				Bitmap destination		 =  new Bitmap(imageOriginal_,new Size(imageState_.Width, imageState_.Height));
				// The previous bitmap is released before it is replaced.
				pictureBox.Image.Dispose();
				pictureBox.Image         = (Image)destination;
				// Turns the fresh bitmap to the orientation the user already chose.
				OnRotateImage(imageState_.CurrentRotate);
				this.Refresh();

				zoomOperationInProcess_	= false;
			}
		}

		private void toolStripItemZoomOut_Click(object sender, EventArgs e)
		{
			if( (imageOriginal_ != null)&&(!zoomOperationInProcess_)) 
			{
				zoomOperationInProcess_	= true;
				pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;

				// For example, a 5x5 image would become 4.5x4.5, which is below the minimum, so
				// the step is refused.
				if( ((imageState_.Width * (1.0f - SCALE_FACTOR))) < MIN_ZOOM_SIZE ||
					((imageState_.Height * (1.0f - SCALE_FACTOR))) < MIN_ZOOM_SIZE  )
				{	
					zoomOperationInProcess_	= false;
					return;
				}

				// For example, 100x50 becomes 90x45.
				imageState_.Width	= (int)(imageState_.Width * (1.0f - SCALE_FACTOR));
				imageState_.Height	= (int)(imageState_.Height * (1.0f - SCALE_FACTOR));

				Bitmap destination		 =  new Bitmap(imageOriginal_,new Size(imageState_.Width, imageState_.Height));
				pictureBox.Image.Dispose();
				pictureBox.Image         = (Image)destination;
				OnRotateImage(imageState_.CurrentRotate);
				this.Refresh();

				zoomOperationInProcess_	= false;
			}
		}

		/// <summary>
		/// Moves the stored orientation one quarter turn. Rotate270 counts as a left turn and
		/// Rotate90 as a right turn: four left turns go None, Left, UpperDown, Right and back to
		/// None. Any other flip type leaves the state unchanged.
		/// </summary>
		private void OnChangeRotatePosition(RotateFlipType rotateType)
		{
			switch(imageState_.CurrentRotate)
			{
				case RotatePosition.None:
					if ( rotateType == RotateFlipType.Rotate270FlipNone)
						// rotate Left
						imageState_.CurrentRotate = RotatePosition.Left;
					else if(rotateType == RotateFlipType.Rotate90FlipNone)
						// rotate right
						imageState_.CurrentRotate = RotatePosition.Right;
					break;
				case RotatePosition.Right:
					if ( rotateType == RotateFlipType.Rotate270FlipNone)
						// rotate Left
						imageState_.CurrentRotate = RotatePosition.None;
					else if(rotateType == RotateFlipType.Rotate90FlipNone)
						// rotate right
						imageState_.CurrentRotate = RotatePosition.UpperDown;
					break;
				case RotatePosition.Left:
					if ( rotateType == RotateFlipType.Rotate270FlipNone)
						// rotate Left
						imageState_.CurrentRotate = RotatePosition.UpperDown;
					else if(rotateType == RotateFlipType.Rotate90FlipNone)
						// rotate right
						imageState_.CurrentRotate = RotatePosition.None;
					break;
				case RotatePosition.UpperDown:
					if ( rotateType == RotateFlipType.Rotate270FlipNone)
						// rotate Left
						imageState_.CurrentRotate = RotatePosition.Right;
					else if(rotateType == RotateFlipType.Rotate90FlipNone)
						// rotate right
						imageState_.CurrentRotate = RotatePosition.Left;
					break;
			}

		}

		/// <summary>
		/// Turns a freshly built, unrotated bitmap to an absolute orientation. It is not meant for
		/// a bitmap that is already turned, because it does not undo a previous rotation.
		/// </summary>
		private void OnRotateImage(RotatePosition rotateType)
		{
			switch(rotateType)
			{
				case RotatePosition.Right:
					pictureBox.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
					this.Refresh();
					break;
				case RotatePosition.Left:
					pictureBox.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
					this.Refresh();
					break;
				// Two left quarter turns make a half turn.
				case RotatePosition.UpperDown:
                    pictureBox.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
					pictureBox.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
					this.Refresh();
					break;
				default:
					break;
			}
		}

		private void toolStripRotateLeft_Click(object sender, EventArgs e)
		{
			if(imageOriginal_ != null)
			{
				// The state is updated before the shown bitmap is turned, so the state and the
				// bitmap stay in step.
				OnChangeRotatePosition(RotateFlipType.Rotate270FlipNone);
				pictureBox.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
				this.Refresh();
			}
		}
	
		/// <summary>
		/// This handler checks the shown image, while the left-turn handler checks the stored
		/// original.
		/// </summary>
		private void toolStripRotateRight_Click(object sender, EventArgs e)
		{
			if(pictureBox.Image != null)
			{
				OnChangeRotatePosition(RotateFlipType.Rotate90FlipNone);
				pictureBox.Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
				this.Refresh();
			}
		}

		private void toolStripItemReset_Click(object sender, EventArgs e)
		{
			ResetImage();
		}

		
		#region windows controls events
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
		}
		
		#endregion
		#endregion
		#region ImageControl private methodes

		
		/// <summary>
		/// Shows a fresh copy of the original and goes back to the original size with no rotation.
		/// </summary>
		private void ResetImage()
		{
			if (imageOriginal_ != null)
			{
				pictureBox.SizeMode =
					PictureBoxSizeMode.CenterImage;
				pictureBox.Image = (Image)imageOriginal_.Clone();
				imageState_		=	new ImageState(RotatePosition.None, imageOriginal_.Width, imageOriginal_.Height);	
				// The state is None here, so the copy is shown unturned.
				OnRotateImage(imageState_.CurrentRotate);
			}
		}
		#endregion				
		


		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageViewControl));
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.toolStripItemZoomLabel = new System.Windows.Forms.ToolStripLabel();
			this.toolStripItemZoomIn = new System.Windows.Forms.ToolStripButton();
			this.toolStripItemZoomOut = new System.Windows.Forms.ToolStripButton();
			this.toolStripSpace = new System.Windows.Forms.ToolStripLabel();
			this.toolStripItemRotateLeft = new System.Windows.Forms.ToolStripButton();
			this.toolStripItemRotateRight = new System.Windows.Forms.ToolStripButton();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			this.toolStripItemReset = new System.Windows.Forms.ToolStripButton();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.toolStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// toolStripContainer1
			// 
			// 
			// toolStripContainer1.BottomToolStripPanel
			// 
			this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.toolStrip);
			// 
			// toolStripContainer1.ContentPanel
			// 
			this.toolStripContainer1.ContentPanel.Controls.Add(this.pictureBox);
			this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(399, 211);
			this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.toolStripContainer1.LeftToolStripPanelVisible = false;
			this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
			this.toolStripContainer1.Name = "toolStripContainer1";
			this.toolStripContainer1.RightToolStripPanelVisible = false;
			this.toolStripContainer1.Size = new System.Drawing.Size(399, 236);
			this.toolStripContainer1.TabIndex = 0;
			this.toolStripContainer1.Text = "toolStripContainer1";
			this.toolStripContainer1.TopToolStripPanelVisible = false;
			// 
			// toolStrip
			// 
			this.toolStrip.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripItemZoomLabel,
            this.toolStripItemZoomIn,
            this.toolStripItemZoomOut,
            this.toolStripSpace,
            this.toolStripItemRotateLeft,
            this.toolStripItemRotateRight,
            this.toolStripLabel1,
            this.toolStripItemReset});
			this.toolStrip.Location = new System.Drawing.Point(3, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(359, 25);
			this.toolStrip.TabIndex = 1;
			// 
			// toolStripItemZoomLabel
			// 
			this.toolStripItemZoomLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripItemZoomLabel.Name = "toolStripItemZoomLabel";
			this.toolStripItemZoomLabel.Size = new System.Drawing.Size(33, 22);
			this.toolStripItemZoomLabel.Text = "Zoom";
			this.toolStripItemZoomLabel.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
			// 
			// toolStripItemZoomIn
			// 
			this.toolStripItemZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripItemZoomIn.Image = ((System.Drawing.Image)(resources.GetObject("toolStripItemZoomIn.Image")));
			this.toolStripItemZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripItemZoomIn.Name = "toolStripItemZoomIn";
			this.toolStripItemZoomIn.Size = new System.Drawing.Size(23, 22);
			this.toolStripItemZoomIn.Text = "toolStripButton1";
			this.toolStripItemZoomIn.ToolTipText = "Zoom In";
			this.toolStripItemZoomIn.Click += new System.EventHandler(this.toolStripItemZoomIn_Click);
			// 
			// toolStripItemZoomOut
			// 
			this.toolStripItemZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripItemZoomOut.Image = ((System.Drawing.Image)(resources.GetObject("toolStripItemZoomOut.Image")));
			this.toolStripItemZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripItemZoomOut.Name = "toolStripItemZoomOut";
			this.toolStripItemZoomOut.Size = new System.Drawing.Size(23, 22);
			this.toolStripItemZoomOut.Text = "toolStripButton2";
			this.toolStripItemZoomOut.ToolTipText = "Zoom Out";
			this.toolStripItemZoomOut.Click += new System.EventHandler(this.toolStripItemZoomOut_Click);
			// 
			// toolStripSpace
			// 
			this.toolStripSpace.Name = "toolStripSpace";
			this.toolStripSpace.Size = new System.Drawing.Size(31, 22);
			this.toolStripSpace.Text = "        ";
			// 
			// toolStripItemRotateLeft
			// 
			this.toolStripItemRotateLeft.Image = ((System.Drawing.Image)(resources.GetObject("toolStripItemRotateLeft.Image")));
			this.toolStripItemRotateLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripItemRotateLeft.Name = "toolStripItemRotateLeft";
			this.toolStripItemRotateLeft.Size = new System.Drawing.Size(60, 22);
			this.toolStripItemRotateLeft.Text = "Rotate";
			this.toolStripItemRotateLeft.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
			this.toolStripItemRotateLeft.Click += new System.EventHandler(this.toolStripRotateLeft_Click);
			// 
			// toolStripItemRotateRight
			// 
			this.toolStripItemRotateRight.Image = ((System.Drawing.Image)(resources.GetObject("toolStripItemRotateRight.Image")));
			this.toolStripItemRotateRight.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripItemRotateRight.Name = "toolStripItemRotateRight";
			this.toolStripItemRotateRight.Size = new System.Drawing.Size(60, 22);
			this.toolStripItemRotateRight.Text = "Rotate";
			this.toolStripItemRotateRight.Click += new System.EventHandler(this.toolStripRotateRight_Click);
			// 
			// toolStripLabel1
			// 
			this.toolStripLabel1.Enabled = false;
			this.toolStripLabel1.Name = "toolStripLabel1";
			this.toolStripLabel1.Size = new System.Drawing.Size(31, 22);
			this.toolStripLabel1.Text = "        ";
			// 
			// toolStripItemReset
			// 
			this.toolStripItemReset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripItemReset.Image = ((System.Drawing.Image)(resources.GetObject("toolStripItemReset.Image")));
			this.toolStripItemReset.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripItemReset.Name = "toolStripItemReset";
			this.toolStripItemReset.Size = new System.Drawing.Size(64, 22);
			this.toolStripItemReset.Text = "Reset View";
			this.toolStripItemReset.Click += new System.EventHandler(this.toolStripItemReset_Click);
			// 
			// pictureBox
			// 
			this.pictureBox.BackColor = System.Drawing.Color.WhiteSmoke;
			this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox.Location = new System.Drawing.Point(0, 0);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(399, 211);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			this.pictureBox.SizeChanged += new System.EventHandler(this.pictureBox_SizeChanged);
			// 
			// ImageViewControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Controls.Add(this.toolStripContainer1);
			this.Name = "ImageViewControl";
			this.Size = new System.Drawing.Size(399, 236);
			this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

	}
}
