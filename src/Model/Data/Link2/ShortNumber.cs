namespace Model.Data.Link2
{
	/// <summary>
	/// A phone number as the workspace keeps it once: calls, messages and contact numbers with
	/// the same text share one short number (and its ID).
	/// </summary>
	public class ShortNumber
	{
		private int id_ = -1;
		private string number_ = string.Empty;

		public ShortNumber()
		{
		}

		public ShortNumber(string number)
		{
			number_ = number == null ? string.Empty : number;
		}

		public int ID
		{
			get { return id_; }
			set { id_ = value; }
		}

		public string Number
		{
			get { return number_; }
			set { number_ = value; }
		}
	}
}
