using System;
using System.Text;

namespace Model.Data
{
	/// <summary>
	/// A range of positions in an item's data, from Start to End inclusive. Empty marks no
	/// selection.
	/// </summary>
	public class Selection
	{
		public static readonly Selection Empty = new Selection(-1, -1);

		private long start_;
		private long end_;
		private Encoding encoding_ = null;

		public Selection(long start, long end)
		{
			start_ = start;
			end_ = end;
		}

		public Selection(long start, long end, Encoding encoding)
			: this(start, end)
		{
			encoding_ = encoding;
		}

		public long Start
		{
			get { return start_; }
		}

		public long End
		{
			get { return end_; }
		}

		public long Length
		{
			get { return IsEmpty ? 0 : end_ - start_ + 1; }
		}

		public Encoding Encoding
		{
			get { return encoding_; }
			set { encoding_ = value; }
		}

		public bool IsEmpty
		{
			get { return start_ < 0 || end_ < start_; }
		}

		public override string ToString()
		{
			return IsEmpty ? string.Empty : string.Format("{0} - {1}", start_, end_);
		}
	}
}
