namespace Model.Data.Utils
{
	/// <summary>
	/// A text hit in a binary: the first byte and the number of bytes.
	/// </summary>
	public class Location
	{
		private readonly long start;
		private readonly long length;

		public Location(long start, long length)
		{
			this.start = start;
			this.length = length;
		}

		public long Start
		{
			get { return this.start; }
		}

		public long Length
		{
			get { return this.length; }
		}
	}
}
