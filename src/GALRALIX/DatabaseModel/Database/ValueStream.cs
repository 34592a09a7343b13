using System;
using System.IO;

namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// Reads the content of a value: the ".binary" stream of a binary leaf node, or the value's
	/// own data (bytes as they are, anything else as UTF-8 text).
	/// </summary>
	public class ValueStream : Stream
	{
		private Stream inner_;

		public ValueStream(Value value)
		{
			if (value == null)
				inner_ = new MemoryStream(new byte[0], false);
			else if (value.Data is byte[])
				inner_ = new MemoryStream((byte[])value.Data, false);
			else if (value.Data != null)
				inner_ = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(value.ToString()), false);
			else if (value.Type == DataType.Binary && value.Node != null && value.Node.Wrapper != null &&
			         value.Node.Wrapper.FileObjectsCollection.Find(value.Node.PhisicalName + ".binary"))
				inner_ = value.Node.Wrapper.GetReadStream(value.Node.PhisicalName + ".binary");
			else
				inner_ = new MemoryStream(new byte[0], false);
		}

		public override bool CanRead { get { return true; } }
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
			return inner_.Read(buffer, offset, count);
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
}
