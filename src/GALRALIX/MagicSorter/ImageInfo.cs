/*
 * Holds the offset and length of an image inside a stream, plus its format. Offset and length are
 * fixed when the object is built. The format can be replaced later.
 */
using System.Drawing.Imaging;
using System.Security.Cryptography;

namespace GALRALIX.MagicSorter
{
	public class ImageInfo
	{
		long streamOffset_;
		long streamLength_;
		System.Drawing.Imaging.ImageFormat imageFormat_;

		public ImageInfo(long streamOffset, long streamLength, System.Drawing.Imaging.ImageFormat imageFormat) 
		{
			streamOffset_ = streamOffset;
			streamLength_ = streamLength;
			imageFormat_  = imageFormat;
		}

		public long StreamOffset { 
			get { return streamOffset_;	} 
		}

		public long StreamLength
		{ 
			get { return streamLength_;	} 
		}

		public System.Drawing.Imaging.ImageFormat ImageFormat
		{ 
			get { return imageFormat_;	} 
			// Only the format is writable, so the format can be changed after construction without
			// moving the image's byte range.
			set { imageFormat_ = value;	} 
		}

	}
}
