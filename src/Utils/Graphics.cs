using System;
using System.IO;

namespace Utils
{
	/// <summary>
	/// Image helpers of the image carvers (SimpleSignatureLoader).
	/// </summary>
	public class Graphics
	{
		/// <summary>
		/// True when the stream, read from its beginning, decodes as an image.
		/// </summary>
		public static bool CheckImage(Stream stream)
		{
			try
			{
				stream.Seek(0, SeekOrigin.Begin);
				using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream, false, true))
				{
					return image.Width > 0 && image.Height > 0;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
