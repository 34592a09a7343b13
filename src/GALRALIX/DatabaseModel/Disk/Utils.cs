/*
 * Copies stream data through a 64 KB buffer: either all of the source from its start, or a counted
 * range from an offset. Both overloads seek the source first.
 */
using System.IO;

namespace GALRALIX.DatabaseModel.Disk
{
	public class Utils
	{
		public static void Copy(Stream src, Stream dest)
		{
			src.Seek(0,System.IO.SeekOrigin.Begin);
			
			byte[] buffer = new byte[65536];
			while (src.Length > src.Position)
			{
				int bytesRead = src.Read(buffer, 0, buffer.Length);
				dest.Write(buffer,0,bytesRead);
			}
		}

		public static void Copy(Stream src, long sourseOffset, Stream dest, long bytesToCopy)
		{
			src.Seek(sourseOffset, System.IO.SeekOrigin.Begin);

            byte[] buffer = new byte[65536];
			while (bytesToCopy > 0)
			{
				long bytesToRead = bytesToCopy;
				if (bytesToRead > (long)buffer.Length)
					bytesToRead = (long)buffer.Length;
				int bytesRead = src.Read(buffer, 0, (int)bytesToRead);
				// A zero read means the source ended early, so the copy stops having written fewer
				// bytes than asked.
				if (bytesRead <= 0)
					break;
				dest.Write(buffer,0,bytesRead);
				bytesToCopy -= bytesRead;
			}
		}

	}
}
