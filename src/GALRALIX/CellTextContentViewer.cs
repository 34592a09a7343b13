using System;
using System.Collections.Generic;
using System.Drawing;
using Elegant.Grid;

namespace GALRALIX
{
    /// <summary>
    /// Draws a text cell of the main grid (ElegantGridControl). The grid's Tag holds the search
    /// hits of the shown table as a list of model cells; a hit gets the search colour behind its
    /// text. (The comparer's Comparer.CellTextContentViewer reads an ArrayList Tag instead.)
    /// </summary>
    public class CellTextContentViewer : ICellContentViewer
    {
        public Size Measure(Cell cell, Graphics g)
        {
            if (cell == null)
            {
                return Size.Empty;
            }

            if (cell.DisplayValue == null)
            {
                return Size.Empty;
            }

            TextCellStyle textStyle = cell.GetInheritedStyleClone() as TextCellStyle;
            Font font = textStyle != null ? textStyle.TextFont : cell.GridControl.Font;
            SizeF s;
            // With auto-size off the text is measured on one line, otherwise it wraps at the
            // content width.
            if (cell.GridControl.ColumnsAutoSizeMode == ColumnAutoSizeMode.None)
                s = g.MeasureString(cell.DisplayValue.ToString(), font);
            else
                s = g.MeasureString(cell.DisplayValue.ToString(), font, cell.ContentRectangle.Width);

            return new Size(Convert.ToInt32(Math.Ceiling(s.Width) + 2),
                            Convert.ToInt32(Math.Ceiling(s.Height) + 2));
        }

        public void Paint(Cell cell, Graphics g)
        {
            if (cell == null)
            {
                return;
            }

            Model.Data.Cell currentCell = cell.DataValue as Model.Data.Cell;

            if (currentCell != null && cell.GridControl.Tag != null)
            {
                foreach (Model.Data.Cell found in cell.GridControl.Tag as List<Model.Data.Cell>)
                {
                    if (currentCell.Equals(found))
                    {
                        using (SolidBrush brush = new SolidBrush(Common.Options.SearchColor))
                            g.FillRectangle(brush, cell.ContentRectangle);
                        break;
                    }
                }
            }

            if (cell.DisplayValue == null)
            {
                return;
            }

            TextCellStyle textCellStyle = cell.GetInheritedStyleClone() as TextCellStyle;
            Font font = textCellStyle != null ? textCellStyle.TextFont : cell.GridControl.Font;
            Color textColor = textCellStyle != null ? textCellStyle.TextColor : cell.GridControl.ForeColor;
            StringTrimming trimming = StringTrimming.EllipsisCharacter;
            if (textCellStyle != null)
            {
                trimming = textCellStyle.TextTrimming;
                if (cell.Selected)
                    textColor = cell.GridControl.Focused ? textCellStyle.SelectedTextColor : textCellStyle.InactiveSelectedTextColor;
                else if (cell.Hovered)
                    textColor = textCellStyle.HoveredTextColor;
            }

            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            using (SolidBrush brush = new SolidBrush(textColor))
            {
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = trimming;
                g.DrawString(cell.DisplayValue.ToString(), font, brush, cell.ContentRectangle, format);
            }
        }
    }
}
