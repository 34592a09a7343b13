namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// One element of a storage: its name, kind and, while open, its stream.
	/// </summary>
	public class FileObject
	{
		private string fileName_ = string.Empty;
		private FileType fileType_ = FileType.Stream;
		private System.IO.Stream fileStream_ = null;

		public string FileName
		{
			get { return fileName_; }
			set { fileName_ = value; }
		}

		public FileType FileType
		{
			get { return fileType_; }
			set { fileType_ = value; }
		}

		public System.IO.Stream FileStream
		{
			get { return fileStream_; }
			set { fileStream_ = value; }
		}
	}
}
