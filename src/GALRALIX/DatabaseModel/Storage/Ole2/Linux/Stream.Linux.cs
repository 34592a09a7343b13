using System;

namespace GALRALIX.DatabaseModel.Storage.Ole2.Linux
{
	/// <summary>
	/// A stream of the Linux compound file, reached through its Import handle.
	/// </summary>
	public class Stream : System.IO.Stream
	{
		private IntPtr stream_ = IntPtr.Zero;

		public Stream(IntPtr stream)
		{
			stream_ = stream;
		}

		private System.IO.Stream Inner
		{
			get { return Import.Storage.GetStream(stream_); }
		}

		public override bool CanRead
		{
			get { return stream_ != IntPtr.Zero; }
		}

		public override bool CanSeek
		{
			get { return stream_ != IntPtr.Zero; }
		}

		public override bool CanWrite
		{
			get { return stream_ != IntPtr.Zero && Inner.CanWrite; }
		}

		public override long Length
		{
			get { return Inner.Length; }
		}

		public override long Position
		{
			get { return Inner.Position; }
			set { Inner.Position = value; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return Inner.Read(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			Inner.Write(buffer, offset, count);
		}

		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			return Inner.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			Inner.SetLength(value);
		}

		public override void Flush()
		{
			Inner.Flush();
		}

		protected override void Dispose(bool disposing)
		{
			if (stream_ != IntPtr.Zero)
			{
				Import.Storage.Close(stream_);
				stream_ = IntPtr.Zero;
			}
			base.Dispose(disposing);
		}
	}
}
