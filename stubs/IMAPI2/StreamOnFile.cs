// Stand-in for shlwapi's SHCreateStreamOnFileW (Windows): an OLE IStream over a .NET stream,
// which the IMAPI2 stand-in reads the files to burn from.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace IMAPI2.Interop
{
	public class StreamOnFile : IStream, IDisposable
	{
		private Stream stream_;
		private readonly string name_;

		public StreamOnFile(Stream stream, string name)
		{
			stream_ = stream;
			name_ = name;
		}

		/// <summary>
		/// Opens the file for reading, as SHCreateStreamOnFile with STGM_READ does.
		/// </summary>
		public static IStream Create(string path, uint mode)
		{
			return new StreamOnFile(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read), path);
		}

		public void Dispose()
		{
			if (stream_ != null)
			{
				stream_.Dispose();
				stream_ = null;
			}
		}

		public void Read(byte[] pv, int cb, IntPtr pcbRead)
		{
			int read = stream_.Read(pv, 0, cb);
			if (pcbRead != IntPtr.Zero)
			{
				Marshal.WriteInt32(pcbRead, read);
			}
		}

		public void Write(byte[] pv, int cb, IntPtr pcbWritten)
		{
			stream_.Write(pv, 0, cb);
			if (pcbWritten != IntPtr.Zero)
			{
				Marshal.WriteInt32(pcbWritten, cb);
			}
		}

		public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
		{
			long position = stream_.Seek(dlibMove, (SeekOrigin)dwOrigin);
			if (plibNewPosition != IntPtr.Zero)
			{
				Marshal.WriteInt64(plibNewPosition, position);
			}
		}

		public void SetSize(long libNewSize)
		{
			stream_.SetLength(libNewSize);
		}

		public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
		{
			byte[] buffer = new byte[65536];
			long done = 0;
			while (done < cb)
			{
				int read = stream_.Read(buffer, 0, (int)Math.Min(buffer.Length, cb - done));
				if (read <= 0)
				{
					break;
				}
				byte[] part = buffer;
				if (read != buffer.Length)
				{
					part = new byte[read];
					Array.Copy(buffer, part, read);
				}
				pstm.Write(part, read, IntPtr.Zero);
				done += read;
			}
			if (pcbRead != IntPtr.Zero)
			{
				Marshal.WriteInt64(pcbRead, done);
			}
			if (pcbWritten != IntPtr.Zero)
			{
				Marshal.WriteInt64(pcbWritten, done);
			}
		}

		public void Commit(int grfCommitFlags)
		{
			stream_.Flush();
		}

		public void Revert()
		{
		}

		public void LockRegion(long libOffset, long cb, int dwLockType)
		{
		}

		public void UnlockRegion(long libOffset, long cb, int dwLockType)
		{
		}

		public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
		{
			pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG();
			pstatstg.type = 2;
			pstatstg.cbSize = stream_.Length;
			pstatstg.pwcsName = (grfStatFlag & 1) != 0 ? null : Path.GetFileName(name_);
		}

		public void Clone(out IStream ppstm)
		{
			ppstm = Create(name_, 0);
		}
	}
}
