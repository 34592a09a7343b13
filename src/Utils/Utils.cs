using System;
using System.IO;
using System.Security.Cryptography;
using Model.Data;

namespace Utils
{
	/// <summary>
	/// Stream helpers shared by export, report and acquisition: copying and MD5/SHA1 hashing.
	/// </summary>
	public class Utils
	{
		private const int bufferSize_ = 64 * 1024;

		/// <summary>
		/// Copies from the current position of source to the end into target. Neither stream is
		/// closed or rewound.
		/// </summary>
		public static void Copy(Stream source, Stream target)
		{
			byte[] buffer = new byte[bufferSize_];
			int read;
			while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
			{
				target.Write(buffer, 0, read);
			}
			target.Flush();
		}

		/// <summary>
		/// Copies length bytes of source, starting at offset, into target (fewer if source ends
		/// first). Used for the parts the sorter finds inside a binary.
		/// </summary>
		public static void Copy(Stream source, long offset, Stream target, long length)
		{
			source.Seek(offset, SeekOrigin.Begin);
			byte[] buffer = new byte[bufferSize_];
			long left = length;
			int read;
			while (left > 0 && (read = source.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
			{
				target.Write(buffer, 0, read);
				left -= read;
			}
			target.Flush();
		}

		/// <summary>
		/// MD5 and SHA1 of the file's whole content.
		/// </summary>
		public static Hashes getHashes(string fileName, bool closeStream)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				return getHashes(stream, closeStream);
			}
		}

		/// <summary>
		/// MD5 and SHA1 of the stream from its current position to the end; the stream is left at
		/// its end, and closed when closeStream is set.
		/// </summary>
		public static Hashes getHashes(Stream stream, bool closeStream)
		{
			using (MD5 md5 = MD5.Create())
			using (SHA1 sha1 = SHA1.Create())
			{
				byte[] buffer = new byte[bufferSize_];
				int read;
				while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					md5.TransformBlock(buffer, 0, read, null, 0);
					sha1.TransformBlock(buffer, 0, read, null, 0);
				}
				md5.TransformFinalBlock(buffer, 0, 0);
				sha1.TransformFinalBlock(buffer, 0, 0);
				if (closeStream)
				{
					stream.Close();
				}
				return new Hashes(Hashes.BytesToString(md5.Hash), Hashes.BytesToString(sha1.Hash));
			}
		}
	}
}
