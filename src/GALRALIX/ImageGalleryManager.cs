/*
 * Builds a 100 by 100 thumbnail on a WhiteSmoke background from an image stream, using
 * ImageGalleryTabPage.FixedSize.
 */
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using GALRALIX.GUI;
using GALRALIX.GUI.MWF;

namespace GALRALIX
{
    public class ImageGalleryManager
    {
        public Image CreateThumbnail( Stream stream )
        {
            return ImageGalleryTabPage.FixedSize( Image.FromStream( stream, false, true ), 100, 100, Color.WhiteSmoke );
        }
    }
}
