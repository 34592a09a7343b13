namespace Model.Data.Link2
{
	/// <summary>
	/// One number of a contact as the phone shows it, with where it is kept (phone memory, SIM,
	/// work, home ...), and the workspace's short number it is linked to.
	/// </summary>
	public class ContactNumber
	{
		private int id_ = -1;
		private int idContact_ = -1;
		private int idNumber_ = -1;
		private string rawNumber_ = string.Empty;
		private string numberLocation_ = string.Empty;
		private ShortNumber shortNumber_ = null;

		public int ID
		{
			get { return id_; }
			set { id_ = value; }
		}

		public int ID_Contact
		{
			get { return idContact_; }
			set { idContact_ = value; }
		}

		/// <summary>
		/// ID of the short number.
		/// </summary>
		public int ID_Number
		{
			get { return idNumber_; }
			set { idNumber_ = value; }
		}

		public string RawNumber
		{
			get { return rawNumber_; }
			set { rawNumber_ = value; }
		}

		public string NumberLocation
		{
			get { return numberLocation_; }
			set { numberLocation_ = value; }
		}

		public ShortNumber ShortNumber
		{
			get { return shortNumber_; }
			set { shortNumber_ = value; }
		}
	}
}
