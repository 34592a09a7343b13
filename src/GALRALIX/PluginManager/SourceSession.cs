using System;
using System.Text;
using System.Runtime.InteropServices;
using Model.Data;
using Model.Data.Storage;
using Foundation.Diagnostics;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Session over a plug-in that reads a source the user chose (a backup file, a stick base, a
	/// SIM card) instead of a connected phone. It answers the plug-in's source, target and PIN
	/// requests and builds the device node the plug-in fills.
	/// </summary>
	public abstract class SourceSession : ASession, IDisposable
	{
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void ProgressEventHandler(int progress, string progressText, string topicText, string detailsText);

		public delegate void RequestSourcePathEventHandler(ref string path, ref string name, ref string extension);

		public delegate void RequestPinEventHandler(int tries, ref string pin);

		public event ProgressEventHandler ProgressChanged;

		/// <summary>
		/// Asks for the source: its folder (ending with a separator), full name and extension.
		/// </summary>
		public event RequestSourcePathEventHandler RequestSourcePath;

		/// <summary>
		/// Asks for the target, in the same form as the source.
		/// </summary>
		public event RequestSourcePathEventHandler RequestTargetPath;

		public event RequestPinEventHandler RequestPin;

		[DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
		static private extern IntPtr CreateSessionInstance([MarshalAs(UnmanagedType.LPWStr)] string path, IntPtr events);

		[DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
		static private extern void FreeInstance(IntPtr core);

		[DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
		static private extern IntPtr GetPluginInstance(IntPtr core);

		[DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
		static private extern void SessionAbort(IntPtr core);

		private PluginInfo currentPluginInfo_;
		private SourceSessionProcessEvents events_;
		private FolderWrapper rootNodeWrapper_;
		private TreeItem deviceNode_;
		private bool pluginLog_;
		private bool serialLog_;

		/// <summary>
		/// Plug-in interface of the session.
		/// </summary>
		protected IntPtr pluginCore_ = IntPtr.Zero;

		protected SourceSession(IStorageModel model, PluginInfo pInfo, bool pluginLog, bool serialLog)
			: base(model)
		{
			currentPluginInfo_ = pInfo;
			pluginLog_ = pluginLog;
			serialLog_ = serialLog;
			events_ = new SourceSessionProcessEvents();
			EventInitialize();

			// The loader copies the table during the call, so the pin covers only the call.
			GCHandle handle = GCHandle.Alloc(events_, GCHandleType.Pinned);
			core_ = CreateSessionInstance(pInfo.Path, handle.AddrOfPinnedObject());
			handle.Free();

			pluginCore_ = GetPluginInstance(core_);
		}

		~SourceSession()
		{
			Dispose();
		}

		public PluginInfo PluginInfo
		{
			get { return currentPluginInfo_; }
		}

		/// <summary>
		/// Device node the plug-in created, or null before it did.
		/// </summary>
		public TreeItem DeviceNode
		{
			get { return deviceNode_; }
		}

		public void Abort()
		{
			SessionAbort(core_);
		}

		public void Dispose()
		{
			if (core_ != IntPtr.Zero)
			{
				FreeInstance(core_);
				core_ = IntPtr.Zero;
			}
			GC.SuppressFinalize(this);
		}

		private void EventInitialize()
		{
			events_.ProgressChanged = delegatesPool_.AddDelegate(new BaseSessionProcessEvents.ProgressEventHandler(OnProgressChanged));
			events_.TotalProgressChanged = delegatesPool_.AddDelegate(new BaseSessionProcessEvents.TotalProgressEventHandler(OnTotalProgressChanged));
			events_.CreateRootNode = delegatesPool_.AddDelegate(new BaseSessionProcessEvents.CreateRootNodeEventHandler(OnCreateRootNode));
			events_.GetRootNode = delegatesPool_.AddDelegate(new BaseSessionProcessEvents.GetRootNodeEventHandler(OnGetRootNode));
			events_.IsPluginLogging = delegatesPool_.AddDelegate(new BaseSessionProcessEvents.IsLoggingEventHandler(OnIsPluginLogging));
			events_.IsSerialLogging = delegatesPool_.AddDelegate(new BaseSessionProcessEvents.IsLoggingEventHandler(OnIsSerialLogging));
			events_.EnableCancel = delegatesPool_.AddDelegate(new BaseSessionProcessEvents.EnableCancelEventHandler(OnEnableCancel));
			events_.RequestSourcePath = delegatesPool_.AddDelegate(new SourceSessionProcessEvents.RequestSourcePathEventHandler(OnRequestSourcePath));
			events_.RequestTargetPath = delegatesPool_.AddDelegate(new SourceSessionProcessEvents.RequestSourcePathEventHandler(OnRequestTargetPath));
			events_.RequestPin = delegatesPool_.AddDelegate(new SourceSessionProcessEvents.RequestPinEventHandler(OnRequestPin));
		}

		private static string PtrToString(IntPtr text)
		{
			return (text == IntPtr.Zero) ? null : Marshal.PtrToStringUni(text);
		}

		private int OnProgressChanged(int progress, IntPtr progressText, IntPtr topicText, IntPtr detailsText)
		{
			try
			{
				if (ProgressChanged != null)
				{
					ProgressChanged(progress, PtrToString(progressText), PtrToString(topicText), PtrToString(detailsText));
				}
				return 1;
			}
			catch (Exception ex)
			{
				Tracer.WriteLine(@"<OnProgressChanged> [ERROR]: %s", ex.Message);
				return 0;
			}
		}

		private int OnTotalProgressChanged(double progress)
		{
			return 1;
		}

		private int OnIsPluginLogging()
		{
			return Convert.ToInt32(pluginLog_);
		}

		private int OnIsSerialLogging()
		{
			return Convert.ToInt32(serialLog_);
		}

		private int OnEnableCancel(int enabled)
		{
			return 1;
		}

		/// <summary>
		/// Like the acquisition session: 0 on success, 1 on failure.
		/// </summary>
		private int OnCreateRootNode(string name, out FolderCallbacks folderCallbacks)
		{
			try
			{
				currentModel_.ReadOnlyMode = false;
				deviceNode_ = currentModel_.Factory.CreateTreeNode(null, name, Meaning.Device);
				deviceNode_.InternalInfo = new InternalInfo(currentPluginInfo_.Id);

				PropertyCell propertyName = currentModel_.Factory.CreatePropertyCell(@"Program timestamp");
				PropertyCell propertyValue = currentModel_.Factory.CreatePropertyCell(DateTime.Now.ToString());
				deviceNode_.Properties.Add(propertyName, propertyValue);

				rootNodeWrapper_ = new FolderWrapper(currentModel_, deviceNode_, null);
				folderCallbacks = rootNodeWrapper_.Callbacks;
				return 0;
			}
			catch (Exception ex)
			{
				Tracer.WriteLine(@"<OnCreateRootNode> [ERROR]: %s", ex.Message);
				folderCallbacks = null;
				return 1;
			}
		}

		private int OnGetRootNode(out FolderCallbacks folderCallbacks)
		{
			if (rootNodeWrapper_ != null)
			{
				folderCallbacks = rootNodeWrapper_.Callbacks;
				return 0;
			}
			folderCallbacks = null;
			return 1;
		}

		private int OnRequestSourcePath(IntPtr path, IntPtr name, IntPtr extension)
		{
			return AnswerPath(RequestSourcePath, path, name, extension);
		}

		private int OnRequestTargetPath(IntPtr path, IntPtr name, IntPtr extension)
		{
			return AnswerPath(RequestTargetPath, path, name, extension);
		}

		private int AnswerPath(RequestSourcePathEventHandler handler, IntPtr path, IntPtr name, IntPtr extension)
		{
			try
			{
				if (handler == null)
				{
					return 0;
				}
				string pathString = string.Empty;
				string nameString = string.Empty;
				string extensionString = string.Empty;
				handler(ref pathString, ref nameString, ref extensionString);
				CopyString(pathString, path);
				CopyString(nameString, name);
				CopyString(extensionString, extension);
				return 1;
			}
			catch (Exception ex)
			{
				Tracer.WriteLine(@"<OnRequestSourcePath> [ERROR]: %s", ex.Message);
				return 0;
			}
		}

		/// <summary>
		/// Writes a null-terminated UTF-16 string into a buffer of SourcePathLength characters,
		/// cutting it if it is longer.
		/// </summary>
		private static void CopyString(string text, IntPtr buffer)
		{
			if (buffer == IntPtr.Zero)
			{
				return;
			}
			if (text == null)
			{
				text = string.Empty;
			}
			if (text.Length >= SourceSessionProcessEvents.SourcePathLength)
			{
				text = text.Substring(0, SourceSessionProcessEvents.SourcePathLength - 1);
			}
			byte[] bytes = Encoding.Unicode.GetBytes(text + "\0");
			Marshal.Copy(bytes, 0, buffer, bytes.Length);
		}

		private int OnRequestPin(int triesLeft, IntPtr pin)
		{
			try
			{
				if (RequestPin == null)
				{
					return 0;
				}
				string pinString = string.Empty;
				RequestPin(triesLeft, ref pinString);
				// ANSI and null-terminated, like the acquisition session's PIN.
				byte[] buffer = Encoding.Default.GetBytes(pinString + "\0");
				Marshal.Copy(buffer, 0, pin, buffer.Length);
				return 1;
			}
			catch (Exception ex)
			{
				Tracer.WriteLine(@"<OnRequestPin> [ERROR]: %s", ex.Message);
				return 0;
			}
		}
	}
}
