/*
 * Two grid content viewers that measure and draw cells whose data value is a Model.Data.Cell. The
 * text viewer paints any background colour stored in the grid cell's Tag. It then pink-highlights
 * cells listed in the grid control's Tag, draws text, integer, numeric and logical values as text,
 * and draws Member values as images. The image viewer sizes a cell to fit a Member's image and
 * draws other values as black text. Both viewers scale and centre images the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Elegant.Grid;
using Model.Data;
using Cell = Elegant.Grid.Cell;

namespace Comparer
{
    /// <summary>Текстовое содержимое ячейки</summary>
    public class CellTextContentViewer : ICellContentViewer
    {
        #region ICellContentViewer Members

        /// <summary>Вычислить размер ячейки по ее содержимому.</summary>
        /// <param name="cell">Ячейка таблицы</param>
        /// <param name="g">Графическая поверхность</param>
        public Size Measure(Cell cell, Graphics g)
        {
            if (cell == null)
                return Size.Empty;

            // A cell with no display value has nothing to measure, so it reports an empty size.
            if (cell.DisplayValue == null)
                return Size.Empty;

            CellStyle style = cell.GetInheritedStyleClone();
            // Styles are told apart by their full type name. A row header style gets a fixed
            // Courier New 8.25 font, and every other style is read as a TextCellStyle.
            if (!style.GetType().ToString().Equals("Elegant.Grid.RowHeaderCellStyle"))
            {
                TextCellStyle textCellStyle = style as TextCellStyle;
                SizeF stringSize = SizeF.Empty;
                // With autosizing off, the text is measured on one unbounded line. Otherwise it
                // wraps at the content width, so long values grow taller instead of wider.
                if (cell.GridControl.ColumnsAutoSizeMode == ColumnAutoSizeMode.None)
                    stringSize = g.MeasureString(cell.DisplayValue.ToString(), textCellStyle.TextFont);
                else
                    stringSize = g.MeasureString(cell.DisplayValue.ToString(), textCellStyle.TextFont, cell.ContentRectangle.Width);
                // Each dimension is rounded up and padded by 2 pixels, so a 40.3 x 13.1
                // measurement becomes 43 x 16.
                return new Size(Convert.ToInt32(Math.Ceiling(stringSize.Width) + 2), Convert.ToInt32(Math.Ceiling(stringSize.Height) + 2));
            }
            else
            {
                Font font = new Font("Courier New", 8.25F);
                SizeF stringSize = SizeF.Empty;
                if (cell.GridControl.ColumnsAutoSizeMode == ColumnAutoSizeMode.None)
                    stringSize = g.MeasureString(cell.DisplayValue.ToString(), font);
                else
                    stringSize = g.MeasureString(cell.DisplayValue.ToString(), font, cell.ContentRectangle.Width);
                return new Size(Convert.ToInt32(Math.Ceiling(stringSize.Width) + 2), Convert.ToInt32(Math.Ceiling(stringSize.Height) + 2));
            }
        }

        /// <summary>Выполнить отображение ячейки таблицы.</summary>
        /// <param name="gridCell">Ячейка таблицы</param>
        /// <param name="g">Графическая поверхность</param>
        public void Paint(Cell gridCell, System.Drawing.Graphics g)
        {
            if (gridCell == null)
                return;

            if (gridCell.Tag != null)
            {
                // The Tag is cast directly to Color. The fill extends one pixel past the content
                // rectangle on every side.
                using (SolidBrush brush = new SolidBrush((Color)gridCell.Tag))
                {
                    g.FillRectangle(brush, gridCell.ContentRectangle.X - 1, gridCell.ContentRectangle.Y - 1, gridCell.ContentRectangle.Width + 2, gridCell.ContentRectangle.Height + 2);
                }
            }

            Model.Data.Cell cell = gridCell.DataValue as Model.Data.Cell;
            if (cell == null)
                return;

            // The grid control's Tag is read as a list of data cells. A cell equal to any entry is
            // filled pink over the Tag colour, and the loop stops at the first match.
            if (gridCell.GridControl.Tag != null)
                foreach (object o in gridCell.GridControl.Tag as ArrayList)
                    if (cell.Equals(o as Model.Data.Cell))
                        using (SolidBrush brush = new SolidBrush(Color.Pink))
                        {
                            g.FillRectangle(brush, gridCell.ContentRectangle);
                            break;
                        }

            // Text, numbers and logical values are drawn as text here. Only Member cells are drawn
            // as images. Other data types draw nothing beyond the background.
            if (cell.DataType == DataType.Text || cell.DataType == DataType.Integer || cell.DataType == DataType.Numeric || cell.DataType == DataType.Logical)
            {
                CellStyle style = gridCell.GetInheritedStyleClone();
                // Only an exact TextCellStyle uses its own font. Derived or other styles fall to
                // the black Courier New branch, which matches the row header font chosen in
                // Measure.
                if (style.GetType().ToString().Equals("Elegant.Grid.TextCellStyle"))
                {
                    TextCellStyle textCellStyle = style as TextCellStyle;
                    string elementText = gridCell.DisplayValue.ToString();
                    // Text uses the style's inactive selected colour whether or not the cell is
                    // selected.
                    Color colorText = textCellStyle.InactiveSelectedTextColor;
                    using (SolidBrush brushText = new SolidBrush(colorText))
                    {
                        g.DrawString(elementText, textCellStyle.TextFont, brushText, gridCell.ContentRectangle);
                    }
                }
                else
                {
                    string elementText = gridCell.DisplayValue.ToString();
                    Color colorText = Color.Black;
                    using (SolidBrush brushText = new SolidBrush(colorText))
                    {
                        g.DrawString(elementText, new Font("Courier New", 8.25F), brushText, gridCell.ContentRectangle);
                    }
                }
                return;
            }


            // The image is shrunk to fit and never enlarged, with integer division for the ratios.
            // For a 100x50 image in a 40x30 rectangle, the height fit gives k = 1 and keeps width
            // 100. The width fit then gives 40, k = 100/40 = 2 and height 50/2 = 25, so the drawn
            // size is 40x25.
            if (cell.DataType == DataType.Member)
            {
                Image image = cell.ToImage();
                Size size = image.Size;
                Rectangle r = gridCell.ContentRectangle;
                if (size.Height > r.Height)
                {
                    size.Height = r.Height;
                    int k = image.Size.Height / size.Height;
                    size.Width = image.Size.Width / k;
                }
                if (size.Width > r.Width)
                {
                    size.Width = r.Width;
                    int k = image.Size.Width / size.Width;
                    size.Height = image.Size.Height / k;
                }
                // Centres the scaled image. For the 40x25 case in a 40x30 rectangle, x = X + 20 -
                // 20 and y = Y + 15 - 12.
                int x = r.Location.X + r.Width / 2 - size.Width / 2;
                int y = r.Location.Y + r.Height / 2 - size.Height / 2;
                Point point = new Point(x, y);
                Rectangle rect = new Rectangle(point, size);
                g.DrawImage(image, rect);
                return;
            }

        }

        #endregion
    }


    /// <summary>Отображение содержимого ячейки, содержащей иконку</summary>
    public class CellImageContentViewer : ICellContentViewer
    {
        #region ICellContentViewer Members

        /// <summary>Вычислить размер ячейки по ее содержимому.</summary>
        /// <param name="cell">Ячейка таблицы</param>
        /// <param name="g">Графическая поверхность</param>
        public Size Measure(Cell cell, Graphics g)
        {
            if (cell == null)
                return new Size(0, 0);

            int width = cell.ContentRectangle.Width;
            int height = cell.ContentRectangle.Height;

            // Any non-Member value keeps the current content size, so only images can widen or
            // heighten the cell.
            if ((cell.DataValue as Model.Data.Cell).DataType != DataType.Member)
                return new Size(width, height);

            Image image = (cell.DataValue as Model.Data.Cell).ToImage();
            // Each dimension only grows. A 16x16 image in a 50x10 rectangle measures 50x16.
            if (width < image.Width)
                width = image.Width;
            if (height < image.Height)
                height = image.Height;

            return new Size(width, height);
        }

        /// <summary>Выполнить отображение ячейки таблицы.</summary>
        /// <param name="gridCell">Ячейка таблицы</param>
        /// <param name="g">Графическая поверхность</param>
        public void Paint(Cell gridCell, System.Drawing.Graphics g)
        {
            if (gridCell == null)
                return;

            Model.Data.Cell cell = gridCell.DataValue as Model.Data.Cell;
            if (cell == null)
                return;

            // Uses the same shrink-and-centre steps as the text viewer's Member branch.
            if (DataType.Member == cell.DataType)
            {
                Image image = cell.ToImage();
                Size size = image.Size;
                Rectangle r = gridCell.ContentRectangle;
                if (size.Height > r.Height)
                {
                    size.Height = r.Height;
                    int k = image.Size.Height / size.Height;
                    size.Width = image.Size.Width / k;
                }
                if (size.Width > r.Width)
                {
                    size.Width = r.Width;
                    int k = image.Size.Width / size.Width;
                    size.Height = image.Size.Height / k;
                }
                int x = r.Location.X + r.Width / 2 - size.Width / 2;
                int y = r.Location.Y + r.Height / 2 - size.Height / 2;
                Point point = new Point(x, y);
                Rectangle rect = new Rectangle(point, size);
                g.DrawImage(image, rect);
                return;
            }
            else
            {
                // Other values are drawn from the data cell's own string form rather than the
                // display value, in a regular-style copy of the grid's font, black.
                Font font = new Font(gridCell.GridControl.Font, FontStyle.Regular);
                Color color = Color.Black;
                using (SolidBrush textBrush = new SolidBrush(color))
                {
                    g.DrawString(cell.ToString(), font, textBrush, gridCell.ContentRectangle);
                }
                return;
            }
        }

        #endregion
    }
}
