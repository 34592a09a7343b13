/*
 * Media item that adds one file, under its file name, to the root of an IMAPI2 file-system image
 * through a lazily created StreamWrapper, which Dispose releases.
 */
using System;
using System.IO;

using IMAPI2.Interop;

using DeviceManager;

namespace GALRALIX.WizardBurn
{
	public class FileItem : IMediaItem, IDisposable
	{
		private string path_;
		private string name_;
		private StreamWrapper wrapper_;

		public FileItem(string path)
		{
			path_ = path;
			name_ = Path.GetFileName(path_);
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (wrapper_ != null)
			{
				wrapper_.Dispose();
				wrapper_ = null;
			}
		}

		#endregion

		#region IMediaItem Members

		public bool AddToFileSystem(IFsiDirectoryItem rootItem)
		{			
			// A missing file is reported by returning false, and nothing is added.
			if (!File.Exists(path_))
			{
				return false;
			}

			// The wrapper is created once and reused on later calls.
			if (wrapper_ == null)
			{
				wrapper_ = new StreamWrapper(path_);
			}

			rootItem.AddFile(name_, wrapper_);
			return true;
		}

		#endregion
	}
}
