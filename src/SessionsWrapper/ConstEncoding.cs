using System;
using System.IO;

namespace SessionsWrapper
{
	/// <summary>
	/// Read-only access to the bytes of a stream for the text and hex views (RennoVia.Controls
	/// StreamTextView.Reader): its length and the bytes at a position.
	/// </summary>
	public class ConstEncoding
	{
		private readonly Stream stream;

		public ConstEncoding(Stream stream)
		{
			this.stream = stream;
		}

		/// <summary>
		/// The stream read.
		/// </summary>
		public Stream Stream
		{
			get { return this.stream; }
		}

		/// <summary>
		/// Length of the stream in bytes.
		/// </summary>
		public long Length
		{
			get { return this.stream.Length; }
		}

		/// <summary>
		/// Reads up to <paramref name="count"/> bytes from <paramref name="position"/>; fewer at the
		/// end of the stream.
		/// </summary>
		public byte[] ReadHex(long position, int count)
		{
			if (position < 0 || count <= 0 || position >= this.stream.Length)
				return new byte[0];

			byte[] buffer = new byte[count];
			int total = 0;
			lock (this.stream)
			{
				this.stream.Seek(position, SeekOrigin.Begin);
				while (total < count)
				{
					int read = this.stream.Read(buffer, total, count - total);
					if (read <= 0)
						break;
					total += read;
				}
			}
			if (total < count)
				Array.Resize(ref buffer, total);
			return buffer;
		}
	}
}
