// Stand-in for the rows, cells and content-viewer interface of the commercial Elegant.Grid library (not
// served). A Row stands for one data source item (or, as GroupRow, for a group of them); its cells are made
// once per column from the column's CellType and painted by the grid, or by the style's content viewer.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Elegant.Grid
{
	/// <summary>Paints a cell's content in place of the grid (CellStyle.CustomContentViewerType).</summary>
	public interface ICellContentViewer
	{
		Size Measure(Cell cell, Graphics g);
		void Paint(Cell cell, Graphics g);
	}

	public class Row
	{
		private readonly Dictionary<Column, Cell> cells_ = new Dictionary<Column, Cell>();

		internal Row(BoundGridControl grid, object dataSourceItem)
		{
			GridControl = grid;
			DataSourceItem = dataSourceItem;
			Height = -1;
		}

		/// <summary>Position of the row among the rows the grid shows.</summary>
		public int Index { get; internal set; }

		internal BoundGridControl GridControl { get; private set; }

		/// <summary>The bound item (a DataRowView for a DataTable); null for a group row.</summary>
		internal object DataSourceItem { get; private set; }

		/// <summary>Measured height in pixels; -1 until measured.</summary>
		internal int Height { get; set; }

		internal virtual Cell GetCell(Column column)
		{
			Cell cell;
			if (!cells_.TryGetValue(column, out cell))
			{
				Type type = column.CellType ?? typeof(TextCell);
				cell = (Cell)Activator.CreateInstance(type);
				cell.Init(this, column);
				cells_[column] = cell;
			}
			return cell;
		}
	}

	/// <summary>Header row of a group of rows sharing the value of a grouped column.</summary>
	public class GroupRow : Row
	{
		private readonly GroupRowCell cell_;

		internal GroupRow(BoundGridControl grid, Column column, object value, int level, int count, string key)
			: base(grid, null)
		{
			Column = column;
			Value = value;
			Level = level;
			Count = count;
			Key = key;
			cell_ = new GroupRowCell();
			cell_.Init(this, column);
		}

		internal Column Column { get; private set; }
		internal object Value { get; private set; }
		internal int Level { get; private set; }
		internal int Count { get; private set; }
		internal string Key { get; private set; }

		internal override Cell GetCell(Column column)
		{
			return cell_;
		}
	}

	public class Cell
	{
		internal void Init(Row row, Column column)
		{
			Row = row;
			Column = column;
		}

		public Row Row { get; private set; }

		internal Column Column { get; private set; }

		public BoundGridControl GridControl
		{
			get { return Row.GridControl; }
		}

		/// <summary>The value of the column in the row's data source item (null for DBNull).</summary>
		public virtual object DataValue
		{
			get
			{
				object value = Column.GetDataValue(Row.DataSourceItem);
				return value is DBNull ? null : value;
			}
		}

		public virtual object DisplayValue
		{
			get { return DataValue; }
		}

		/// <summary>Where the content is drawn; set by the grid before Measure and Paint.</summary>
		public Rectangle ContentRectangle { get; internal set; }

		public object Tag { get; set; }

		public bool Hovered
		{
			get { return GridControl.HoveredCell == this; }
		}

		public bool Selected
		{
			get { return GridControl.IsRowSelected(Row); }
		}

		/// <summary>Moves the grid's focus to this cell.</summary>
		public void Focus()
		{
			GridControl.SetFocus(Row.Index, Column, true);
		}

		/// <summary>A copy of the style the cell inherits from its column and the grid.</summary>
		public CellStyle GetInheritedStyleClone()
		{
			return GridControl.GetInheritedStyleClone(this);
		}

		internal virtual Type DefaultStyleType
		{
			get { return typeof(TextCellStyle); }
		}

		/// <summary>Paints the content when the style names no content viewer.</summary>
		internal virtual void PaintContent(Graphics g, CellStyle style)
		{
			object value = DisplayValue;
			if (value != null)
				PaintText(g, style as TextCellStyle, value.ToString(), ContentRectangle);
		}

		internal void PaintText(Graphics g, TextCellStyle style, string text, Rectangle rect)
		{
			Font font = style != null ? style.TextFont : GridControl.Font;
			Color color = style != null ? style.TextColor : GridControl.ForeColor;
			if (style != null)
			{
				if (Selected)
					color = GridControl.Focused ? style.SelectedTextColor : style.InactiveSelectedTextColor;
				else if (Hovered)
					color = style.HoveredTextColor;
			}
			using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
			using (SolidBrush brush = new SolidBrush(color))
			{
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = style != null ? style.TextTrimming : StringTrimming.EllipsisCharacter;
				g.DrawString(text, font, brush, rect, format);
			}
		}
	}

	public class TextCell : Cell
	{
	}

	public class ImageCell : Cell
	{
		internal override Type DefaultStyleType
		{
			get { return typeof(ImageCellStyle); }
		}

		internal override void PaintContent(Graphics g, CellStyle style)
		{
			Image image = DataValue as Image;
			if (image == null)
			{
				base.PaintContent(g, style);
				return;
			}
			// Scaled down to fit, keeping the aspect ratio, and centred.
			Rectangle r = ContentRectangle;
			float scale = Math.Min(1f, Math.Min((float)r.Width / image.Width, (float)r.Height / image.Height));
			int w = (int)(image.Width * scale);
			int h = (int)(image.Height * scale);
			g.DrawImage(image, new Rectangle(r.X + (r.Width - w) / 2, r.Y + (r.Height - h) / 2, w, h));
		}
	}

	public class CheckBoxCell : Cell
	{
		internal override Type DefaultStyleType
		{
			get { return typeof(CheckBoxCellStyle); }
		}

		/// <summary>The value read as a check: a bool, or any non-zero number.</summary>
		internal bool IsChecked
		{
			get
			{
				object value = DataValue;
				if (value == null)
					return false;
				if (value is bool)
					return (bool)value;
				try
				{
					return Convert.ToInt32(value) != 0;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		internal override void PaintContent(Graphics g, CellStyle style)
		{
			Rectangle r = ContentRectangle;
			int size = Math.Min(13, Math.Min(r.Width, r.Height));
			if (size <= 0)
				return;
			Rectangle box = new Rectangle(r.X + (r.Width - size) / 2, r.Y + (r.Height - size) / 2, size, size);
			ButtonState state = IsChecked ? ButtonState.Checked : ButtonState.Normal;
			if (!style.AllowEdit)
				state |= ButtonState.Inactive;
			ControlPaint.DrawCheckBox(g, box, state | ButtonState.Flat);
		}
	}

	public class RowHeaderCell : Cell
	{
		internal override Type DefaultStyleType
		{
			get { return typeof(RowHeaderCellStyle); }
		}

		internal override void PaintContent(Graphics g, CellStyle style)
		{
			object value = DisplayValue;
			if (value != null)
				PaintText(g, null, value.ToString(), ContentRectangle);
		}
	}

	/// <summary>The single cell of a group row: the grouped column, its value and the row count.</summary>
	public class GroupRowCell : Cell
	{
		public override object DataValue
		{
			get { return ((GroupRow)Row).Value; }
		}

		public override object DisplayValue
		{
			get
			{
				GroupRow row = (GroupRow)Row;
				return string.Format("{0}: {1} ({2})", row.Column.HeaderText, row.Value, row.Count);
			}
		}

		internal override void PaintContent(Graphics g, CellStyle style)
		{
			GroupRow row = (GroupRow)Row;
			Rectangle r = ContentRectangle;
			Rectangle glyph = new Rectangle(r.X + 2, r.Y + (r.Height - 9) / 2, 9, 9);
			g.DrawRectangle(SystemPens.ControlDark, glyph);
			g.DrawLine(SystemPens.ControlText, glyph.X + 2, glyph.Y + 4, glyph.Right - 2, glyph.Y + 4);
			if (!GridControl.IsGroupExpanded(row))
				g.DrawLine(SystemPens.ControlText, glyph.X + 4, glyph.Y + 2, glyph.X + 4, glyph.Bottom - 2);
			TextCellStyle text = style as TextCellStyle;
			using (Font bold = new Font(text != null ? text.TextFont : GridControl.Font, FontStyle.Bold))
			{
				TextCellStyle boldStyle = new TextCellStyle();
				boldStyle.Inherit(GridControl);
				boldStyle.TextFont = bold;
				PaintText(g, boldStyle, DisplayValue.ToString(), new Rectangle(r.X + 14, r.Y, Math.Max(0, r.Width - 14), r.Height));
			}
		}
	}
}
