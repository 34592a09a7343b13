// Stand-in for the cell styles of the commercial Elegant.Grid library (not served): CellStyle and the
// text, check box, image and row header styles a column carries in its CellStyles, plus that collection.
// A style left unset inherits from the grid when the grid builds a cell's style (GetInheritedStyleClone).
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Elegant.Grid
{
	public class CellStyle
	{
		private Color backgroundColor_ = Color.Empty;

		public CellStyle()
		{
			AllowEdit = true;
		}

		/// <summary>Whether the user may change the cell's value (check boxes are toggled by a click).</summary>
		public bool AllowEdit { get; set; }

		/// <summary>Type of an ICellContentViewer that paints the cell content instead of the grid.</summary>
		public Type CustomContentViewerType { get; set; }

		/// <summary>Cell background; Color.Empty takes the grid's back colour.</summary>
		public Color BackgroundColor
		{
			get { return backgroundColor_; }
			set { backgroundColor_ = value; }
		}

		/// <summary>The least height, in pixels, of a row that shows this cell.</summary>
		public int MinimalHeight { get; set; }

		public virtual CellStyle Clone()
		{
			return (CellStyle)MemberwiseClone();
		}

		/// <summary>Fills what is unset from the grid.</summary>
		internal virtual void Inherit(BoundGridControl grid)
		{
			if (backgroundColor_.IsEmpty)
				backgroundColor_ = grid.BackColor;
		}
	}

	public class TextCellStyle : CellStyle
	{
		private Font textFont_;
		private Color textColor_ = SystemColors.WindowText;
		private Color selectedTextColor_ = SystemColors.HighlightText;
		private Color inactiveSelectedTextColor_ = SystemColors.ControlText;
		private Color hoveredTextColor_ = Color.Empty;

		public TextCellStyle()
		{
			TextTrimming = StringTrimming.None;
		}

		/// <summary>Font of the text; unset, the grid's font (Control.DefaultFont outside a grid).</summary>
		public Font TextFont
		{
			get { return textFont_ ?? Control.DefaultFont; }
			set { textFont_ = value; }
		}

		public Color TextColor
		{
			get { return textColor_; }
			set { textColor_ = value; }
		}

		/// <summary>Text colour of a selected cell while the grid has the focus.</summary>
		public Color SelectedTextColor
		{
			get { return selectedTextColor_; }
			set { selectedTextColor_ = value; }
		}

		/// <summary>Text colour of a selected cell while the grid does not have the focus.</summary>
		public Color InactiveSelectedTextColor
		{
			get { return inactiveSelectedTextColor_; }
			set { inactiveSelectedTextColor_ = value; }
		}

		/// <summary>Text colour under the mouse pointer; unset, the text colour.</summary>
		public Color HoveredTextColor
		{
			get { return hoveredTextColor_.IsEmpty ? textColor_ : hoveredTextColor_; }
			set { hoveredTextColor_ = value; }
		}

		public StringTrimming TextTrimming { get; set; }

		internal override void Inherit(BoundGridControl grid)
		{
			base.Inherit(grid);
			if (textFont_ == null)
				textFont_ = grid.Font;
		}
	}

	public class CheckBoxCellStyle : CellStyle
	{
	}

	public class ImageCellStyle : CellStyle
	{
	}

	/// <summary>Style of a row header cell: drawn like a column header.</summary>
	public class RowHeaderCellStyle : CellStyle
	{
		internal override void Inherit(BoundGridControl grid)
		{
			if (BackgroundColor.IsEmpty)
				BackgroundColor = SystemColors.Control;
		}
	}

	public class CellStyleCollection : CollectionBase
	{
		internal CellStyle this[int index]
		{
			get { return (CellStyle)List[index]; }
		}

		public int Add(CellStyle style)
		{
			return List.Add(style);
		}

		public void AddRange(CellStyle[] styles)
		{
			foreach (CellStyle style in styles)
				List.Add(style);
		}
	}
}
