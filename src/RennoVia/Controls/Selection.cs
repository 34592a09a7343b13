namespace RennoVia.Controls
{
	/// <summary>
	/// A range of bytes in a stream view, both ends included. <see cref="Empty"/> (-1, -1) means
	/// nothing is selected.
	/// </summary>
	public class Selection
	{
		public static readonly Selection Empty = new Selection(-1, -1);

		private readonly long start;
		private readonly long end;

		public Selection(long start, long end)
		{
			this.start = start;
			this.end = end;
		}

		public long Start
		{
			get { return this.start; }
		}

		public long End
		{
			get { return this.end; }
		}

		public bool IsEmpty
		{
			get { return this.start < 0 || this.end < 0; }
		}

		public override string ToString()
		{
			return this.start + ".." + this.end;
		}
	}
}
