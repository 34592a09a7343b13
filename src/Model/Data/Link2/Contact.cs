using System.Collections.Generic;

namespace Model.Data.Link2
{
	/// <summary>
	/// A phone book entry with its numbers.
	/// </summary>
	public class Contact
	{
		private int id_ = -1;
		private int idAcquisition_ = -1;
		private string nameFirst_ = string.Empty;
		private string nameMiddle_ = string.Empty;
		private string nameLast_ = string.Empty;
		private List<ContactNumber> numbers_ = new List<ContactNumber>();

		public int ID
		{
			get { return id_; }
			set { id_ = value; }
		}

		public int ID_Acquisition
		{
			get { return idAcquisition_; }
			set { idAcquisition_ = value; }
		}

		public string NameFirst
		{
			get { return nameFirst_; }
			set { nameFirst_ = value; }
		}

		public string NameMiddle
		{
			get { return nameMiddle_; }
			set { nameMiddle_ = value; }
		}

		public string NameLast
		{
			get { return nameLast_; }
			set { nameLast_ = value; }
		}

		public List<ContactNumber> Numbers
		{
			get { return numbers_; }
		}
	}
}
