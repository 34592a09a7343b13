/*
 * Draws a grid cell holding a data cell as a fixed link label, shades its background when the same
 * data cell is in the list kept in the grid control's Tag, and reports the size the label needs.
 * Measure and Paint both size the text with the cell's inherited text style.
 */
using System;
using Elegant.Grid;
using System.Drawing;
namespace Comparer
{
	/// <summary>
	/// Summary description for CellLinkContentViewer.
	/// </summary>
	public class CellLinkContentViewer:
	  ICellContentViewer
	{
		public CellLinkContentViewer()
		{
		}
		/// <summary>
		/// Label drawn for every data cell whose text is not empty.
		/// </summary>
		private string linkText = "Data>>";
		
		public Size Measure(Cell cell,Graphics g)
		{

		  // A missing cell or display value takes no space.
		  if(cell == null) return new Size(0,0);
      if(cell.DisplayValue == null) return new Size(0,0);
		  TextCellStyle style = (TextCellStyle)cell.GetInheritedStyleClone();
		  SizeF sizeF = g.MeasureString(linkText,style.TextFont);
		  return new Size(Convert.ToInt32(Math.Ceiling(sizeF.Width)),Convert.ToInt32(Math.Ceiling(g.MeasureString(linkText,style.TextFont).Height)));
		}

		public void Paint(Cell gridCell,Graphics g)
		{
		  if(gridCell == null) return;
		  Model.Data.Cell cell = gridCell.DataValue as Model.Data.Cell;
		  if(cell == null) return;

		  // Tag, when set, is read as a list of data cells to mark; the break leaves the search at
		  // the first match.
		  if(gridCell.GridControl.Tag!=null)
        foreach(object cellObj in gridCell.GridControl.Tag as System.Collections.ArrayList)
			    if ( cell.Equals (cellObj as Model.Data.Cell) )
				    using( SolidBrush backBrush = new SolidBrush(Color.Pink) )
						{
							g.FillRectangle(backBrush,gridCell.ContentRectangle);
							break;
						}

		  TextCellStyle style = (TextCellStyle)gridCell.GetInheritedStyleClone();
		  string t = String.Empty;
		  // The label appears only when the data cell's text is not empty; otherwise an empty
		  // string is drawn.
		  if((gridCell.DataValue as Model.Data.Cell).ToString() != String.Empty) t = this.linkText;
		  Color textColor = style.TextColor;
		  if(gridCell.Hovered)
			  textColor = style.HoveredTextColor;

		  SizeF sizeF = g.MeasureString(t,style.TextFont);
		  Size size = new Size(Convert.ToInt32(Math.Ceiling(sizeF.Width)),Convert.ToInt32(Math.Ceiling(g.MeasureString(t,style.TextFont).Height)));
		  Rectangle r = gridCell.ContentRectangle;
		  Rectangle actualRectangle;
		  // Text narrower than the content rectangle is centered in it, otherwise it fills the
		  // whole rectangle. A 40 by 14 label in a 100 by 20 rectangle at (0,0) starts at (30,3).
		  if(size.Width < r.Width)
		  {
			  int left = r.Location.X + r.Width / 2 - size.Width / 2;
			  int top = r.Location.Y + r.Height / 2 - size.Height / 2;
			  Point actualPoint = new Point(left,top);
			  actualRectangle = new Rectangle(actualPoint, size);
		  }
		  else
		  {
			  actualRectangle = r;
		  }
		  using(SolidBrush br = new SolidBrush(textColor))
		  {	  
			  g.DrawString(t,style.TextFont,br,actualRectangle);
		  }
		  
		}
	}//class
}
