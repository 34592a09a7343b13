// Stand-in for IMAPI2FS (Windows' file system image builder, COM): MsftFileSystemImage keeps the
// files added to its root and CreateResultImage writes them as an ISO 9660 image (one root
// directory, names as ISO level 2 d-characters) into a temporary file read back as a stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace IMAPI2.Interop
{
	[Flags]
	public enum FsiFileSystems
	{
		FsiFileSystemNone = 0,
		FsiFileSystemISO9660 = 1,
		FsiFileSystemJoliet = 2,
		FsiFileSystemUDF = 4
	}

	public interface IFsiItem
	{
		string Name { get; }
		string FullPath { get; }
	}

	public interface IFsiDirectoryItem : IFsiItem
	{
		int Count { get; }
		void AddFile(string path, IStream fileData);
	}

	public interface IFileSystemImageResult
	{
		IStream ImageStream { get; }
		int TotalBlocks { get; }
		int BlockSize { get; }
	}

	public delegate void DFileSystemImageEvents_UpdateEventHandler(object sender, string currentFile, int copiedSectors, int totalSectors);

	public class MsftFileSystemImage
	{
		public const int SectorSize = 2048;

		private readonly FsiDirectoryItem root_ = new FsiDirectoryItem("\\");
		private string volumeName_ = "CDROM";
		private FsiFileSystems fileSystems_ = FsiFileSystems.FsiFileSystemISO9660;
		private int freeMediaBlocks_ = int.MaxValue;

		public event DFileSystemImageEvents_UpdateEventHandler Update;

		public IFsiDirectoryItem Root
		{
			get { return root_; }
		}

		public string VolumeName
		{
			get { return volumeName_; }
			set { volumeName_ = value; }
		}

		public FsiFileSystems FileSystemsToCreate
		{
			get { return fileSystems_; }
			set { fileSystems_ = value; }
		}

		public int FreeMediaBlocks
		{
			get { return freeMediaBlocks_; }
			set { freeMediaBlocks_ = value; }
		}

		public void ChooseImageDefaults(MsftDiscRecorder2 recorder)
		{
			freeMediaBlocks_ = (int)(recorder.Media.FreeBytes / SectorSize);
		}

		/// <summary>
		/// Writes the image; raises Update per file with the sectors copied so far.
		/// </summary>
		public IFileSystemImageResult CreateResultImage()
		{
			string path = Path.GetTempFileName();
			List<FsiFile> files = root_.Files;
			int total = 0;
			foreach (FsiFile file in files)
			{
				total += Sectors(file.Length);
			}
			using (FileStream image = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				IsoWriter writer = new IsoWriter(image, volumeName_);
				writer.Write(files, delegate (FsiFile file, int copied)
				{
					if (Update != null)
					{
						Update(this, file.FullPath, copied, total);
					}
				});
			}
			return new FileSystemImageResult(path);
		}

		internal static int Sectors(long length)
		{
			return (int)((length + SectorSize - 1) / SectorSize);
		}
	}

	internal class FsiFile
	{
		public string Name;
		public string FullPath;
		public IStream Data;
		public long Length;
	}

	internal class FsiDirectoryItem : IFsiDirectoryItem
	{
		private readonly string name_;
		private readonly List<FsiFile> files_ = new List<FsiFile>();

		public FsiDirectoryItem(string name)
		{
			name_ = name;
		}

		public string Name
		{
			get { return name_; }
		}

		public string FullPath
		{
			get { return name_; }
		}

		public int Count
		{
			get { return files_.Count; }
		}

		public List<FsiFile> Files
		{
			get { return files_; }
		}

		public void AddFile(string path, IStream fileData)
		{
			System.Runtime.InteropServices.ComTypes.STATSTG stat;
			fileData.Stat(out stat, 1);
			FsiFile file = new FsiFile();
			file.Name = Path.GetFileName(path);
			file.FullPath = "\\" + file.Name;
			file.Data = fileData;
			file.Length = stat.cbSize;
			files_.Add(file);
		}
	}

	internal class FileSystemImageResult : IFileSystemImageResult
	{
		private readonly string path_;
		private readonly int totalBlocks_;

		public FileSystemImageResult(string path)
		{
			path_ = path;
			totalBlocks_ = MsftFileSystemImage.Sectors(new FileInfo(path).Length);
		}

		/// <summary>
		/// A stream over the image file, deleted when the stream is released.
		/// </summary>
		public IStream ImageStream
		{
			get { return new StreamOnFile(new FileStream(path_, FileMode.Open, FileAccess.Read, FileShare.Read, 65536, FileOptions.DeleteOnClose), path_); }
		}

		public int TotalBlocks
		{
			get { return totalBlocks_; }
		}

		public int BlockSize
		{
			get { return MsftFileSystemImage.SectorSize; }
		}
	}

	/// <summary>
	/// ISO 9660 writer for one root directory: system area, primary volume descriptor,
	/// terminator, both path tables, the root directory, then each file from its own sector.
	/// </summary>
	internal class IsoWriter
	{
		private const int S = MsftFileSystemImage.SectorSize;
		private readonly Stream output_;
		private readonly string volume_;

		public IsoWriter(Stream output, string volume)
		{
			output_ = output;
			volume_ = volume;
		}

		public delegate void ProgressHandler(FsiFile file, int copiedSectors);

		public void Write(List<FsiFile> files, ProgressHandler progress)
		{
			List<string> names = new List<string>();
			foreach (FsiFile file in files)
			{
				names.Add(IsoName(file.Name, names));
			}
			int rootSize = 34 * 2;
			foreach (string name in names)
			{
				rootSize += RecordLength(name);
			}
			int rootSectors = MsftFileSystemImage.Sectors(rootSize);
			const int lPath = 18, mPath = 19, rootLba = 20;
			int next = rootLba + rootSectors;
			int[] extents = new int[files.Count];
			for (int i = 0; i < files.Count; i++)
			{
				extents[i] = next;
				next += Math.Max(1, MsftFileSystemImage.Sectors(files[i].Length));
			}
			int totalSectors = next;
			DateTime now = DateTime.UtcNow;

			output_.Write(new byte[16 * S], 0, 16 * S);
			byte[] pvd = new byte[S];
			pvd[0] = 1;
			Ascii(pvd, 1, "CD001", 5);
			pvd[6] = 1;
			Ascii(pvd, 8, "", 32);
			Ascii(pvd, 40, DChars(volume_, 32), 32);
			Both32(pvd, 80, totalSectors);
			Both16(pvd, 120, 1);
			Both16(pvd, 124, 1);
			Both16(pvd, 128, S);
			Both32(pvd, 132, 10);
			LE32(pvd, 140, lPath);
			BE32(pvd, 148, mPath);
			DirectoryRecord(pvd, 156, rootLba, rootSectors * S, now, true, new byte[] { 0 });
			Ascii(pvd, 190, "", 128 * 4 + 37 * 3);
			Ascii(pvd, 574, "GALRALIX", 128);
			DecDate(pvd, 813, now);
			DecDate(pvd, 830, now);
			Ascii(pvd, 847, "0000000000000000", 16);
			Ascii(pvd, 864, "0000000000000000", 16);
			pvd[881] = 1;
			output_.Write(pvd, 0, S);
			byte[] term = new byte[S];
			term[0] = 255;
			Ascii(term, 1, "CD001", 5);
			term[6] = 1;
			output_.Write(term, 0, S);

			byte[] lTable = new byte[S];
			lTable[0] = 1;
			LE32(lTable, 2, rootLba);
			lTable[6] = 1;
			output_.Write(lTable, 0, S);
			byte[] mTable = new byte[S];
			mTable[0] = 1;
			BE32(mTable, 2, rootLba);
			mTable[7] = 1;
			output_.Write(mTable, 0, S);

			byte[] root = new byte[rootSectors * S];
			int pos = 0;
			pos += DirectoryRecord(root, pos, rootLba, rootSectors * S, now, true, new byte[] { 0 });
			pos += DirectoryRecord(root, pos, rootLba, rootSectors * S, now, true, new byte[] { 1 });
			for (int i = 0; i < files.Count; i++)
			{
				int length = RecordLength(names[i]);
				if (pos / S != (pos + length - 1) / S)
				{
					pos = (pos / S + 1) * S;
				}
				pos += DirectoryRecord(root, pos, extents[i], files[i].Length, now, false, Encoding.ASCII.GetBytes(names[i]));
			}
			output_.Write(root, 0, root.Length);

			byte[] buffer = new byte[S];
			IntPtr read = Marshal.AllocHGlobal(4);
			try
			{
				for (int i = 0; i < files.Count; i++)
				{
					FsiFile file = files[i];
					file.Data.Seek(0, 0, IntPtr.Zero);
					long left = file.Length;
					int copied = 0;
					while (left > 0)
					{
						Array.Clear(buffer, 0, S);
						int want = (int)Math.Min(S, left);
						int got = 0;
						while (got < want)
						{
							byte[] part = new byte[want - got];
							file.Data.Read(part, part.Length, read);
							int n = Marshal.ReadInt32(read);
							if (n <= 0)
							{
								throw new IOException("Unexpected end of " + file.Name);
							}
							Array.Copy(part, 0, buffer, got, n);
							got += n;
						}
						output_.Write(buffer, 0, S);
						left -= want;
						copied++;
						if (progress != null && (copied % 512 == 0 || left == 0))
						{
							progress(file, copied);
						}
					}
					if (file.Length == 0)
					{
						output_.Write(buffer, 0, S);
						if (progress != null)
						{
							progress(file, 0);
						}
					}
				}
			}
			finally
			{
				Marshal.FreeHGlobal(read);
			}
		}

		private static int RecordLength(string name)
		{
			int length = 33 + name.Length;
			return length + (length % 2);
		}

		/// <summary>
		/// Upper-case d-characters, the name up to 30 characters with the extension, ";1" after;
		/// a clash gets a number.
		/// </summary>
		private static string IsoName(string name, List<string> used)
		{
			string ext = Path.GetExtension(name);
			string baseName = DChars(Path.GetFileNameWithoutExtension(name), 30);
			ext = ext.Length > 0 ? "." + DChars(ext.Substring(1), 30) : ".";
			if (baseName.Length + ext.Length > 30)
			{
				baseName = baseName.Substring(0, Math.Max(1, 30 - ext.Length));
			}
			string result = baseName + ext + ";1";
			int n = 1;
			while (used.Contains(result))
			{
				string suffix = "_" + (n++).ToString();
				result = baseName.Substring(0, Math.Min(baseName.Length, 30 - ext.Length - suffix.Length)) + suffix + ext + ";1";
			}
			return result;
		}

		private static string DChars(string text, int max)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in text.ToUpperInvariant())
			{
				if (sb.Length == max)
				{
					break;
				}
				sb.Append((c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_' ? c : '_');
			}
			return sb.ToString();
		}

		private static int DirectoryRecord(byte[] b, int pos, int extent, long size, DateTime date, bool directory, byte[] name)
		{
			int length = 33 + name.Length;
			length += length % 2;
			b[pos] = (byte)length;
			Both32(b, pos + 2, extent);
			Both32(b, pos + 10, (int)size);
			b[pos + 18] = (byte)(date.Year - 1900);
			b[pos + 19] = (byte)date.Month;
			b[pos + 20] = (byte)date.Day;
			b[pos + 21] = (byte)date.Hour;
			b[pos + 22] = (byte)date.Minute;
			b[pos + 23] = (byte)date.Second;
			b[pos + 25] = (byte)(directory ? 2 : 0);
			Both16(b, pos + 28, 1);
			b[pos + 32] = (byte)name.Length;
			Array.Copy(name, 0, b, pos + 33, name.Length);
			return length;
		}

		private static void DecDate(byte[] b, int pos, DateTime date)
		{
			Ascii(b, pos, date.ToString("yyyyMMddHHmmss") + "00", 16);
			b[pos + 16] = 0;
		}

		private static void Ascii(byte[] b, int pos, string text, int length)
		{
			for (int i = 0; i < length; i++)
			{
				b[pos + i] = (byte)(i < text.Length ? text[i] : ' ');
			}
		}

		private static void LE32(byte[] b, int pos, int v)
		{
			b[pos] = (byte)v;
			b[pos + 1] = (byte)(v >> 8);
			b[pos + 2] = (byte)(v >> 16);
			b[pos + 3] = (byte)(v >> 24);
		}

		private static void BE32(byte[] b, int pos, int v)
		{
			b[pos] = (byte)(v >> 24);
			b[pos + 1] = (byte)(v >> 16);
			b[pos + 2] = (byte)(v >> 8);
			b[pos + 3] = (byte)v;
		}

		private static void Both32(byte[] b, int pos, int v)
		{
			LE32(b, pos, v);
			BE32(b, pos + 4, v);
		}

		private static void Both16(byte[] b, int pos, int v)
		{
			b[pos] = (byte)v;
			b[pos + 1] = (byte)(v >> 8);
			b[pos + 2] = (byte)(v >> 8);
			b[pos + 3] = (byte)v;
		}
	}
}
