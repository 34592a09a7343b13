/*
 * Wraps a native session created through ldr.dll and turns its callbacks into managed events. The
 * constructor fills a SessionProcessEvents structure with one delegate per native callback, passes
 * its pinned address to CreateSessionInstance, and then gets the plugin interface from the
 * returned core. Native code then calls the On* handlers. Progress and request handlers turn
 * pointer arguments into strings and raise the public events, returning 1 on success and 0 on
 * failure. The root-node handlers create or return the device node's FolderWrapper callbacks,
 * returning 0 on success and 1 on failure. Acquisition and logging flags are read back by the
 * native side through the OnIs* callbacks, and Dispose releases the native core once.
 */
using System;
using System.Text;
using Model.Data.Storage;
using Model.Data;
using Utils;
using Model.Utils;
using Foundation.Diagnostics;
using System.Collections;
using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
	/// <summary>	
	/// Logical device.
	/// </summary>
	public abstract class BaseSession : ASession, IDisposable
	{
		/// <summary>
		/// Notification of changes in status.
		/// </summary>
		/// <param name="enabled">Flag of status.</param>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void EnableCancelEventHandler(bool enabled);

		/// <summary>
		/// Notification of changes in progress.
		/// </summary>
		/// <param name="progress">Progress.</param>
		/// <param name="progressText">Progress description.</param>
		/// <param name="topicText">Current work description.</param>
		/// <param name="detailsText">Detail work description.</param>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void ProgressEventHandler(int progress, string progressText, string topicText, string detailsText);

		/// <summary>
		/// Notification of requesting acquisition result.
		/// </summary>
		/// <param name="messageType">Type Messages.</param>
		/// <param name="caption">Title.</param>
		/// <param name="message">Message text.</param>
		/// <param name="isRewrite">Flag of acquisition creating mode.</param>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void RequestAcquisitionResultEventHandler(int messageType, string caption, string message, int isRewrite);

		/// <summary>
		/// Notification of requesting password.
		/// </summary>
		/// <param name="info">Password info.</param>
		/// <param name="password">Password.</param>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void RequestPasswordEventHandler(string info, ref string password);

		/// <summary>
		/// Notification of requesting pause.
		/// </summary>
		/// <param name="waitEnable">The flag of permission to pause.</param>
		/// <param name="waitValue">The request waiting time.</param>
		/// <param name="summary">Pause summary.</param>
		/// <param name="details">Pause detail.</param>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void RequestPauseEventHandler(int waitEnable, int waitValue, string summary, string details);

		/// <summary>
		/// Notification of requesting pin.
		/// </summary>
		/// <param name="tries">Tries left.</param>
		/// <param name="pin">Pin code.</param>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void RequestPinEventHandler(int tries, ref string pin);

		/// <summary>
		/// Notification of requesting puk.
		/// </summary>
		/// <param name="tries">Tries left.</param>
		/// <param name="pin">Pin code.</param>
		/// <param name="puk">Puk code.</param>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void RequestPukEventHandler(int tries, ref string pin, ref string puk);

		/// <summary>
		/// Notification of requesting next session.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void SessionNextEventHandler();

		/// <summary>
		/// Notification of full progress changes.
		/// </summary>
		/// <param name="totalProgres">Progress.</param>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void TotalProgressEventHandler(double totalProgres);

		/// <summary>
		/// Current plugin information.
		/// </summary>
		private PluginInfo currentPluginInfo_;

		/// <summary>
		/// Access to plugin.
		/// </summary>
		private Plugin plugin_;

		/// <summary>
		/// Device node.
		/// </summary>
		private TreeItem deviceNode_;

		/// <summary>
		/// Wrapper of root node.
		/// </summary>
		private FolderWrapper rootNodeWrapper_;

		/// <summary>
		/// Plugin log flag.
		/// </summary>
		private bool pluginLog_;

		/// <summary>
		/// Serial log flag.
		/// </summary>
		private bool serialLog_;      

		/// <summary>
		/// Flag about do we need to make quick acquisition.
		/// </summary>
		private bool isQuickAcquisition_;

		/// <summary>
		/// Flag about do we need to continue acquisition from serialized BIN-file.
		/// </summary>
		private bool isContinueAcquisition_;

		/// <summary>
		/// Session information about acquisition result.
		/// </summary>
		private Summary summary_ = new Summary();

		/// <summary>
		/// Flag about do we need to make full or partial acquisition.
		/// </summary>
		private bool isFullAcquisition_ = true;

		/// <summary>
		/// Session process events pool.
		/// </summary>
		private SessionProcessEvents events_;

		/// <summary>
		/// Progress changed event.
		/// </summary>
		public event ProgressEventHandler ProgressChanged;

		/// <summary>
		/// Total progress changed event.
		/// </summary>
		public event TotalProgressEventHandler TotalProgressChanged;

		/// <summary>
		/// Request pin event.
		/// </summary>
		public event RequestPinEventHandler RequestPin;

		/// <summary>
		/// Request puk event.
		/// </summary>
		public event RequestPukEventHandler RequestPuk;

		/// <summary>
		/// Request pause event.
		/// </summary>
		public event RequestPauseEventHandler RequestPause;

		/// <summary>
		/// Request password event.
		/// </summary>
		public event RequestPasswordEventHandler RequestPassword;

		/// <summary>
		/// Request acquisition result event.
		/// </summary>
		public event RequestAcquisitionResultEventHandler RequestAcquisitionResult;

		/// <summary>
		/// Session next event.
		/// </summary>
		public event SessionNextEventHandler SessionNext;

		/// <summary>
		/// Enable cancel event.
		/// </summary>
		public event EnableCancelEventHandler EnableCancel;

		/// <summary>
		/// Create session instance.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="events">Session process events.</param>
		/// <returns>Plugin core.</returns>
		[DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
		static private extern IntPtr CreateSessionInstance([MarshalAs(UnmanagedType.LPWStr)] string path, IntPtr events);

		/// <summary>
		/// Remove session instance.
		/// </summary>
		/// <param name="core">Plugin core.</param>
		[DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
		static private extern void FreeInstance(IntPtr core);

		/// <summary>
		/// Get plugin instance.
		/// </summary>
		/// <param name="core">Plugin core.</param>
		/// <returns>Plugin interface.</returns>
		[DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
		static private extern IntPtr GetPluginInstance(IntPtr core);

		/// <summary>
		/// Session abort.
		/// </summary>
		/// <param name="core">Plugin core.</param>
		[DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
		static private extern void SessionAbort(IntPtr core);

		/// <summary>
		/// Is full acquisition.
		/// </summary>
		public bool IsFullAcquisition
		{
			// Native code reads this flag through OnIsFullAcquisition, as 1 for true and 0 for
			// false; it defaults to true.
			get { return isFullAcquisition_; }
			set { isFullAcquisition_ = value; }
		}

		/// <summary>
		/// Is quick acquisition.
		/// </summary>
		public bool IsQuickAcquisition
		{
			// Native code reads this flag through OnIsQuickAcquisition as 1 or 0; it defaults to
			// false.
			get { return isQuickAcquisition_; }
			set { isQuickAcquisition_ = value; }
		}

		/// <summary>
		/// Is continue from acquisition creating process.
		/// </summary>
		public bool IsContinueAcquisition
		{
			// Native code reads this flag through OnIsContinueAcquisition as 1 or 0; it defaults
			// to false.
			get { return isContinueAcquisition_; }
			set { isContinueAcquisition_ = value; }
		}

		/// <summary>
		/// Access to plugin interface.
		/// </summary>
		public Plugin Plugin
		{
			// Assigned once in the constructor from GetPluginInstance(core_), so it is available
			// as soon as construction finishes.
			get { return plugin_; }
		}

		/// <summary>
		/// Session summary information.
		/// </summary>
		public Summary SummaryInfo
		{
			// Returns the same Summary instance for the whole session; the DeviceNode setter
			// writes its Device field.
			get { return summary_; }
		}

		/// <summary>
		/// Device node.
		/// </summary>
		public TreeItem DeviceNode
		{
			// Assigning a node also replaces rootNodeWrapper_, so a later OnGetRootNode hands
			// native code callbacks for this node. It also copies the node's full base name into
			// the summary. The value must not be null, because GetPath is called on it.
			set
			{
				deviceNode_ = value;
				rootNodeWrapper_ = new FolderWrapper(currentModel_, deviceNode_, null);
				summary_.Device = deviceNode_.GetPath().FullBaseName;
			}
			get
			{
				return deviceNode_;
			}
		}

		/// <summary>
		/// BaseSession constructor.
		/// </summary>
		/// <param name="model">Current model.</param>
		/// <param name="pInfo">Plugin information.</param>
		public BaseSession(Model.Data.Storage.IStorageModel model, PluginInfo pInfo, bool pluginLog, bool serialLog)
			: base(model)
		{
			// Order matters here: the callbacks are filled in first, the native session is created
			// from them, and only then is the plugin interface fetched from the resulting core.
			currentPluginInfo_ = pInfo;
            events_ = new SessionProcessEvents();

            // Must run before the pin below, because native code receives the structure's address
            // and reads the callback slots from it.
            EventInitialize();

            // Convert managed events into unmanaged functions.
            GCHandle handle = GCHandle.Alloc(events_, GCHandleType.Pinned);
            IntPtr ptr = handle.AddrOfPinnedObject();

            core_ = CreateSessionInstance(pInfo.Path, ptr);

            // The pin covers only the CreateSessionInstance call; the handle is released as soon
            // as that call returns.
            handle.Free();

			// Plugin receives both the interface pointer taken from the core and the core itself.
			plugin_ = new Plugin(GetPluginInstance(core_), core_);

			pluginLog_ = pluginLog;
			serialLog_ = serialLog;
		}

		/// <summary>
		/// Abort session execution.
		/// </summary>
		public void Abort()
		{
			// Asks the native session behind core_ to stop; the core is not freed here, which is
			// left to Dispose.
			SessionAbort(core_);
		}

        /// <summary>
        /// Events initializier.
        /// </summary>
        private void EventInitialize()
        {
            // Each handler goes through delegatesPool_.AddDelegate, and its result fills the
            // matching slot of events_ that native code calls back through. With two
            // OnProgressChanged overloads, the delegate type decides which one is bound here.
            events_.ProgressChanged              = delegatesPool_.AddDelegate(new BaseSessionProcessEvents.ProgressEventHandler(OnProgressChanged));
            events_.TotalProgressChanged         = delegatesPool_.AddDelegate(new BaseSessionProcessEvents.TotalProgressEventHandler(OnTotalProgressChanged));
            events_.CreateRootNode               = delegatesPool_.AddDelegate(new BaseSessionProcessEvents.CreateRootNodeEventHandler(OnCreateRootNode));
            events_.GetRootNode                  = delegatesPool_.AddDelegate(new BaseSessionProcessEvents.GetRootNodeEventHandler(OnGetRootNode));
            
            // These three slots let native code ask for the acquisition mode flags set through the
            // public properties.
            events_.IsFullAcquisition            = delegatesPool_.AddDelegate(new SessionProcessEvents.IsFullAcquistionEventHandler(OnIsFullAcquisition));
            events_.IsQuickAcquisition           = delegatesPool_.AddDelegate(new SessionProcessEvents.IsQuickAcquisitionEventHandler(OnIsQuickAcquisition));
            events_.IsContinueAcquisition        = delegatesPool_.AddDelegate(new SessionProcessEvents.IsContinueAcquisitionEventHandler(OnIsContinueAcquisition));
            // Both logging slots share one delegate type but are bound to different flags:
            // pluginLog_ and serialLog_.
            events_.IsPluginLogging              = delegatesPool_.AddDelegate(new BaseSessionProcessEvents.IsLoggingEventHandler(OnIsPluginLogging));
            events_.IsSerialLogging              = delegatesPool_.AddDelegate(new BaseSessionProcessEvents.IsLoggingEventHandler(OnIsSerialLogging));
            
            // The request slots forward native prompts for input to the matching public events.
            // The answers, where there are any, are written back into native buffers.
            events_.RequestPin                   = delegatesPool_.AddDelegate(new SessionProcessEvents.RequestPinEventHandler(OnRequestPin));
            events_.RequestPuk                   = delegatesPool_.AddDelegate(new SessionProcessEvents.RequestPukEventHandler(OnRequestPuk));
            events_.RequestPause                 = delegatesPool_.AddDelegate(new SessionProcessEvents.RequestPauseEventHandler(OnRequestPause));
            events_.RequestSessionNext           = delegatesPool_.AddDelegate(new SessionProcessEvents.RequestSessionNextEventHandler(OnRequestSessionNext));
            events_.RequestPassword              = delegatesPool_.AddDelegate(new SessionProcessEvents.RequestPasswordEventHandler(OnRequestPassword));
            events_.RequestAcquisitionResult     = delegatesPool_.AddDelegate(new SessionProcessEvents.RequestAcquisitionResultEventHandler(OnRequestAcquisitionResult));
            // The native side passes an int, which OnEnableCancel turns into the bool that the
            // managed event expects.
            events_.EnableCancel                 = delegatesPool_.AddDelegate(new BaseSessionProcessEvents.EnableCancelEventHandler(OnEnableCancel)); 
        }

        /// <summary>
        /// Unlike OnRequestSessionNext, which returns 0 when nobody subscribes, this method throws
        /// ModelException when SessionNext has no handler.
        /// </summary>
        protected void OnSessionNext()
        {
            if (SessionNext != null)
            {
                SessionNext();
            }
            else
            {
                throw new ModelException(@"BaseSession.CannotGet");      
            }
        }

        /// <summary>
        /// Managed-string overload, which the pointer overload also uses. With no subscribers it
        /// does nothing.
        /// </summary>
        protected void OnProgressChanged(int progress, String progressText, String topicText, String detailsText)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(progress, progressText, topicText, detailsText);
            }
        }

        /// <summary>
        /// Builds a new device tree node named by the native side, tags it with the current
        /// plugin's Id, and adds a timestamp property. It then wraps the node and returns the
        /// wrapper's callbacks through folderCallbacks. Returns 0 on success; on any exception it
        /// logs, sets folderCallbacks to null and returns 1.
        /// </summary>
        protected int OnCreateRootNode(String name, out FolderCallbacks folderCallbacks)
        {
            try
            {
                // Read-only mode is switched off before the factory creates nodes and properties.
                // Nothing in this method switches it back on.
                currentModel_.ReadOnlyMode = false;
                deviceNode_ = currentModel_.Factory.CreateTreeNode(null, name, Meaning.Device);
                // Records which plugin created the node by its PluginInfo Id.
                deviceNode_.InternalInfo = new InternalInfo(currentPluginInfo_.Id);

                PropertyCell propertyName = currentModel_.Factory.CreatePropertyCell(@"Program timestamp");
                // The timestamp text follows DateTime.ToString with no format, so it uses the
                // current culture's format.
                PropertyCell propertyValue = currentModel_.Factory.CreatePropertyCell(DateTime.Now.ToString());
                deviceNode_.Properties.Add(propertyName, propertyValue);         

                // Replacing rootNodeWrapper_ lets later OnGetRootNode calls return this node.
                // Unlike the DeviceNode setter, this path leaves summary_.Device unchanged.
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

        /// <summary>
        /// Returns 0 with the callbacks of the current root wrapper. It returns 1 with null when
        /// neither OnCreateRootNode nor the DeviceNode setter has set up a wrapper, or when reading
        /// the callbacks throws.
        /// </summary>
        protected int OnGetRootNode(out FolderCallbacks folderCallbacks)
        {
            try
            {
                if (rootNodeWrapper_ != null)
                {
                    folderCallbacks = rootNodeWrapper_.Callbacks;
                    return 0;
                }
                else
                {
                    Tracer.WriteLine(@"<OnGetRootNode> [ERROR]: root node doen't created");
                    folderCallbacks = null;
                    return 1;
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(@"<OnGetRootNode> [ERROR]: %s", ex.Message);
                folderCallbacks = null;
                return 1;
            }
        }
       
        /// <summary>
        /// Pointer overload bound to the native progress slot. Each non-zero pointer is read as a
        /// zero-terminated UTF-16 string, and a zero pointer becomes null. It returns 1 even when
        /// nobody subscribes, and 0 only if a handler throws.
        /// </summary>
        protected int OnProgressChanged(int progress, IntPtr progressText, IntPtr topicText, IntPtr detailsText)
        {
            try
            {
                string topicTextString = null;
                string detailsTextString = null;
                string progressTextString = null;

                if (progressText != System.IntPtr.Zero)
                {
                    progressTextString = Marshal.PtrToStringUni(progressText);
                }

                if (topicText != System.IntPtr.Zero)
                {
                    topicTextString = Marshal.PtrToStringUni(topicText);
                }

                if (detailsText != System.IntPtr.Zero)
                {
                    detailsTextString = Marshal.PtrToStringUni(detailsText);
                }


                // The string arguments select the managed overload, which raises ProgressChanged.
                OnProgressChanged(progress, progressTextString, topicTextString, detailsTextString);

                return 1;
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(@"<OnProgressChanged> [ERROR]: %s", ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Forwards the double unchanged. It returns 1 with or without subscribers, and 0 only when
        /// a handler throws.
        /// </summary>
        protected int OnTotalProgressChanged(double progress)
        {
            try
            {
                if (TotalProgressChanged != null)
                {
                    TotalProgressChanged(progress);
                }

                return 1;
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(@"<OnTotalProgressChanged> [ERROR]: %s", ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Only the exact value 1 counts as enabled. For example, 1 gives true, while 0, 2 or -1
        /// all give false.
        /// </summary>
        protected int OnEnableCancel(int enabled)
        {
            try
            {
                if (EnableCancel != null)
                {
                    EnableCancel((enabled == 1) ? true : false);
                }

                return 1;
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(@"<OnEnableCancel> [ERROR]: %s", ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Convert.ToInt32 on a bool yields 1 for true and 0 for false; for example, the default
        /// isFullAcquisition_ of true returns 1.
        /// </summary>
        protected int OnIsFullAcquisition()
        {
            return Convert.ToInt32(isFullAcquisition_);
        }

        protected int OnIsQuickAcquisition()
        {
            return Convert.ToInt32(isQuickAcquisition_);
        }

        protected int OnIsContinueAcquisition()
        {
            return Convert.ToInt32(isContinueAcquisition_);
        }

        /// <summary>
        /// Returns the pluginLog flag given to the constructor, as 1 or 0.
        /// </summary>
        protected int OnIsPluginLogging()
        {
          return Convert.ToInt32(pluginLog_);
        }

        /// <summary>
        /// Returns the serialLog flag given to the constructor, as 1 or 0.
        /// </summary>
        protected int OnIsSerialLogging()
        {
          return Convert.ToInt32(serialLog_);
        }      

        /// <summary>
        /// The handler starts from an empty string and fills it by ref. The result is encoded with
        /// Encoding.Default and its bytes are copied into the native pin buffer, so a PIN of "1234"
        /// writes 4 bytes. It returns 0 when no handler is attached or when anything throws.
        /// </summary>
        protected int OnRequestPin(int triesLeft, IntPtr pin)
        {
            try
            {
                if (RequestPin != null)
                {
                    string pinString = string.Empty;
                    RequestPin(triesLeft, ref pinString);

                    byte[] buffer = Encoding.Default.GetBytes(pinString);
                    Marshal.Copy(buffer, 0, pin, buffer.Length);

                    return 1;
                }
                else
                {
                    Tracer.WriteLine(@"<OnRequestPin> [ERROR]: Can't get PIN");                    
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(@"<OnRequestPin> [ERROR]: %s", ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Works like OnRequestPin but fills two native buffers, the PIN first and then the PUK,
        /// each encoded with Encoding.Default. It returns 1 only after both copies succeed.
        /// </summary>
        protected int OnRequestPuk(int triesLeft, IntPtr pin, IntPtr puk)
        {
            try
            {
                if (RequestPuk != null)
                {
                    string pinString = string.Empty;
                    string pukString = string.Empty;
                    
                    RequestPuk(triesLeft, ref pinString, ref pukString);

                    byte[] buffer1 = Encoding.Default.GetBytes(pinString);
                    byte[] buffer2 = Encoding.Default.GetBytes(pukString);
                    
                    Marshal.Copy(buffer1, 0, pin, buffer1.Length);
                    Marshal.Copy(buffer2, 0, puk, buffer2.Length);

                    return 1;
                }
                else
                {
                    Tracer.WriteLine(@"<OnRequestPun> [ERROR]: Can't get PUN");                    
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(@"<OnRequestPuk> [ERROR]: %s", ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// The pointer arguments are read as UTF-16 strings only when a handler exists, and zero
        /// pointers become null. waitEnable and waitValue pass through unchanged. It returns 0
        /// without a subscriber or on an exception.
        /// </summary>
        protected int OnRequestPause(int waitEnable, int waitValue, IntPtr summary, IntPtr details)
        {
            try
            {
                if (RequestPause != null)
                {               
                    string summaryString = null;
                    string detailsString = null;


                    if (summary != System.IntPtr.Zero)
                    {
                        summaryString = Marshal.PtrToStringUni(summary);
                    }

                    if (details != System.IntPtr.Zero)
                    {
                        detailsString = Marshal.PtrToStringUni(details);
                    }

                    RequestPause(waitEnable, waitValue, summaryString, detailsString);

                    return 1;
                }
                else
                {
                    Tracer.WriteLine(@"<OnRequestPause> [ERROR]:Can't set pause");                    
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(@"<OnRequestPause> [ERROR]: %s", ex.Message);
                return 0;
            }
        }

		/// <summary>
		/// Returns 1 after SessionNext runs, and 0 when there is no subscriber or the handler
		/// throws. No exception reaches native code from here.
		/// </summary>
		protected int OnRequestSessionNext()
        {
            try
            {
                if (SessionNext != null)
                {
                    SessionNext();
                    return 1;
                }
                else
                {
                    Tracer.WriteLine(@"<OnRequestSessionNext> [ERROR]: Can't get next session");
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(@"<OnRequestSessionNext> [ERROR]: %s", ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// The info text is read as UTF-16, and the answer is written back with Encoding.Unicode,
        /// also UTF-16, unlike the PIN and PUK handlers. For example, a password of "ab" copies 4
        /// bytes into the native buffer.
        /// </summary>
        protected int OnRequestPassword(IntPtr info, IntPtr password)
        {
            try
            {
                if (RequestPassword != null)
                {
                    string infoString = null;

                    if (info != System.IntPtr.Zero)
                    {
                        infoString = Marshal.PtrToStringUni(info);
                    }

                    string passwordString = string.Empty;
                    RequestPassword(infoString, ref passwordString);

                    byte[] buffer = Encoding.Unicode.GetBytes(passwordString);
                    Marshal.Copy(buffer, 0, password, buffer.Length);

                    return 1;
                }
                else
                {
                    Tracer.WriteLine(@"<OnRequestPassword> [ERROR]: Can't get password");                    
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(@"<OnRequestPassword> [ERROR]: %s", ex.Message);
                return 0;
            }
        }   
     
	    /// <summary>
	    /// caption and message are read as UTF-16 when their pointers are non-zero and are null
	    /// otherwise. messageType and isRewrite are passed to the event unchanged.
	    /// </summary>
	    protected int OnRequestAcquisitionResult(int messageType, IntPtr caption, IntPtr message, int isRewrite)
        {
			try
            {
				if (RequestAcquisitionResult != null)
                {
					string captionString = null;

                    if (caption != System.IntPtr.Zero)
                    {
						captionString = Marshal.PtrToStringUni(caption);
                    }

					string messageString = null;

                    if (message != System.IntPtr.Zero)
                    {
						messageString = Marshal.PtrToStringUni(message);
                    }

                    RequestAcquisitionResult(messageType, captionString, messageString, isRewrite);

                    return 1;
                }
                else
                {
				    Tracer.WriteLine(@"<OnRequestAcquisitionResult> [ERROR]: Can't get acquisition result");                    
                    return 0;
                }
			}
            catch (Exception ex)
            {
                Tracer.WriteLine(@"<OnRequestAcquisitionResult> [ERROR]: %s", ex.Message);
				return 0;
            }
		}  
    

        /// <summary>
        /// IDispose interface implementation.
        /// </summary>
        public void Dispose()
        {
            // Zeroing core_ after FreeInstance makes repeated Dispose calls skip the native
            // release.
            if (core_ != System.IntPtr.Zero)
            {
                FreeInstance(core_);

                core_ = IntPtr.Zero;
            }

            // After an explicit Dispose the finalizer no longer needs to run, since the core has
            // already been released.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// ~Session destructor.
        /// </summary>
        ~BaseSession()
        {
            // Releases the native core if the owner never called Dispose.
            Dispose();
        }

        /// <summary>
        /// Mutable per-session record of acquisition details; its fields are public and start with
        /// the defaults shown.
        /// </summary>
        public class Summary
        {
            public bool ContinueAcquisition = false;
            public string Manufacturer = string.Empty;
            public string Device = string.Empty;
            public string Connection = string.Empty;
            /// <summary>
            /// Starts at -1 until something assigns a value.
            /// </summary>
            public int LimitedUsesLeft = -1;
            public ArrayList Entities = new ArrayList();
        }    
    }

}
