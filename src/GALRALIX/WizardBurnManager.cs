using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using DeviceManager;
using GALRALIX.WizardBurn;
using IMAPI2.Interop;

namespace GALRALIX
{
	/// <summary>
	/// Burns the case through IMAPI2: lists the recorders and their media, builds the file system
	/// image of Items, erases and writes on a worker thread and verifies the result. The events
	/// follow IMAPI2's Update callbacks (image building, writing, erasing); exactly one of
	/// Finished, Aborted (a cancelled write) or Failed ends each Write or Erase.
	/// </summary>
	public class WizardBurnManager
	{
		public delegate void StartedEventHandler();
		public delegate void FinishedEventHandler();
		public delegate void AbortedEventHandler();
		public delegate void FailedEventHandler(string message, bool isInternal);
		public delegate void EraseProgressChangedEventHandler(int elapsedSeconds, int estimatedTotalSeconds);
		public delegate void ImageProgressChangedEventHandler(string currentFile, int copiedSectors, int totalSectors);
		public delegate void WriteProgressChangedEventHandler(string action, int elapsedSeconds, int estimatedRemainingSeconds, int estimatedTotalSeconds, long writtenSectors, long sectorCount);

		public event StartedEventHandler Started;
		public event FinishedEventHandler Finished;
		public event AbortedEventHandler Aborted;
		public event FailedEventHandler Failed;
		public event EraseProgressChangedEventHandler EraseProgressChanged;
		public event ImageProgressChangedEventHandler ImageProgressChanged;
		public event WriteProgressChangedEventHandler WriteProgressChanged;

		private const string ClientName = "GALRALIX";

		private List<IMediaItem> items_ = new List<IMediaItem>();
		private List<string> wizardOptionsInfo_ = new List<string>();
		private List<string> wizardRecorderInfo_ = new List<string>();
		private string recorderId_;
		private string volumeName_ = string.Empty;
		private long writeSpeed_ = -1;
		private bool eraseMedia_;
		private bool fullErase_;
		private bool finalizeMedia_;
		private bool ejectMedia_;
		private BurnVerificationLevel burnVerification_ = BurnVerificationLevel.None;
		private string lastError_ = string.Empty;
		private MsftDiscFormat2Data writer_;
		private volatile bool cancelled_;
		private Thread thread_;

		#region Properties

		public List<IMediaItem> Items
		{
			get { return items_; }
			set { items_ = value; }
		}

		public List<string> WizardOptionsInfo
		{
			get { return wizardOptionsInfo_; }
		}

		public List<string> WizardRecorderInfo
		{
			get { return wizardRecorderInfo_; }
		}

		public string RecorderId
		{
			get { return recorderId_; }
			set { recorderId_ = value; }
		}

		public string VolumeName
		{
			get { return volumeName_; }
			set { volumeName_ = value; }
		}

		/// <summary>
		/// Sectors per second; -1 lets the recorder choose.
		/// </summary>
		public long WriteSpeed
		{
			get { return writeSpeed_; }
			set { writeSpeed_ = value; }
		}

		public bool EraseMedia
		{
			get { return eraseMedia_; }
			set { eraseMedia_ = value; }
		}

		public bool FullErase
		{
			get { return fullErase_; }
			set { fullErase_ = value; }
		}

		public bool FinalizeMedia
		{
			get { return finalizeMedia_; }
			set { finalizeMedia_ = value; }
		}

		public bool EjectMedia
		{
			get { return ejectMedia_; }
			set { ejectMedia_ = value; }
		}

		public BurnVerificationLevel BurnVerification
		{
			get { return burnVerification_; }
			set { burnVerification_ = value; }
		}

		/// <summary>
		/// The message of the last failure, shown by the failed page.
		/// </summary>
		public string LastError
		{
			get { return lastError_; }
		}

		public bool IsBusy
		{
			get { return thread_ != null && thread_.IsAlive; }
		}

		#endregion

		#region Dialog and devices

		public void ShowDialog(Form parent)
		{
			using (BurnForm form = new BurnForm())
			{
				form.ShowDialog(parent);
			}
		}

