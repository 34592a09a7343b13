/*
 * Paints a drop shadow along the right and bottom edges of a rectangle on a control, using five
 * tile images loaded once for the whole program. DrawShadow first calls ClearShadow to repaint the
 * shadow band in the control's back colour. It then tiles two edge images along the strips and
 * stamps three corner images. Last, it fills and outlines the panel face, offset up and to the
 * left.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;



namespace GALRALIX
{
    class Shadow
    {
        private static Color panelColor_;
        private static Color borderColor_;
        /// <summary>
        /// Thickness in pixels of the shadow strips and corner tiles. shadowMargin pulls the far
        /// ends of the strips inward.
        /// </summary>
        private static int shadowSize = 5;
        private static int shadowMargin = 2;
        private static Image shadowDownRight = null;
        private static Image shadowDownLeft = null;
        private static Image shadowDown = null;
        private static Image shadowRight = null;
        private static Image shadowTopRight = null;

        /// <summary>
        /// Runs once before first use, so every DrawShadow call shares these five images.
        /// </summary>
        static Shadow()
        {
            shadowDownRight = Common.ResourceManager.GetImage("Shadow.tshadowdownright.png");

            shadowDownLeft = Common.ResourceManager.GetImage("Shadow.tshadowdownleft.png");

            shadowDown = Common.ResourceManager.GetImage("Shadow.tshadowdown.png");

            shadowRight = Common.ResourceManager.GetImage("Shadow.tshadowright.png");

            shadowTopRight = Common.ResourceManager.GetImage("Shadow.tshadowtopright.png");
        }

        public static int ShadowSize
        {
            get { return shadowSize; }
        }

        public static void DrawShadow(PaintEventArgs e, Rectangle rect, Control control)
        {
            Graphics gp = e.Graphics;
            TextureBrush tbshadowright = new TextureBrush(shadowRight, WrapMode.Tile);
            TextureBrush tbshadowdown = new TextureBrush(shadowDown, WrapMode.Tile);
            // Moves each brush's tile origin to its strip's edge, so the texture lines up with the
            // strip wherever the rectangle sits.
            tbshadowdown.TranslateTransform(rect.X, (rect.Y + rect.Height - shadowSize));
            tbshadowright.TranslateTransform((rect.X + rect.Width - shadowSize), rect.Y);

            // With rect (0,0,100,50): rectDown is (7,45,88,5) and rectRight is (95,7,5,38). The
            // 7-pixel gaps leave room for the corner images.
            Rectangle rectDown = new Rectangle(rect.X + shadowSize + shadowMargin, rect.Y + rect.Height - shadowSize, rect.Width - (shadowSize * 2 + shadowMargin), shadowSize);
            Rectangle rectRight = new Rectangle(rect.X + rect.Width - shadowSize, rect.Y + shadowSize + shadowMargin, shadowSize, rect.Height - (shadowSize * 2 + shadowMargin));

            // Must run before the fills, so the shadow is drawn over the plain back colour and not
            // over earlier paint.
            ClearShadow(rect,e,control);

            gp.FillRectangle(tbshadowdown, rectDown);
            gp.FillRectangle(tbshadowright, rectRight);

            // The top-right corner sits shadowMargin below rect.Y. The bottom-left corner sits
            // shadowMargin right of rect.X.
            gp.DrawImage(shadowTopRight, new Rectangle(rect.X + rect.Width - shadowSize, rect.Y + shadowMargin, shadowSize, shadowSize));
            gp.DrawImage(shadowDownRight, new Rectangle(rect.X + rect.Width - shadowSize, rect.Y + rect.Height - shadowSize, shadowSize, shadowSize));
            gp.DrawImage(shadowDownLeft, new Rectangle(rect.X + shadowMargin, rect.Y + rect.Height - shadowSize, shadowSize, shadowSize));

            // With rect (0,0,100,50), this gives (-6,-6,101,51). Its fill stops at x=95 and y=45,
            // where the right and bottom strips begin.
            Rectangle rectShadow = new Rectangle(rect.X - shadowSize - 1, rect.Y - shadowSize - 1, rect.Width + 1, rect.Height + 1);
            panelColor_ = control.BackColor;
            if (panelColor_ != null)
            {
                SolidBrush sbPanel = new SolidBrush(panelColor_);
                gp.FillRectangle(sbPanel, rectShadow);
            }

            borderColor_ = Color.Black;
            if (borderColor_ != null)
            {
                Pen pnBorder = new Pen(borderColor_);
                gp.DrawRectangle(pnBorder, rectShadow);
            }

            tbshadowdown.Dispose();
            tbshadowright.Dispose();
            tbshadowdown = null;
            tbshadowright = null;
        }
        public static void ClearShadow(Rectangle rect,PaintEventArgs e,Control control)
        {
            Graphics gp = e.Graphics;
            // These areas start at rect.X and rect.Y, so they reach further toward the top and
            // left than the strips DrawShadow fills.
            Rectangle rectRight = new Rectangle(rect.X + rect.Width - shadowSize, rect.Y, shadowSize, rect.Height - (shadowSize*2+shadowMargin));
            Rectangle rectDown = new Rectangle(rect.X, rect.Y + rect.Height - shadowSize, rect.Width - (shadowSize*2+shadowMargin), shadowSize);
            Rectangle rectDownRight = new Rectangle(rect.X + rect.Width - shadowSize, rect.Y + rect.Height - shadowSize, shadowSize, shadowSize);
            Brush brush = new SolidBrush(control.BackColor);
            gp.FillRectangle(brush, rectRight);
            gp.FillRectangle(brush, rectDown);
            gp.FillRectangle(brush, rectDownRight);
       }
    }
}
