/*
 * Records the paths of files and directories created during an export, so they can be removed
 * together. The add methods ignore a path that is already listed and return whether it was new.
 * DeleteAll deletes the files, then the directories in reverse order of registration, then forgets
 * every path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace GALRALIX
{	
	/// <summary>
	/// Control of created file system objects (files, directories, etc.)
	/// </summary>
	public class ExportFileManager
	{
		IList<string> fileList_;
		IList<string> directoryList_;

		#region Ctor
		public ExportFileManager()
		{
			fileList_ = new List<string>();
			directoryList_ = new List<string>();
		}
		#endregion

		#region Public functions
		public bool AddFile(string path)
		{
			if (fileList_.Contains(path))
				return false;

			fileList_.Add(path);
			return true;
		}

		public bool AddDirectory(string path)
		{
			if (directoryList_.Contains(path))
				return false;

			directoryList_.Add(path);
			return true;
		}

		public void Clear()
		{
			fileList_.Clear();
			directoryList_.Clear();
		}

		public void DeleteAll()
		{
			DeleteFiles();
			DeleteDirectories();

			Clear();
		}
		#endregion

		#region Private functions
		private void DeleteFiles()
		{
			foreach (string file in fileList_)
			{
				// Files that no longer exist are skipped, and delete errors are swallowed so the
				// remaining files are still tried.
				if (System.IO.File.Exists(file))
				{
					try
					{
						System.IO.File.Delete(file);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private void DeleteDirectories()
		{
			// Walking backwards removes directories registered later, such as nested ones, before
			// earlier ones. Directory.Delete here is not recursive, so a non-empty directory
			// fails, and that error is swallowed.
			for (int i = directoryList_.Count - 1; i >= 0; i--)
			{
				string dir = directoryList_[i];

				if (Directory.Exists(dir))
				{
					try
					{
						Directory.Delete(dir);
					}
					catch (Exception)
					{
					}
				}
			}
		}
		#endregion
	}
}
