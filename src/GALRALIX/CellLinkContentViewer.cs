/*
 * Draws each grid cell as the fixed link label held in linkText, whatever the cell's value, and
 * sizes the cell from that label's measured text. Measure returns an empty size for a null cell or
 * a null display value; otherwise it returns the label's width and height rounded up. The
 * two-argument Paint gets the cell's inherited style and hands off to the three-argument Paint.
 * That overload fills the cell with the search colour when the cell's data matches an entry in the
 * grid's Tag list, picks the hovered colour, and centres the label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Elegant.Grid;
using Foundation.Diagnostics;

namespace GALRALIX
{
    public class CellLinkContentViewer : ICellContentViewer
    {
        /// <summary>
        /// One label shared by every cell, read from outside only through the get-only LinkText
        /// property.
        /// </summary>
        static string linkText = "Data>>";

        public Size Measure(Cell cell, Graphics g)
        {
            if (cell == null)
            {
                return new Size(0, 0);
            }

            if(cell.DisplayValue == null)
            {
			    return new Size(0, 0);
            }

            TextCellStyle textStyle = (TextCellStyle)cell.GetInheritedStyleClone();
            SizeF s = g.MeasureString(linkText, textStyle.TextFont);

            // Sizes are rounded up so the text is never clipped; for example, a measured width of
            // 41.3 becomes 42.
            return new Size(Convert.ToInt32(Math.Ceiling(s.Width)),
                            Convert.ToInt32(Math.Ceiling(g.MeasureString(linkText, textStyle.TextFont).Height)));
        }

        public void Paint(Cell cell, Graphics g, TextCellStyle textCellStyle)
        {
			if (cell == null)
			{
				return;
			}

            Model.Data.Cell currentCell = cell.DataValue as Model.Data.Cell;

            if (cell.GridControl.Tag != null)
            {
                // The grid's Tag is used as a list of cells to highlight, and each entry is
                // matched by Equals. The background is filled before the text is drawn, so the
                // label stays on top; break stops after the first match.
                foreach (object obj in cell.GridControl.Tag as System.Collections.IList)
                {
                    if (currentCell.Equals(obj as Model.Data.Cell))
                    {
                        using (SolidBrush brush = new SolidBrush(Common.Options.SearchColor))
                            g.FillRectangle(brush, cell.ContentRectangle);
                        break;
                    }
                }
            }

            string s = linkText;

            Color TextColor = textCellStyle.TextColor;

            if (cell.Hovered)
            {
                TextColor = textCellStyle.HoveredTextColor;
            }


            {
                Size textSize = new Size(Convert.ToInt32(Math.Ceiling(g.MeasureString(s, textCellStyle.TextFont).Width)),
                                Convert.ToInt32(Math.Ceiling(g.MeasureString(s, textCellStyle.TextFont).Height)));
                
                Rectangle cellRectangle = cell.ContentRectangle;
                Rectangle rec;

                // Centring uses integer division. For example, a 100x20 cell with 40x14 text gives
                // offsets 50-20=30 and 10-7=3. Text at least as wide as the cell is drawn into the
                // whole content rectangle instead.
                if (textSize.Width < cellRectangle.Width)
                {
                    rec = new Rectangle(new Point(cellRectangle.Location.X + (cellRectangle.Width / 2 - (textSize.Width) / 2), cellRectangle.Location.Y + (cellRectangle.Height / 2 - (textSize.Height) / 2)), textSize);
                }
                else
                    rec = cellRectangle;

                using(SolidBrush b = new SolidBrush(TextColor))
                    g.DrawString(s, textCellStyle.TextFont, b, rec);
            }
        }

        public void Paint(Cell cell, Graphics g)
        {
            TextCellStyle textCellStyle = (TextCellStyle)cell.GetInheritedStyleClone();
			Paint(cell, g, textCellStyle);
		}

        public static string LinkText
        {
            get
            {
                return CellLinkContentViewer.linkText;
            }
        }
	}
}