		/// <summary>
		/// True when IMAPI2 is there and reports at least one recorder.
		/// </summary>
		public static bool IsAvailable()
		{
			try
			{
				MsftDiscMaster2 master = new MsftDiscMaster2();
				return master.IsSupportedEnvironment && master.Count > 0;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message, "IMAPI2 is not available");
				return false;
			}
		}

		public List<RecorderInfo> GetRecorders()
		{
			List<RecorderInfo> res = new List<RecorderInfo>();
			MsftDiscMaster2 master = new MsftDiscMaster2();
			MsftDiscFormat2Data format = new MsftDiscFormat2Data();
			foreach (string id in master)
			{
				MsftDiscRecorder2 recorder = new MsftDiscRecorder2();
				recorder.InitializeDiscRecorder(id);
				RecorderInfo info = new RecorderInfo(id);
				info.VendorId = recorder.VendorId;
				info.ProductId = recorder.ProductId;
				info.ProductRevision = recorder.ProductRevision;
				info.CanLoadMedia = recorder.DeviceCanLoadMedia;
				info.IsSupported = format.IsRecorderSupported(recorder);
				foreach (object profile in recorder.SupportedProfiles)
				{
					info.SupportedProfiles.Add(profile.ToString());
				}
				foreach (object volume in recorder.VolumePathNames)
				{
					info.VolumePathNames.Add(volume.ToString());
				}
				res.Add(info);
			}
			return res;
		}

