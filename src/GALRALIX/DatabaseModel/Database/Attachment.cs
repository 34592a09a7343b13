namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// A file attached to the case, with its description.
	/// </summary>
	public class Attachment
	{
		private string fileName_ = string.Empty;
		private string description_ = string.Empty;

		public Attachment()
		{
		}

		public string FileName
		{
			get { return fileName_; }
			set { fileName_ = value; }
		}

		public string Description
		{
			get { return description_; }
			set { description_ = value; }
		}
	}
}
