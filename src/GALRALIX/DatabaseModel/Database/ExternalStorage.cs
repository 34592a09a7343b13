using GALRALIX.DatabaseModel.Storage;

namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// The ".ldo" compound file next to a case, for data kept outside the data file.
	/// </summary>
	public class ExternalStorage
	{
		private IWrapper wrapper_;

		public IWrapper Wrapper
		{
			get { return wrapper_; }
		}

		/// <summary>
		/// Creates the file at path, replacing an existing one, and keeps it open.
		/// </summary>
		public void Create(string path)
		{
			Close();
			wrapper_ = Factory.Instance.CreateWrapper();
			wrapper_.CreateStorage(path);
		}

		public void Close()
		{
			if (wrapper_ != null)
			{
				wrapper_.CloseStorage();
				wrapper_ = null;
			}
		}
	}
}
