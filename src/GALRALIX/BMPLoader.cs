using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;

namespace GALRALIX
{
	/// <summary>
	/// Finds BMP images in a stream. A bitmap has no end marker; its file header ("BM") holds the
	/// file size (little-endian, bytes 2-5), which gives the end of the candidate.
	/// </summary>
	public class BMPLoader : SimpleSignatureLoader
	{
		private const int maxImageSize_ = 10 * 1024 * 1024;

		public BMPLoader()
		{
			startSignature = new Signature(new byte[] { 0x42, 0x4D });
			endSignature = null;
			imageFormat = ImageFormat.Bmp;
		}

		public override List<MagicSorter.ImageInfo> GetImages(Stream stream)
		{
			List<MagicSorter.ImageInfo> list = new List<MagicSorter.ImageInfo>();
			byte[] header = new byte[6];
			long index = startSignature.GetIndex(stream, 0);
			while (index != -1)
			{
				long next = index + 1;
				stream.Seek(index, SeekOrigin.Begin);
				if (stream.Read(header, 0, header.Length) == header.Length)
				{
					long size = (uint)(header[2] | (header[3] << 8) | (header[4] << 16) | (header[5] << 24));
					if (size > header.Length && size <= maxImageSize_ && index + size <= stream.Length)
					{
						using (Utils.VirtualMemoryStream ms = new Utils.VirtualMemoryStream(stream, index, index + size - 1))
						{
							if (Utils.Graphics.CheckImage(ms))
							{
								list.Add(new MagicSorter.ImageInfo(index, index + size - 1, imageFormat));
								next = index + size;
							}
						}
					}
				}
				index = startSignature.GetIndex(stream, next);
			}
			return list;
		}
	}
}
