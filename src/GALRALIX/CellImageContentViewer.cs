/*
 * Measures and draws grid cells whose data value is a Model.Data.Cell. Measure returns the cell's
 * content rectangle, enlarged to the image's width and height when the cell holds an image. Paint
 * scales an image down to fit the content rectangle, keeping its aspect ratio, and centres it. Any
 * other cell is drawn as black text in the grid's font.
 */
using Elegant.Grid;
using Model.Data;

namespace GALRALIX
{
	public class CellImageContentViewer : ICellContentViewer
	{
		#region ICellContentViewer Members

		public System.Drawing.Size Measure(Elegant.Grid.Cell cell, System.Drawing.Graphics g)
		{
			if (cell == null) return new System.Drawing.Size(0, 0);

            int width, height;
            System.Drawing.Rectangle contentRect = cell.ContentRectangle;
            width = contentRect.Width;
            height = cell.ContentRectangle.Height;

			// Cells that do not hold an image keep the content rectangle's size unchanged.
			if ((cell.DataValue as Model.Data.Cell).DataType != Model.Data.DataType.Img)
			{
				return new System.Drawing.Size(width, height);
			}

			System.Drawing.Image image = (cell.DataValue as Model.Data.Cell).ToImage();
			// Each dimension grows on its own. For example, a 100x20 rectangle with a 50x40 image
			// measures 100x40.
			if (width < image.Width)
			{
				width = image.Width;
			}
			if (height < image.Height)
			{
				height = image.Height;
			}

			return new System.Drawing.Size(width, height);
		}

		public void Paint(Elegant.Grid.Cell cell, System.Drawing.Graphics g)
		{
			if (cell == null) return;
			if (Model.Data.DataType.Img == (cell.DataValue as Model.Data.Cell).DataType)
			{
				System.Drawing.Image image = (cell.DataValue as Model.Data.Cell).ToImage();

				// get image size.
				System.Drawing.Size imageSize = image.Size;

				// size of the rectangle we have to drawing in
				System.Drawing.Rectangle drawingRect = cell.ContentRectangle;

				// if not enough height then reduce it

				if (imageSize.Height > drawingRect.Height)
				{
					imageSize.Height = drawingRect.Height;
					// Height is fitted first, then width, using integer division. For example, a
					// 200x100 image in an 80x50 rectangle becomes 100x50 here, then 80x40 below
					// (100*80/200).
					imageSize.Width = image.Size.Width * imageSize.Height / image.Size.Height;
				}

				// if not enough width then reduce it
				if (imageSize.Width > drawingRect.Width)
				{
					imageSize.Width = drawingRect.Width;
					imageSize.Height = image.Size.Height * imageSize.Width / image.Size.Width;
				}


				// Centres the scaled image. With the rectangle at (10,0) sized 80x50 and the image
				// 80x40: x = 10+40-40 = 10 and y = 0+25-20 = 5.
				int x = drawingRect.Location.X + drawingRect.Width / 2 - imageSize.Width / 2;
				int y = drawingRect.Location.Y + drawingRect.Height / 2 - imageSize.Height / 2;
				System.Drawing.Point drawingPoint = new System.Drawing.Point(x, y);

                System.Drawing.Rectangle toRectangle = new System.Drawing.Rectangle(drawingPoint, imageSize);
                g.DrawImage(image, toRectangle);

				return;
			}

			// draw value string;
			System.Drawing.Font contentFont = new System.Drawing.Font(cell.GridControl.Font, System.Drawing.FontStyle.Regular);

			// The brush is disposed in the finally block, even if DrawString throws.
			System.Drawing.SolidBrush drawingBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);

			try
			{
				g.DrawString((cell.DataValue as Model.Data.Cell).ToString(), contentFont,
				             drawingBrush, cell.ContentRectangle);
			}
			finally
			{
				if (drawingBrush != null)
					drawingBrush.Dispose();
			}
		}

		#endregion
	}
}