		/// <summary>
		/// The media in the recorder, or null when there is none or it can't be read.
		/// </summary>
		public MediaInfo GetMediaInfo(string recorderId)
		{
			if (string.IsNullOrEmpty(recorderId))
			{
				return null;
			}
			try
			{
				MsftDiscRecorder2 recorder = new MsftDiscRecorder2();
				recorder.InitializeDiscRecorder(recorderId);
				MsftDiscFormat2Data format = new MsftDiscFormat2Data();
				format.Recorder = recorder;
				MediaInfo info = new MediaInfo(recorderId);
				info.IsSupported = format.IsCurrentMediaSupported(recorder);
				info.IsWriteProtected = format.WriteProtectStatus;
				info.IsRewritable = format.IsRewritable;
				info.IsBufferUnderrunFreeDisabled = format.BufferUnderrunFreeDisabled;
				info.Type = MediaTypeName(format.CurrentPhysicalMediaType);
				info.FreeBytes = (long)format.FreeSectorsOnMedia * MsftFileSystemImage.SectorSize;
				info.UsedBytes = ((long)format.TotalSectorsOnMedia - format.FreeSectorsOnMedia) * MsftFileSystemImage.SectorSize;
				info.CurrentWriteSpeed = format.CurrentWriteSpeed;
				info.WriteSpeedUnit = 1385 * 1024 / MsftFileSystemImage.SectorSize;
				foreach (object speed in format.SupportedWriteSpeeds)
				{
					info.SupportedWriteSpeeds.Add(Convert.ToInt64(speed));
				}
				return info;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message, "Cannot read media info");
				return null;
			}
		}

		private static string MediaTypeName(IMAPI_MEDIA_PHYSICAL_TYPE type)
		{
			switch (type)
			{
				case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DVDPLUSRW:
					return "DVD+RW";
				case IMAPI_MEDIA_PHYSICAL_TYPE.IMAPI_MEDIA_TYPE_DISK:
					return "Disk";
				default:
					return "Unknown";
			}
		}

		#endregion

		#region Burning

		/// <summary>
		/// Writes Items to the disc on a worker thread.
		/// </summary>
		public void Write()
		{
			Start(WriteFunction);
		}

		/// <summary>
		/// Erases the disc on a worker thread.
		/// </summary>
		public void Erase()
		{
			Start(EraseFunction);
		}

		public void CancelWrite()
		{
			cancelled_ = true;
			MsftDiscFormat2Data writer = writer_;
			if (writer != null)
			{
				writer.CancelWrite();
			}
		}

		private void Start(ThreadStart function)
		{
			cancelled_ = false;
			thread_ = new Thread(function);
			thread_.IsBackground = true;
			thread_.Name = "Burn";
			thread_.Start();
		}

		private MsftDiscRecorder2 OpenRecorder()
		{
			MsftDiscRecorder2 recorder = new MsftDiscRecorder2();
			recorder.InitializeDiscRecorder(recorderId_);
			return recorder;
		}

		private void EraseFunction()
		{
			try
			{
				OnStarted();
				MsftDiscFormat2Erase eraser = new MsftDiscFormat2Erase();
				eraser.Recorder = OpenRecorder();
				eraser.ClientName = ClientName;
				eraser.FullErase = fullErase_;
				eraser.Update += new DiscFormat2Erase_EventHandler(Eraser_Update);
				eraser.EraseMedia();
				OnFinished();
			}
			catch (Exception e)
			{
				OnFailed(e.Message, e is COMException);
			}
		}

		private void WriteFunction()
		{
			List<IMediaItem> items = items_;
			IStream image = null;
			try
			{
				OnStarted();
				MsftDiscRecorder2 recorder = OpenRecorder();

				MsftFileSystemImage fileSystem = new MsftFileSystemImage();
				fileSystem.ChooseImageDefaults(recorder);
				fileSystem.FileSystemsToCreate = FsiFileSystems.FsiFileSystemISO9660 | FsiFileSystems.FsiFileSystemJoliet;
				fileSystem.VolumeName = volumeName_;
				fileSystem.Update += new DFileSystemImageEvents_UpdateEventHandler(FileSystem_Update);
				foreach (IMediaItem item in items)
				{
					if (!item.AddToFileSystem(fileSystem.Root))
					{
						throw new FileNotFoundException("The case file can't be added to the disc image.");
					}
				}
				IFileSystemImageResult result = fileSystem.CreateResultImage();
				image = result.ImageStream;
				byte[] imageHash = burnVerification_ == BurnVerificationLevel.Full ? Hash(image) : null;

				MsftDiscFormat2Data writer = new MsftDiscFormat2Data();
				writer.Recorder = recorder;
				writer.ClientName = ClientName;
				writer.ForceMediaToBeClosed = finalizeMedia_;
				if (writeSpeed_ > 0)
				{
					writer.SetWriteSpeed((int)writeSpeed_, false);
				}
				writer.Update += new DiscFormat2Data_EventHandler(Writer_Update);
				writer_ = writer;
				if (cancelled_)
				{
					OnAborted();
					return;
				}
				try
				{
					writer.Write(image);
				}
				catch (COMException)
				{
					if (cancelled_)
					{
						OnAborted();
						return;
					}
					throw;
				}
				finally
				{
					writer_ = null;
				}
				Verify(result, imageHash);
				if (ejectMedia_)
				{
					recorder.EjectMedia();
				}
				OnFinished();
			}
			catch (Exception e)
			{
				OnFailed(e.Message, e is COMException);
			}
			finally
			{
				if (image is IDisposable)
				{
					((IDisposable)image).Dispose();
				}
				foreach (IMediaItem item in items)
				{
					if (item is IDisposable)
					{
						((IDisposable)item).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Quick: the disc holds as many sectors as the image; Full: the disc's bytes hash like
		/// the image's.
		/// </summary>
		private void Verify(IFileSystemImageResult result, byte[] imageHash)
		{
			if (burnVerification_ == BurnVerificationLevel.None)
			{
				return;
			}
			OnWriteProgressChanged(Common.ResourceManager.GetString("WizardBurn.Messages.Verifying"), 0, 0, 0, 0, result.TotalBlocks);
			FileInfo disc = new FileInfo(ImageMedia.Path);
			if (!disc.Exists || MsftFileSystemImage.Sectors(disc.Length) != result.TotalBlocks)
			{
				throw new IOException(Common.ResourceManager.GetString("WizardBurn.Messages.VerifyFailed"));
			}
			if (imageHash != null)
			{
				using (FileStream stream = disc.OpenRead())
				using (MD5 md5 = MD5.Create())
				{
					byte[] discHash = md5.ComputeHash(stream);
					if (Convert.ToBase64String(discHash) != Convert.ToBase64String(imageHash))
					{
						throw new IOException(Common.ResourceManager.GetString("WizardBurn.Messages.VerifyFailed"));
					}
				}
			}
		}

		private static byte[] Hash(IStream stream)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] buffer = new byte[65536];
				IntPtr read = Marshal.AllocHGlobal(4);
				try
				{
					stream.Seek(0, 0, IntPtr.Zero);
					while (true)
					{
						stream.Read(buffer, buffer.Length, read);
						int n = Marshal.ReadInt32(read);
						if (n <= 0)
						{
							break;
						}
						md5.TransformBlock(buffer, 0, n, buffer, 0);
					}
					md5.TransformFinalBlock(buffer, 0, 0);
					stream.Seek(0, 0, IntPtr.Zero);
					return md5.Hash;
				}
				finally
				{
					Marshal.FreeHGlobal(read);
				}
			}
		}

		private void FileSystem_Update(object sender, string currentFile, int copiedSectors, int totalSectors)
		{
			OnImageProgressChanged(currentFile, copiedSectors, totalSectors);
		}

		private void Eraser_Update(object sender, int elapsedSeconds, int estimatedTotalSeconds)
		{
			OnEraseProgressChanged(elapsedSeconds, estimatedTotalSeconds);
		}

		private void Writer_Update(object sender, object progress)
		{
			IDiscFormat2DataEventArgs args = progress as IDiscFormat2DataEventArgs;
			if (args == null)
			{
				return;
			}
			OnWriteProgressChanged(ActionText(args.CurrentAction), args.ElapsedTime, args.RemainingTime, args.TotalTime,
				args.LastWrittenLba - args.StartLba, args.SectorCount);
		}

		private static string ActionText(IMAPI_FORMAT2_DATA_WRITE_ACTION action)
		{
			switch (action)
			{
				case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_VALIDATING_MEDIA:
					return Common.ResourceManager.GetString("WizardBurn.Messages.ValidatingMedia");
				case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_FORMATTING_MEDIA:
					return Common.ResourceManager.GetString("WizardBurn.Messages.FormattingMedia");
				case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_INITIALIZING_HARDWARE:
					return Common.ResourceManager.GetString("WizardBurn.Messages.InitializingHardware");
				case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_CALIBRATING_POWER:
					return Common.ResourceManager.GetString("WizardBurn.Messages.CalibratingPower");
				case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_WRITING_DATA:
					return Common.ResourceManager.GetString("WizardBurn.Messages.WritingData");
				case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_FINALIZATION:
					return Common.ResourceManager.GetString("WizardBurn.Messages.Finalization");
				case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_COMPLETED:
					return Common.ResourceManager.GetString("WizardBurn.Messages.Completed");
				case IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_VERIFYING:
					return Common.ResourceManager.GetString("WizardBurn.Messages.Verifying");
				default:
					return string.Empty;
			}
		}

		#endregion

		#region Raisers

		protected void OnStarted()
		{
			lastError_ = string.Empty;
			if (Started != null)
			{
				Started();
			}
		}

		protected void OnFinished()
		{
			if (Finished != null)
			{
				Finished();
			}
		}

		protected void OnAborted()
		{
			if (Aborted != null)
			{
				Aborted();
			}
		}

		protected void OnFailed(string message, bool isInternal)
		{
			lastError_ = message;
			if (Failed != null)
			{
				Failed(message, isInternal);
			}
		}

		protected void OnEraseProgressChanged(int elapsedSeconds, int estimatedTotalSeconds)
		{
			if (EraseProgressChanged != null)
			{
				EraseProgressChanged(elapsedSeconds, estimatedTotalSeconds);
			}
		}

		protected void OnImageProgressChanged(string currentFile, int copiedSectors, int totalSectors)
		{
			if (ImageProgressChanged != null)
			{
				ImageProgressChanged(currentFile, copiedSectors, totalSectors);
			}
		}

		protected void OnWriteProgressChanged(string action, int elapsedSeconds, int estimatedRemainingSeconds, int estimatedTotalSeconds, long writtenSectors, long sectorCount)
		{
			if (WriteProgressChanged != null)
			{
				WriteProgressChanged(action, elapsedSeconds, estimatedRemainingSeconds, estimatedTotalSeconds, writtenSectors, sectorCount);
			}
		}

		#endregion
	}
}
