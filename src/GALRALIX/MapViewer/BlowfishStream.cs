using System;
using System.IO;

namespace GALRALIX.MapViewer
{
	/// <summary>
	/// Reads a stream through Blowfish, block by block: with Target.Encrypted the underlying
	/// stream holds cipher text and reading gives plain text; with Target.Normal it holds plain
	/// text and reading gives cipher text. Seekable when the underlying stream is; a last block
	/// shorter than 8 bytes is passed on as it is.
	/// </summary>
	public class BlowfishStream : Stream
	{
		public enum Target
		{
			Encrypted,
			Normal
		}

		private readonly Stream stream_;
		private readonly Blowfish blowfish_;
		private readonly Target target_;
		private long position_;

		public BlowfishStream(Stream stream, Blowfish blowfish, Target target)
		{
			stream_ = stream;
			blowfish_ = blowfish;
			target_ = target;
			position_ = stream.CanSeek ? stream.Position : 0;
		}

		public override bool CanRead
		{
			get { return stream_.CanRead; }
		}

		public override bool CanSeek
		{
			get { return stream_.CanSeek; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override long Length
		{
			get { return stream_.Length; }
		}

		public override long Position
		{
			get { return position_; }
			set { position_ = value; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			long blockStart = position_ - position_ % Blowfish.BlockSize;
			int skip = (int)(position_ - blockStart);
			int wanted = skip + count;
			wanted += (Blowfish.BlockSize - wanted % Blowfish.BlockSize) % Blowfish.BlockSize;
			byte[] blocks = new byte[wanted];
			stream_.Position = blockStart;
			int read = 0;
			int n;
			while (read < wanted && (n = stream_.Read(blocks, read, wanted - read)) > 0)
			{
				read += n;
			}
			int whole = read - read % Blowfish.BlockSize;
			if (target_ == Target.Encrypted)
			{
				blowfish_.Decrypt(blocks, 0, whole);
			}
			else
			{
				blowfish_.Encrypt(blocks, 0, whole);
			}
			int result = Math.Max(0, Math.Min(count, read - skip));
			Array.Copy(blocks, skip, buffer, offset, result);
			position_ += result;
			return result;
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
				default:
					position_ = Length + offset;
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
	}
}
