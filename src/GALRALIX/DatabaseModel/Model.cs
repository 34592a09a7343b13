using System.IO;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel.Disk;
using GALRALIX.DatabaseModel.Storage;
using ServiceEnum = global::Model.Data.ServiceEnum;

namespace GALRALIX.DatabaseModel
{
	/// <summary>
	/// The open old case: its data file path, its view storage and the format that reads and
	/// writes it.
	/// </summary>
	public class Model
	{
		public delegate void DatabaseCloseEventHandler();
		public delegate void DatabaseCleareEventHandler();

		public event DatabaseCloseEventHandler DatabaseClosing;
		public event DatabaseCleareEventHandler DatabaseClearing;

		private string database_ = string.Empty;
		private IWrapper viewStorage_ = null;
		private ServiceEnum convertFromService_ = ServiceEnum.None;
		private bool isDirty_ = false;

		/// <summary>
		/// Data file extension of the old format for a service (edition).
		/// </summary>
		public static string ServiceToExt(ServiceEnum service)
		{
			switch (service)
			{
				case ServiceEnum.DeviceSeizure:
					return ".ds";
				case ServiceEnum.DeviceSeizureLite:
					return ".pds";
				case ServiceEnum.CellSeizureSE:
					return ".cse";
				case ServiceEnum.EDB:
					return ".edb";
				case ServiceEnum.EDBX:
					return ".edbx";
				case ServiceEnum.PST:
				case ServiceEnum.Outlook:
					return ".pst";
				default:
					return ".pda";
			}
		}

		/// <summary>
		/// Path of the open data file; empty when no case is open.
		/// </summary>
		public string Database
		{
			get { return database_; }
			set { database_ = value; }
		}

		public IWrapper ViewStorage
		{
			get { return viewStorage_; }
			set { viewStorage_ = value; }
		}

		/// <summary>
		/// Service whose files are being converted into the case; None when not converting.
		/// </summary>
		public ServiceEnum ConvertFromService
		{
			get { return convertFromService_; }
			set { convertFromService_ = value; }
		}

		public bool IsDirty
		{
			get { return isDirty_; }
			set { isDirty_ = value; }
		}

		/// <summary>
		/// A new format object each time, so its data extension follows the current service.
		/// </summary>
		private FastFormat1_2_1 Format
		{
			get { return new FastFormat1_2_1(); }
		}

		private static string DataFile(string name)
		{
			string directory = Path.GetDirectoryName(name);
			directory = (directory == null || directory == string.Empty) ? "" : directory + Path.DirectorySeparatorChar;
			return directory + Path.GetFileNameWithoutExtension(name) + ServiceToExt(Common.Service);
		}

		/// <summary>
		/// Creates a new case with the given name and keeps it open.
		/// </summary>
		public void New(string name)
		{
			Close();
			Common.Data.Root = new Node("");
			Common.View = new View();
			Format.New(name);
			database_ = DataFile(name);
			isDirty_ = false;
		}

		/// <summary>
		/// Opens the case with the given name. A file set without the version file of this format
		/// is refused with WrongFormat. On failure whatever was opened is closed again.
		/// </summary>
		public void Open(string name)
		{
			Close();
			if (!Format.VersionControl(name))
				throw new Storage.Exception("DatabaseModel.Storage.WrongFormat", name);
			try
			{
				Format.Open(name);
			}
			catch
			{
				try
				{
					Common.Data.CloseAll(Common.Data.Root);
				}
				catch (System.Exception)
				{
				}
				Common.Data.Root = new Node("");
				throw;
			}
			database_ = DataFile(name);
			isDirty_ = false;
		}

		public void Save()
		{
			Format.Save(database_);
			isDirty_ = false;
		}

		/// <summary>
		/// Closes the open case, if any: the data, then the view, which records the data file's
		/// hashes and the version. The view lists are cleared afterwards.
		/// </summary>
		public void Close()
		{
			if (database_ == string.Empty)
				return;

			if (DatabaseClosing != null)
				DatabaseClosing();

			try
			{
				Format.Close();
			}
			finally
			{
				database_ = string.Empty;
				viewStorage_ = null;
				isDirty_ = false;

				if (DatabaseClearing != null)
					DatabaseClearing();
			}
		}
	}
}
