using System.Drawing.Imaging;

namespace GALRALIX
{
	/// <summary>
	/// Finds GIF images in a stream: from the "GIF8" header to the trailer byte after a zero block (00 3B).
	/// </summary>
	public class GIFLoader : SimpleSignatureLoader
	{
		public GIFLoader()
		{
			startSignature = new Signature(new byte[] { 0x47, 0x49, 0x46, 0x38 });
			endSignature = new Signature(new byte[] { 0x00, 0x3B });
			imageFormat = ImageFormat.Gif;
		}
	}
}
