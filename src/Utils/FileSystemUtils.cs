using System;
using System.IO;

namespace Utils
{
	/// <summary>
	/// File and folder helpers that do not fail on read-only or missing entries.
	/// </summary>
	public class FileSystemUtils
	{
		/// <summary>
		/// Closes the stream unless it is null or Stream.Null.
		/// </summary>
		public static void CloseStream(Stream stream)
		{
			if (stream != null && stream != Stream.Null)
			{
				stream.Close();
			}
		}

		public static void RemoveReadOnlyFlag(string fileName)
		{
			if (File.Exists(fileName))
			{
				FileAttributes attributes = File.GetAttributes(fileName);
				if ((attributes & FileAttributes.ReadOnly) != 0)
				{
					File.SetAttributes(fileName, attributes & ~FileAttributes.ReadOnly);
				}
			}
		}

		/// <summary>
		/// Deletes the file even when it is read-only; a missing file is no error.
		/// </summary>
		public static void ForceDeleteFile(string fileName)
		{
			if (File.Exists(fileName))
			{
				RemoveReadOnlyFlag(fileName);
				File.Delete(fileName);
			}
		}

		/// <summary>
		/// Deletes the folder with everything in it, read-only files included; a missing folder is
		/// no error.
		/// </summary>
		public static void DeleteDirectory(string path)
		{
			if (!Directory.Exists(path))
			{
				return;
			}
			foreach (string file in Directory.GetFiles(path))
			{
				ForceDeleteFile(file);
			}
			foreach (string dir in Directory.GetDirectories(path))
			{
				DeleteDirectory(dir);
			}
			Directory.Delete(path, false);
		}
	}
}
