using System.Drawing.Imaging;

namespace GALRALIX
{
	/// <summary>
	/// Finds JPEG images in a stream: from the start of image marker (FF D8 FF) to the end of image marker (FF D9).
	/// </summary>
	public class JPEGLoader : SimpleSignatureLoader
	{
		public JPEGLoader()
		{
			startSignature = new Signature(new byte[] { 0xFF, 0xD8, 0xFF });
			endSignature = new Signature(new byte[] { 0xFF, 0xD9 });
			imageFormat = ImageFormat.Jpeg;
		}
	}
}
