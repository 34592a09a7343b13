using System;
using System.IO;
using Model.Data;

namespace Utils
{
	/// <summary>
	/// Reads a stream of the old case storage, decoding it with the service of the old format
	/// (GALRALIX.DatabaseModel.Common.Service) and the empty key, as LoadFromStream does.
	/// </summary>
	public class ReadCryptoStream : Stream
	{
		private Stream inner_;
		private ServiceEnum service_;

		public ReadCryptoStream(Stream inner)
		{
			inner_ = inner;
			service_ = GALRALIX.DatabaseModel.Common.Service;
		}

		public override bool CanRead { get { return inner_.CanRead; } }
		public override bool CanSeek { get { return inner_.CanSeek; } }
		public override bool CanWrite { get { return false; } }
		public override long Length { get { return inner_.Length; } }

		public override long Position
		{
			get { return inner_.Position; }
			set { inner_.Position = value; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			long position = inner_.Position;
			int read = inner_.Read(buffer, offset, count);
			Cryptor.Transform(service_, string.Empty, buffer, offset, read, position);
			return read;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return inner_.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Flush()
		{
		}

		public override void Close()
		{
			inner_.Close();
			base.Close();
		}
	}

	/// <summary>
	/// Writes a stream of the old case storage, encoding it with the service of the old format
	/// (GALRALIX.DatabaseModel.Common.Service) and the empty key, so LoadFromStream reads it back.
	/// </summary>
	public class WriteCryptoStream : Stream
	{
		private Stream inner_;
		private ServiceEnum service_;

		public WriteCryptoStream(Stream inner)
		{
			inner_ = inner;
			service_ = GALRALIX.DatabaseModel.Common.Service;
		}

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return inner_.CanSeek; } }
		public override bool CanWrite { get { return inner_.CanWrite; } }
		public override long Length { get { return inner_.Length; } }

		public override long Position
		{
			get { return inner_.Position; }
			set { inner_.Position = value; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			byte[] data = new byte[count];
			Array.Copy(buffer, offset, data, 0, count);
			Cryptor.Transform(service_, string.Empty, data, 0, count, inner_.Position);
			inner_.Write(data, 0, count);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return inner_.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			inner_.SetLength(value);
		}

		public override void Flush()
		{
			inner_.Flush();
		}

		public override void Close()
		{
			inner_.Close();
			base.Close();
		}
	}
}
