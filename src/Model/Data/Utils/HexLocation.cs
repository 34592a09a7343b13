namespace Model.Data.Utils
{
	/// <summary>
	/// A hex-pattern hit in a binary: the first byte (the pattern's length is given beside the hits).
	/// </summary>
	public class HexLocation
	{
		private readonly long position;

		public HexLocation(long position)
		{
			this.position = position;
		}

		public long Position
		{
			get { return this.position; }
		}
	}
}
