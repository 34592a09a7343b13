using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls
{
	/// <summary>
	/// A scrollable list of messages. Each row shows the kind's icon, the caption in bold and the
	/// text under it, wrapped to the width of the list.
	/// </summary>
	public class MessageListBox : Panel
	{
		private const int IconSize = 16;
		private const int RowMargin = 4;

		private readonly MessageCollection items;
		private readonly List<Rectangle> rows = new List<Rectangle>();
		private int selectedIndex = -1;

		public MessageListBox()
		{
			this.items = new MessageCollection(this);
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Selectable, true);
			this.BackColor = SystemColors.Window;
			this.AutoScroll = true;
		}

		/// <summary>
		/// The messages (<see cref="ParseMessageEventArgs"/>) in the list.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MessageCollection Items
		{
			get { return this.items; }
		}

		/// <summary>
		/// Index of the selected message, -1 for none.
		/// </summary>
		[DefaultValue(-1)]
		public int SelectedIndex
		{
			get { return this.selectedIndex; }
			set
			{
				if (value < -1 || value >= this.items.Count)
					value = -1;
				if (this.selectedIndex != value)
				{
					this.selectedIndex = value;
					this.EnsureVisible(value);
					this.Invalidate();
					this.OnSelectedIndexChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The selected message, or null.
		/// </summary>
		[DefaultValue(null)]
		public ParseMessageEventArgs SelectedItem
		{
			get { return this.selectedIndex >= 0 ? this.items[this.selectedIndex] : null; }
			set { this.SelectedIndex = value == null ? -1 : this.items.IndexOf(value); }
		}

		public event EventHandler SelectedIndexChanged;

		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			if (this.SelectedIndexChanged != null)
				this.SelectedIndexChanged(this, e);
		}

		/// <summary>
		/// Called by the collection when messages are added or removed.
		/// </summary>
		internal void ItemsChanged()
		{
			if (this.selectedIndex >= this.items.Count)
				this.selectedIndex = -1;
			this.Relayout();
			this.Invalidate();
		}

		private int TextWidth
		{
			get
			{
				int width = Math.Max(this.ClientSize.Width, this.AutoScrollMinSize.Width);
				return Math.Max(40, width - IconSize - 3 * RowMargin);
			}
		}

		/// <summary>
		/// Measures every row and sets the scroll height to the total.
		/// </summary>
		private void Relayout()
		{
			this.rows.Clear();
			int y = RowMargin;
			int textWidth = this.TextWidth;
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (Font boldFont = new Font(this.Font, FontStyle.Bold))
			{
				foreach (ParseMessageEventArgs message in this.items)
				{
					int height = 0;
					if (!string.IsNullOrEmpty(message.Caption))
						height += (int)Math.Ceiling(g.MeasureString(message.Caption, boldFont, textWidth).Height);
					if (!string.IsNullOrEmpty(message.Text))
						height += (int)Math.Ceiling(g.MeasureString(message.Text, this.Font, textWidth).Height);
					height = Math.Max(height, IconSize) + RowMargin;
					this.rows.Add(new Rectangle(0, y, textWidth + IconSize + 3 * RowMargin, height));
					y += height;
				}
			}
			this.AutoScrollMinSize = new Size(this.AutoScrollMinSize.Width, y + RowMargin);
		}

		private void EnsureVisible(int index)
		{
			if (index < 0 || index >= this.rows.Count)
				return;
			Rectangle row = this.rows[index];
			int top = -this.AutoScrollPosition.Y;
			if (row.Top < top)
				this.AutoScrollPosition = new Point(-this.AutoScrollPosition.X, row.Top);
			else if (row.Bottom > top + this.ClientSize.Height)
				this.AutoScrollPosition = new Point(-this.AutoScrollPosition.X, row.Bottom - this.ClientSize.Height);
		}

		protected override void OnResize(EventArgs eventargs)
		{
			base.OnResize(eventargs);
			this.Relayout();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			this.Relayout();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			this.Relayout();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (this.rows.Count != this.items.Count)
				this.Relayout();

			Graphics g = e.Graphics;
			int textWidth = this.TextWidth;
			Point offset = this.AutoScrollPosition;
			using (Font boldFont = new Font(this.Font, FontStyle.Bold))
			{
				for (int i = 0; i < this.items.Count; i++)
				{
					Rectangle row = this.rows[i];
					row.Offset(offset);
					if (!row.IntersectsWith(e.ClipRectangle))
						continue;

					bool selected = i == this.selectedIndex;
					Brush textBrush = SystemBrushes.WindowText;
					if (selected)
					{
						g.FillRectangle(SystemBrushes.Highlight, row);
						textBrush = SystemBrushes.HighlightText;
					}

					ParseMessageEventArgs message = this.items[i];
					DrawIcon(g, message.Type, new Rectangle(row.X + RowMargin, row.Y + RowMargin / 2, IconSize, IconSize));

					float y = row.Y + RowMargin / 2;
					int x = row.X + IconSize + 2 * RowMargin;
					if (!string.IsNullOrEmpty(message.Caption))
					{
						SizeF size = g.MeasureString(message.Caption, boldFont, textWidth);
						g.DrawString(message.Caption, boldFont, textBrush, new RectangleF(x, y, textWidth, size.Height));
						y += size.Height;
					}
					if (!string.IsNullOrEmpty(message.Text))
					{
						SizeF size = g.MeasureString(message.Text, this.Font, textWidth);
						g.DrawString(message.Text, this.Font, textBrush, new RectangleF(x, y, textWidth, size.Height));
					}
				}
			}
		}

		/// <summary>
		/// Draws the kind's sign: information, a green tick for success, the error sign for errors
		/// and failures; no sign for None and Default.
		/// </summary>
		private static void DrawIcon(Graphics g, ParseMessageType type, Rectangle bounds)
		{
			switch (type)
			{
				case ParseMessageType.Info:
					g.DrawIcon(SystemIcons.Information, bounds);
					break;
				case ParseMessageType.Error:
				case ParseMessageType.Failed:
					g.DrawIcon(SystemIcons.Error, bounds);
					break;
				case ParseMessageType.Success:
					using (Pen pen = new Pen(Color.Green, 3))
					{
						g.DrawLines(pen, new Point[] {
							new Point(bounds.Left + 2, bounds.Top + bounds.Height / 2),
							new Point(bounds.Left + bounds.Width / 3 + 1, bounds.Bottom - 3),
							new Point(bounds.Right - 2, bounds.Top + 2) });
					}
					break;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			this.Focus();
			int y = e.Y - this.AutoScrollPosition.Y;
			for (int i = 0; i < this.rows.Count; i++)
			{
				if (y >= this.rows[i].Top && y < this.rows[i].Bottom)
				{
					this.SelectedIndex = i;
					return;
				}
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Down && this.selectedIndex < this.items.Count - 1)
				this.SelectedIndex = this.selectedIndex + 1;
			else if (e.KeyCode == Keys.Up && this.selectedIndex > 0)
				this.SelectedIndex = this.selectedIndex - 1;
		}

		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == Keys.Up || keyData == Keys.Down)
				return true;
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// The messages of a <see cref="MessageListBox"/>; every change redraws the list.
		/// </summary>
		public class MessageCollection : IEnumerable
		{
			private readonly MessageListBox owner;
			private readonly List<ParseMessageEventArgs> list = new List<ParseMessageEventArgs>();

			internal MessageCollection(MessageListBox owner)
			{
				this.owner = owner;
			}

			public int Count
			{
				get { return this.list.Count; }
			}

			public ParseMessageEventArgs this[int index]
			{
				get { return this.list[index]; }
			}

			public int Add(ParseMessageEventArgs message)
			{
				this.list.Add(message);
				this.owner.ItemsChanged();
				return this.list.Count - 1;
			}

			public void Remove(ParseMessageEventArgs message)
			{
				this.list.Remove(message);
				this.owner.ItemsChanged();
			}

			public void Clear()
			{
				this.list.Clear();
				this.owner.ItemsChanged();
			}

			public int IndexOf(ParseMessageEventArgs message)
			{
				return this.list.IndexOf(message);
			}

			public IEnumerator GetEnumerator()
			{
				return this.list.GetEnumerator();
			}
		}
	}
}
