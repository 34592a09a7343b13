// Stand-in for IMAPI2 (Windows' disc burning COM interfaces; a recorder is a device). There is
// one recorder; its "disc" is an ISO image file at the path of the application setting
// "IMAPI2.ImagePath" (or the environment variable IMAPI2_IMAGE_PATH; default disc.iso in the
// temporary folder). Writing copies the file system image there with progress, erasing removes
// it, cancelling a write leaves no image.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace IMAPI2.Interop
{
	public enum IMAPI_MEDIA_PHYSICAL_TYPE
	{
		IMAPI_MEDIA_TYPE_UNKNOWN = 0,
		IMAPI_MEDIA_TYPE_DVDPLUSRW = 0x0A,
		IMAPI_MEDIA_TYPE_DISK = 0x0C
	}

	public enum IMAPI_FORMAT2_DATA_WRITE_ACTION
	{
		IMAPI_FORMAT2_DATA_WRITE_ACTION_VALIDATING_MEDIA = 0,
		IMAPI_FORMAT2_DATA_WRITE_ACTION_FORMATTING_MEDIA = 1,
		IMAPI_FORMAT2_DATA_WRITE_ACTION_INITIALIZING_HARDWARE = 2,
		IMAPI_FORMAT2_DATA_WRITE_ACTION_CALIBRATING_POWER = 3,
		IMAPI_FORMAT2_DATA_WRITE_ACTION_WRITING_DATA = 4,
		IMAPI_FORMAT2_DATA_WRITE_ACTION_FINALIZATION = 5,
		IMAPI_FORMAT2_DATA_WRITE_ACTION_COMPLETED = 6,
		IMAPI_FORMAT2_DATA_WRITE_ACTION_VERIFYING = 7
	}

	/// <summary>
	/// The disc: an image file.
	/// </summary>
	public class ImageMedia
	{
		public const long Capacity = 2295104L * 2048L;

		public static string Path
		{
			get
			{
				string path = ConfigurationManager.AppSettings["IMAPI2.ImagePath"];
				if (string.IsNullOrEmpty(path))
				{
					path = Environment.GetEnvironmentVariable("IMAPI2_IMAGE_PATH");
				}
				if (string.IsNullOrEmpty(path))
				{
					path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "disc.iso");
				}
				return path;
			}
		}

		public bool IsBlank
		{
			get { return !File.Exists(Path); }
		}

		public long UsedBytes
		{
			get { return IsBlank ? 0 : new FileInfo(Path).Length; }
		}

		public long FreeBytes
		{
			get { return Capacity - UsedBytes; }
		}
	}

	public class MsftDiscMaster2 : IEnumerable
	{
		public const string RecorderId = "IMAPI2-STAND-IN-RECORDER-0";

		public bool IsSupportedEnvironment
		{
			get { return true; }
		}

		public int Count
		{
			get { return 1; }
		}

		public string this[int index]
		{
			get
			{
				if (index != 0)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				return RecorderId;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new string[] { RecorderId }.GetEnumerator();
		}
	}

	public class MsftDiscRecorder2
	{
		private string id_;
		private readonly ImageMedia media_ = new ImageMedia();

		public void InitializeDiscRecorder(string recorderUniqueId)
		{
			if (recorderUniqueId != MsftDiscMaster2.RecorderId)
			{
				throw new COMException("No such recorder.", unchecked((int)0xC0AA0202));
			}
			id_ = recorderUniqueId;
		}

		public string ActiveDiscRecorder
		{
			get { return id_; }
		}

		public string VendorId
		{
			get { return "GALRALIX"; }
		}

		public string ProductId
		{
			get { return "ISO image recorder"; }
		}

		public string ProductRevision
		{
			get { return "1.0"; }
		}

		public bool DeviceCanLoadMedia
		{
			get { return false; }
		}

		public object[] VolumePathNames
		{
			get { return new object[] { System.IO.Path.GetDirectoryName(ImageMedia.Path) }; }
		}

		public object[] SupportedProfiles
		{
			get { return new object[] { "DVD+RW" }; }
		}

		public ImageMedia Media
		{
			get { return media_; }
		}

		public void EjectMedia()
		{
		}

		public void CloseTray()
		{
		}
	}

	public interface IDiscFormat2DataEventArgs
	{
		IMAPI_FORMAT2_DATA_WRITE_ACTION CurrentAction { get; }
		int ElapsedTime { get; }
		int RemainingTime { get; }
		int TotalTime { get; }
		int StartLba { get; }
		int SectorCount { get; }
		int LastWrittenLba { get; }
	}

	internal class DiscFormat2DataEventArgs : IDiscFormat2DataEventArgs
	{
		public IMAPI_FORMAT2_DATA_WRITE_ACTION CurrentAction { get; set; }
		public int ElapsedTime { get; set; }
		public int RemainingTime { get; set; }
		public int TotalTime { get; set; }
		public int StartLba { get; set; }
		public int SectorCount { get; set; }
		public int LastWrittenLba { get; set; }
	}

	public delegate void DiscFormat2Data_EventHandler(object sender, object progress);
	public delegate void DiscFormat2Erase_EventHandler(object sender, int elapsedSeconds, int estimatedTotalSeconds);

	public class MsftDiscFormat2Data
	{
		private const int SectorsPerSecond = 1385 * 4 * 1024 / 2048;

		private volatile bool cancel_;

		public event DiscFormat2Data_EventHandler Update;

		public MsftDiscRecorder2 Recorder { get; set; }
		public string ClientName { get; set; }
		public bool ForceMediaToBeClosed { get; set; }
		public bool BufferUnderrunFreeDisabled { get; set; }

		public bool IsRecorderSupported(MsftDiscRecorder2 recorder)
		{
			return recorder != null && recorder.ActiveDiscRecorder == MsftDiscMaster2.RecorderId;
		}

		public bool IsCurrentMediaSupported(MsftDiscRecorder2 recorder)
		{
			return IsRecorderSupported(recorder);
		}

		public bool MediaHeuristicallyBlank
		{
			get { return Recorder.Media.IsBlank; }
		}

		public IMAPI_MEDIA_PHYSICAL_TYPE CurrentPhysicalMediaType
		{
			get { return IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDPLUSRW; }
		}

		public bool IsRewritable
		{
			get { return true; }
		}

		public bool WriteProtectStatus
		{
			get { return false; }
		}

		public int TotalSectorsOnMedia
		{
			get { return (int)(ImageMedia.Capacity / 2048); }
		}

		public int FreeSectorsOnMedia
		{
			get { return (int)(Recorder.Media.FreeBytes / 2048); }
		}

		public int CurrentWriteSpeed { get; private set; }

		public object[] SupportedWriteSpeeds
		{
			get { return new object[] { SectorsPerSecond, SectorsPerSecond * 2, SectorsPerSecond * 4 }; }
		}

		public void SetWriteSpeed(int requestedSectorsPerSecond, bool rotationTypeIsPureCAV)
		{
			CurrentWriteSpeed = requestedSectorsPerSecond;
		}

		/// <summary>
		/// Copies the image to the disc's path, raising Update as sectors are written; a
		/// CancelWrite from another thread stops it, removes the partial image and throws.
		/// </summary>
		public void Write(IStream data)
		{
			cancel_ = false;
			string path = ImageMedia.Path;
			System.Runtime.InteropServices.ComTypes.STATSTG stat;
			data.Stat(out stat, 1);
			int sectors = (int)((stat.cbSize + 2047) / 2048);
			DateTime start = DateTime.Now;
			Raise(IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_VALIDATING_MEDIA, start, 0, sectors);
			string partial = path + ".part";
			IntPtr read = Marshal.AllocHGlobal(4);
			try
			{
				data.Seek(0, 0, IntPtr.Zero);
				using (FileStream target = new FileStream(partial, FileMode.Create, FileAccess.Write))
				{
					byte[] buffer = new byte[2048 * 32];
					int written = 0;
					while (true)
					{
						if (cancel_)
						{
							throw new COMException("The write was cancelled.", unchecked((int)0xC0AA0002));
						}
						data.Read(buffer, buffer.Length, read);
						int n = Marshal.ReadInt32(read);
						if (n <= 0)
						{
							break;
						}
						target.Write(buffer, 0, n);
						written += (n + 2047) / 2048;
						Raise(IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_WRITING_DATA, start, written, sectors);
					}
				}
				if (cancel_)
				{
					throw new COMException("The write was cancelled.", unchecked((int)0xC0AA0002));
				}
				Raise(IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_FINALIZATION, start, sectors, sectors);
				if (File.Exists(path))
				{
					File.Delete(path);
				}
				File.Move(partial, path);
				Raise(IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_COMPLETED, start, sectors, sectors);
			}
			finally
			{
				Marshal.FreeHGlobal(read);
				if (File.Exists(partial))
				{
					File.Delete(partial);
				}
			}
		}

		public void CancelWrite()
		{
			cancel_ = true;
		}

		private void Raise(IMAPI_FORMAT2_DATA_WRITE_ACTION action, DateTime start, int written, int sectors)
		{
			if (Update == null)
			{
				return;
			}
			int speed = CurrentWriteSpeed > 0 ? CurrentWriteSpeed : SectorsPerSecond;
			DiscFormat2DataEventArgs args = new DiscFormat2DataEventArgs();
			args.CurrentAction = action;
			args.ElapsedTime = (int)(DateTime.Now - start).TotalSeconds;
			args.TotalTime = sectors / speed;
			args.RemainingTime = Math.Max(0, args.TotalTime - args.ElapsedTime);
			args.StartLba = 0;
			args.SectorCount = sectors;
			args.LastWrittenLba = written;
			Update(this, args);
		}
	}

	public class MsftDiscFormat2Erase
	{
		public event DiscFormat2Erase_EventHandler Update;

		public MsftDiscRecorder2 Recorder { get; set; }
		public string ClientName { get; set; }
		public bool FullErase { get; set; }

		/// <summary>
		/// Removes the image (the disc becomes blank).
		/// </summary>
		public void EraseMedia()
		{
			if (Update != null)
			{
				Update(this, 0, 1);
			}
			string path = ImageMedia.Path;
			if (File.Exists(path))
			{
				File.Delete(path);
			}
			if (Update != null)
			{
				Update(this, 1, 1);
			}
		}
	}
}
