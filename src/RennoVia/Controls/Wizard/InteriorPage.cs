using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls.Wizard
{
	/// <summary>
	/// A wizard page with a white header band holding a title, a subtitle and an icon at the
	/// right. The page's own controls sit below the header (y 64 and more).
	/// </summary>
	public class InteriorPage : WizardPage
	{
		public const int HeaderHeight = 60;

		private string title = string.Empty;
		private string subtitle = string.Empty;
		private Image icon;

		public InteriorPage()
		{
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
		}

		/// <summary>
		/// The header's title, drawn in bold.
		/// </summary>
		[Category("Wizard")]
		public string Title
		{
			get { return this.title; }
			set
			{
				this.title = value == null ? string.Empty : value;
				this.Invalidate(new Rectangle(0, 0, this.Width, HeaderHeight));
			}
		}

		/// <summary>
		/// The header's second line.
		/// </summary>
		[Category("Wizard")]
		public string Subtitle
		{
			get { return this.subtitle; }
			set
			{
				this.subtitle = value == null ? string.Empty : value;
				this.Invalidate(new Rectangle(0, 0, this.Width, HeaderHeight));
			}
		}

		/// <summary>
		/// The picture at the right of the header.
		/// </summary>
		[Category("Wizard")]
		public Image Icon
		{
			get { return this.icon; }
			set
			{
				this.icon = value;
				this.Invalidate(new Rectangle(0, 0, this.Width, HeaderHeight));
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			g.FillRectangle(SystemBrushes.Window, 0, 0, this.Width, HeaderHeight);
			g.DrawLine(SystemPens.ControlDark, 0, HeaderHeight, this.Width, HeaderHeight);
			g.DrawLine(SystemPens.ControlLightLight, 0, HeaderHeight + 1, this.Width, HeaderHeight + 1);

			int iconSize = HeaderHeight - 12;
			int textRight = this.Width - 8;
			if (this.icon != null)
			{
				g.DrawImage(this.icon, new Rectangle(this.Width - iconSize - 8, 6, iconSize, iconSize));
				textRight = this.Width - iconSize - 16;
			}

			using (Font boldFont = new Font(this.Font, FontStyle.Bold))
			{
				g.DrawString(this.title, boldFont, SystemBrushes.WindowText,
					new RectangleF(16, 8, Math.Max(1, textRight - 16), 18));
			}
			g.DrawString(this.subtitle, this.Font, SystemBrushes.WindowText,
				new RectangleF(32, 28, Math.Max(1, textRight - 32), HeaderHeight - 30));
		}
	}
}
