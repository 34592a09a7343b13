using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;

namespace GALRALIX
{
	/// <summary>
	/// Finds TIFF images in a stream. A TIFF has no end marker (its parts are reached through
	/// offsets from the header), so a candidate runs from a byte-order header ("II*\0" or
	/// "MM\0*") to the end of the stream and is kept when it decodes.
	/// </summary>
	public class TIFLoader : SimpleSignatureLoader
	{
		private Signature bigEndianSignature_ = new Signature(new byte[] { 0x4D, 0x4D, 0x00, 0x2A });

		public TIFLoader()
		{
			startSignature = new Signature(new byte[] { 0x49, 0x49, 0x2A, 0x00 });
			endSignature = null;
			imageFormat = ImageFormat.Tiff;
		}

		public override List<MagicSorter.ImageInfo> GetImages(Stream stream)
		{
			List<MagicSorter.ImageInfo> list = new List<MagicSorter.ImageInfo>();
			foreach (Signature signature in new Signature[] { startSignature, bigEndianSignature_ })
			{
				long index = signature.GetIndex(stream, 0);
				while (index != -1)
				{
					using (Utils.VirtualMemoryStream ms = new Utils.VirtualMemoryStream(stream, index, stream.Length - 1))
					{
						if (Utils.Graphics.CheckImage(ms))
						{
							list.Add(new MagicSorter.ImageInfo(index, stream.Length - 1, imageFormat));
							break;
						}
					}
					index = signature.GetIndex(stream, index + 1);
				}
			}
			return list;
		}
	}
}
