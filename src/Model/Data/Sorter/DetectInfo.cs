namespace Model.Data.Sorter
{
	/// <summary>
	/// Where detected content lies in a stream.
	/// </summary>
	public struct StreamLocation
	{
		public long offset;
		public long length;

		public StreamLocation(long offset, long length)
		{
			this.offset = offset;
			this.length = length;
		}
	}

	/// <summary>
	/// One detection: the detector's type id (for description and icon lookups), the category and
	/// the part of the stream it covers.
	/// </summary>
	public class DetectInfo
	{
		private int detectID_;
		private CategoryType categoryID_;
		private StreamLocation streamLocation_;

		public DetectInfo(int detectID, CategoryType categoryID, long offset, long length)
		{
			detectID_ = detectID;
			categoryID_ = categoryID;
			streamLocation_ = new StreamLocation(offset, length);
		}

		public int DetectID
		{
			get { return detectID_; }
		}

		public CategoryType CategoryID
		{
			get { return categoryID_; }
		}

		public StreamLocation StreamLocation
		{
			get { return streamLocation_; }
		}
	}
}
