using System;
using System.IO;

namespace Utils
{
	/// <summary>
	/// A read-only window on the bytes first..last (both included) of another stream. The
	/// position is relative to the first byte; closing the window leaves the other stream open.
	/// </summary>
	public class VirtualMemoryStream : Stream
	{
		private Stream baseStream_;
		private long first_;
		private long length_;
		private long position_ = 0;

		public VirtualMemoryStream(Stream baseStream, long first, long last)
		{
			baseStream_ = baseStream;
			first_ = first;
			length_ = last - first + 1;
		}

		public override bool CanRead
		{
			get { return baseStream_ != null; }
		}

		public override bool CanSeek
		{
			get { return baseStream_ != null; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override long Length
		{
			get { return length_; }
		}

		public override long Position
		{
			get { return position_; }
			set { position_ = value; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (position_ >= length_)
				return 0;
			if (count > length_ - position_)
				count = (int)(length_ - position_);
			baseStream_.Seek(first_ + position_, SeekOrigin.Begin);
			int read = baseStream_.Read(buffer, offset, count);
			position_ += read;
			return read;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
				case SeekOrigin.Begin:
					position_ = offset;
					break;
				case SeekOrigin.Current:
					position_ += offset;
					break;
				case SeekOrigin.End:
					position_ = length_ + offset;
					break;
			}
			return position_;
		}

		public override void Flush()
		{
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		protected override void Dispose(bool disposing)
		{
			baseStream_ = null;
			base.Dispose(disposing);
		}
	}
}
