/*
 * Paints a grid cell for a bookmark-aware grid. It first fills the cell's content rectangle with
 * the configured search color when the cell's string display value equals the text of a bookmark
 * in the grid's Tag list. It then draws the display value in the inherited text style. Selection
 * changes the text color only when no bookmark highlight was painted, and uses the inactive color
 * when the grid lacks focus. Measure returns the content rectangle size unchanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;

using Model.Data;
using Elegant.Grid;
using Cell = Elegant.Grid.Cell;

using Common = GALRALIX.Common;

namespace GALRALIX
{
    public class BookmarkCellContentViewer : ICellContentViewer
    {
        public Size Measure(Cell cell, Graphics g)
        {
            return cell.ContentRectangle.Size;
        }

        public void Paint(Cell cell, Graphics g)
        {
            if (cell == null)
            {
                return;
            }

            String cellValue = cell.DisplayValue as String;
            bool markedColor = false;
            // The grid's Tag must be null or a List of Bookmark; any other type makes the foreach
            // throw. A DisplayValue that is not a string never matches a bookmark.
            if (cell.GridControl.Tag != null)
            {
                foreach (var item in cell.GridControl.Tag as List<Bookmark>)
                {
                    if (cellValue != null && cellValue.Equals(((Bookmark)item).ToString()))
                    {
                        using (var brush = new SolidBrush(Common.Options.SearchColor))
                        {
                            g.FillRectangle(brush, cell.ContentRectangle);
                        }
                        markedColor = true;
                        // One match is enough, so the fill is drawn at most once per paint.
                        break;
                    }
                }
            }

            // When DisplayValue is null, cellValue is null too, so no highlight was painted before
            // this return.
            if (cell.DisplayValue == null)
            {
                return;
            }

            // The inherited style must be a TextCellStyle, or this cast throws.
            TextCellStyle cellStyle = (TextCellStyle)cell.GetInheritedStyleClone();
            Color textColor = cellStyle.TextColor;

            // Show the text for the selected cell in a different color
            if (cell.Selected && !markedColor)
            {
                textColor = cellStyle.SelectedTextColor;
                if (!cell.GridControl.Focused)
                {
                    textColor = cellStyle.InactiveSelectedTextColor;
                }
            }

            using (var brush = new SolidBrush(textColor))
            {
                g.DrawString(cell.DisplayValue.ToString(),
                                cellStyle.TextFont,
                                brush,
                                cell.ContentRectangle);
            }
        }
    }
}
