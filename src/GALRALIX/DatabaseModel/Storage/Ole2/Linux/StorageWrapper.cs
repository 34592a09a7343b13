/*
 * Opens an existing compound file or creates a new one and stores it as the inherited root
 * storage. Open failures become message-keyed exceptions that tell a missing folder, a missing
 * file, denied access and a bad format apart.
 */
using System;
using System.IO;
using Foundation.Diagnostics;

namespace GALRALIX.DatabaseModel.Storage.Ole2.Linux
{
	/// <summary>
	/// Opens or creates the root compound file on disk through OpenMcdf, with the same failures
	/// as the ole32 wrapper.
	/// </summary>
	public class StorageWrapper : IBaseStorageWrapper, IWrapper
	{
		public void OpenStorage(string workPath)
		{
			Tracer.WriteLine("OpenStorage " + workPath, "StorageWrapper");

			// Existence is checked first, so a missing folder reports PathNotFound and a missing
			// file FileNotFound.
			if (!File.Exists(workPath))
			{
				if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(workPath))))
					throw new Exception("DatabaseModel.Storage.PathNotFound", workPath);
				throw new Exception("DatabaseModel.Storage.FileNotFound", workPath);
			}

			IntPtr handle = IntPtr.Zero;
			try
			{
				handle = Import.Storage.Open(workPath);
			}
			catch (UnauthorizedAccessException)
			{
				throw new Exception("DatabaseModel.Storage.AccessDenied", workPath);
			}
			catch (IOException e)
			{
				// These two IOException subtypes are tested before the general AccessDenied
				// fallback; end of stream is reported as WrongFormat.
				if (e is FileNotFoundException)
					throw new Exception("DatabaseModel.Storage.FileNotFound", workPath);
				if (e is EndOfStreamException)
					throw new Exception("DatabaseModel.Storage.WrongFormat");
				throw new Exception("DatabaseModel.Storage.AccessDenied", workPath);
			}
			catch (System.Exception)
			{
				throw new Exception("DatabaseModel.Storage.WrongFormat");
			}
			// storage is assigned only after a successful open, so on any failure it keeps its
			// previous value.
			storage = new Storage(handle);
		}

		public void CreateStorage(string workPath)
		{
			Tracer.WriteLine("CreateStorage " + workPath, "StorageWrapper");

			// Create failures propagate without being mapped.
			storage = new Storage(Import.Storage.Create(workPath));
		}
	}
}
