using System.Drawing.Imaging;

namespace GALRALIX
{
	/// <summary>
	/// Finds PNG images in a stream: from the PNG file signature to the end of the IEND chunk.
	/// </summary>
	public class PNGLoader : SimpleSignatureLoader
	{
		public PNGLoader()
		{
			startSignature = new Signature(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			endSignature = new Signature(new byte[] { 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 });
			imageFormat = ImageFormat.Png;
		}
	}
}
