/*
 * Scans a stream for embedded images by finding a start signature and then searching forward for
 * an end signature until the bytes between them pass an image check. Each hit is recorded as an
 * ImageInfo carrying imageFormat. Subclasses supply startSignature, endSignature and imageFormat,
 * and these must be set before GetImages is called.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace GALRALIX
{	
	/// <summary>
	/// Simple image loader based on signatures
	/// </summary>
	public abstract class SimpleSignatureLoader
	{
		/// <summary>
		/// Maximal image size
		/// </summary>
		private const int maxImageSize_ = 10 * 1024 * 1024;

		/// <summary>
		/// Start signature
		/// </summary>
		protected Signature startSignature;
		/// <summary>
		/// End signature
		/// </summary>
		protected Signature endSignature;

		/// <summary>
		/// Format of images, that will be recognized
		/// </summary>
		protected ImageFormat imageFormat;
	
		public SimpleSignatureLoader()
		{

		}

        public virtual List<MagicSorter.ImageInfo> GetImages(Stream stream)
        {
            List<MagicSorter.ImageInfo> list = new List<MagicSorter.ImageInfo>();
            long index = startSignature.GetIndex(stream, 0);
            Utils.VirtualMemoryStream ms = null;

            try
            {
                while (index != -1)
                {
                    long end = endSignature.GetIndex(stream, index + 1);
                    // The scan stops entirely, not just for this candidate, when no end marker
                    // follows or the span exceeds maxImageSize_ (10 MiB); images found so far are
                    // still returned.
                    if (end == -1 || end - index > maxImageSize_)
                        break;
                    // end moves just past the end marker, so the inclusive range index..end-1
                    // covers the whole marker; e.g. start 100 with a 2-byte marker at 500 gives
                    // bytes 100..501.
                    end += endSignature.Length;

                    ms = new Utils.VirtualMemoryStream(stream, index, end - 1);
                    // If the candidate fails the check, the same start is retried with the next
                    // end signature further on, widening the span until it validates or hits a
                    // limit.
                    while (!Utils.Graphics.CheckImage(ms))
                    {
                        end = endSignature.GetIndex(stream, end + 1);
                        if (end == -1 || end - index > maxImageSize_)
                            return list;
                        end += endSignature.Length;

                        ms = new Utils.VirtualMemoryStream(stream, index, end - 1);
                    }

                    MagicSorter.ImageInfo ii = new MagicSorter.ImageInfo(index, end - 1, imageFormat);
                    list.Add(ii);
                    // The next search starts after the accepted image, so found images never
                    // overlap.
                    index = startSignature.GetIndex(stream, end);                    
                }                
            }
            finally
            {
                if (ms != null)
                {
                    ms.Close();
                    ms = null;
                }
            }
            return list;
        }        

		public ImageFormat ImageFormat
		{
			get { return imageFormat; }
			set { imageFormat = value; }
		}
	}
}
