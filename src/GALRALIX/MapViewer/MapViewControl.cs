/*
 * Hosts an external COM map application inside a WinForms user control. A background thread
 * creates the IApplicationGE object and waits for its main and render windows, hiding the main
 * window. The render window is then reparented into a child panel. Public methods take lock_ and
 * check IsReadyInternal before calling into COM, and return false rather than throwing. Initialize
 * must be called first: it raises Initializing on the worker thread and then Initialized or
 * Failed, whose own handlers marshal back to the UI thread to embed the window or tear everything
 * down. A WinEvent hook on the render window's thread hides newly created windows of class
 * "QPopup".
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using Microsoft.Win32;

using EARTHLib;

using System.Diagnostics;
using System.Security.Principal;
using System.Threading;

using Foundation.Diagnostics;


namespace GALRALIX.MapViewer
{
	//===============================================================================

	public class MapViewControl : UserControl
	{
		#region Events

		/// <summary>
		/// Raised from the worker thread at the start of InitializeFunction, before any COM object
		/// is created, so handlers run on that thread.
		/// </summary>
		public delegate void InitializingEventHandler();
        public event InitializingEventHandler Initializing;

		/// <summary>
		/// Raised on the worker thread once the application and both window handles are ready; the
		/// control subscribes itself in InitializeComponent to embed the render window.
		/// </summary>
		public delegate void InitializedEventHandler();
        public event InitializedEventHandler Initialized;

        /// <summary>
        /// isCOMFailed is true when the registry setup failed or COM creation threw a COMException;
        /// the control's own handler destroys the application on the UI thread.
        /// </summary>
        public delegate void FailedEventHandler(bool isCOMFailed);
        public event FailedEventHandler Failed;

		#endregion
		#region Externals

		/// <summary>
		/// Number of create-and-wait rounds InitializeFunction makes; another round happens only
		/// when WaitApplication reports the application unusable.
		/// </summary>
		private const int RESTARTS = 2;

		/// <summary>
		/// COM application proxy; IsReadyInternal treats the control as ready when this is non-null
		/// and both mainHandle_ and renderHandle_ are nonzero.
		/// </summary>
		private IApplicationGE application_ = null;
		/// <summary>
		/// Process matched by main window handle after startup; KillProcessByHandle kills it first
		/// and then clears it.
		/// </summary>
		private Process process_ = null;

		/// <summary>
		/// Handles are kept as int to match the User32 wrappers; mainHandle_ is the top-level
		/// window and renderHandle_ its drawing child.
		/// </summary>
		private int mainHandle_ = 0;
		private int renderHandle_ = 0;
		/// <summary>
		/// Original parent of the render window, saved by EmbedRenderWindow so RestoreRenderWindow
		/// can give the window back.
		/// </summary>
		private int parentHandle_ = 0;

		/// <summary>
		/// Previous registry state of the left panel, read by CreateApplication; leftPanelSaved_
		/// says whether DestroyApplication must write it back.
		/// </summary>
		private bool leftPanelVisible_ = false;
		private bool leftPanelSaved_ = false;

        /// <summary>
        /// Offsets of the render window from the main window's top-left corner, from
        /// CalculateMinimumSize; ResizeRenderWindow moves the main window by their negatives so the
        /// render area lines up with the panel origin.
        /// </summary>
        private int widthOffset_ = 0;
		private int heightOffset_ = 0;

		/// <summary>
		/// Render window size measured by CalculateMinimumSize after the main window was asked for
		/// a zero size.
		/// </summary>
		private Size minimumSize_ = new Size(0, 0);

        /// <summary>
        /// Black docked panel that becomes the new parent of the render window; it stays hidden
        /// until EmbedRenderWindow succeeds.
        /// </summary>
        private Panel renderPanel_;

		/// <summary>
		/// Main window rectangle captured by HideMainWindow and used by RestoreMainWindow to put
		/// the window back where it was.
		/// </summary>
		private User32.Rect mainRect_ = new User32.Rect();
        /// <summary>
        /// Worker running InitializeFunction; setting stopEvent_ makes the waits in
        /// CreateApplication and WaitApplication return early.
        /// </summary>
        private Thread thread_ = null;
        private ManualResetEvent stopEvent_ = new ManualResetEvent(false);

        /// <summary>
        /// Handle from SetWinEventHook; the delegate is held in a field so the garbage collector
        /// does not reclaim it while native code still holds the callback.
        /// </summary>
        private int winHookHandle_ = 0;
        private User32.WinEventDelegate winHookDelegate_ = null;
        /// <summary>
        /// Serializes COM calls and state changes between the UI thread and the worker thread.
        /// </summary>
        private readonly Object lock_ = new Object();

		#endregion
		#region Constructor

		public MapViewControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Wires the panel's handle and size events to the reparenting logic and subscribes the
		/// control to its own Initialized and Failed events. Creating the handle here lets
		/// CrossThreadOperation.Invoke marshal to the UI thread even before the control is shown.
		/// </summary>
		private void InitializeComponent()
		{
		    this.renderPanel_ = new System.Windows.Forms.Panel();
		    this.SuspendLayout();
		    // 
		    // RenderPanel
		    // 
		    this.renderPanel_.BackColor = System.Drawing.Color.Black;
		    this.renderPanel_.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.renderPanel_.Location = new System.Drawing.Point(0, 0);
		    this.renderPanel_.Size = new System.Drawing.Size(150, 150);
		    this.renderPanel_.Name = "RenderPanel";
		    this.renderPanel_.TabIndex = 0;
		    this.renderPanel_.Visible = false;
		    this.renderPanel_.HandleCreated += new System.EventHandler(this.MapViewControl_HandleCreated);
		    this.renderPanel_.HandleDestroyed += new System.EventHandler(this.MapViewControl_HandleDestroyed);
		    this.renderPanel_.SizeChanged += new System.EventHandler(this.MapViewControl_SizeChanged);
		    // 
		    // MapViewControl
		    // 
		    this.Controls.Add(this.renderPanel_);
            this.Initialized += new InitializedEventHandler(this.MapViewControl_Initialized);
            this.Failed += new FailedEventHandler(this.MapViewControl_Failed);
		    this.ResumeLayout(false);
            this.CreateHandle(); // needed for OnInitialized() OnFailed() events
		}

        /// <summary>
        /// Unhooks before Deinitialize so no callback runs during teardown; DestroyApplication
        /// unhooks again, but by then winHookHandle_ is zero and it does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
            if (disposing)
            {
                UninstallWinEventHook();
                Deinitialize();
            }
            base.Dispose(disposing);
		}

		#endregion
        #region Initialize

        /// <summary>
        /// Returns at once, and the result arrives later through Initialized or Failed. When not
        /// already ready, any earlier worker is stopped first.
        /// </summary>
        public void Initialize()
        {
            lock (this.lock_)
            {
                if (IsReadyInternal == false)
                {
                    InitializeAbort();

                    // InitializeAbort may have set the event; without this reset the new worker's
                    // waits would end immediately.
                    this.stopEvent_.Reset();
                    this.thread_ = new Thread(new ThreadStart(InitializeFunction));
                    this.thread_.Start();
                }
            }
        }

        /// <summary>
        /// With nothing running, InitializeAbort returns at once and DestroyApplication acts on
        /// zero handles, where the Win32 calls just fail.
        /// </summary>
        public void Deinitialize()
        {
            lock (this.lock_)
            {
                InitializeAbort();
                DestroyApplication();
            }
        }

		#endregion
        #region Properties

        /// <summary>
        /// Unlike IsReadyInternal, a failed probe here also destroys the application and raises
        /// Failed, passing true when the exception was a COMException.
        /// </summary>
        public bool IsReady
        {
            get 
            {
                lock (this.lock_)
                {
                    try
                    {
                        if ((application_ != null) && (mainHandle_ != 0) && (renderHandle_ != 0))
                        {
                            // The result is ignored; the call is only a probe that throws when the
                            // application can no longer be reached.
                            application_.IsInitialized();
                            return true;
                        }
                    }
                    catch (Exception exception)
                    {
                        Tracer.WriteLine(exception, "Cannot communicate with GE");
                        DestroyApplication();
                        OnFailed(exception is COMException);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Probe for callers that already hold lock_; on failure it only logs and leaves all state
        /// unchanged.
        /// </summary>
        private bool IsReadyInternal
        {
            get
            {
                try
                {
                    if ((application_ != null) && (mainHandle_ != 0) && (renderHandle_ != 0))
                    {
                        application_.IsInitialized();
                        return true;
                    }
                }
                catch (Exception exception)
                {
                    Tracer.WriteLine(exception, "Cannot communicate with GE");
                }
                return false;
            }
        }
        #endregion
        #region Points

        /// <summary>
        /// Builds a camera description focused on the given point and asks the application to move
        /// there at the given speed. Returns false when not ready or when COM throws.
        /// </summary>
        public bool LookAt(double longitude, double latitude, double altitude, double tilt, double range, bool relativeToGround, double speed)
		{
            lock (this.lock_)
            {
                if (IsReadyInternal == false)
                {
                    return false;
                }
                try
                {
                    CameraInfoGE cameraInfo = new CameraInfoGEClass();
                    // relativeToGround chooses whether altitude is measured from the terrain or as
                    // an absolute altitude.
                    cameraInfo.FocusPointAltitudeMode = (relativeToGround == true) ? AltitudeModeGE.RelativeToGroundAltitudeGE : AltitudeModeGE.AbsoluteAltitudeGE;
                    cameraInfo.FocusPointLongitude = longitude;
                    cameraInfo.FocusPointLatitude = latitude;
                    cameraInfo.FocusPointAltitude = altitude;
                    cameraInfo.Tilt = tilt;
                    cameraInfo.Range = range;

                    application_.SetCamera(cameraInfo, speed);
                    return true;
                }
                catch (Exception exception)
                {
                    Tracer.WriteLine(exception, "Cannot look at point");
                    return false;
                }
            }
		}

        /// <summary>
        /// Uses tilt 0, range 1000, ground-relative altitude and speed 0.5; for example LookAt(10,
        /// 50, 0) focuses on ground level at that point from range 1000.
        /// </summary>
        public bool LookAt(double longitude, double latitude, double altitude)
        {
            return LookAt(longitude, latitude, altitude, 0, 1000, true, 0.5);
        }

        #endregion
        #region Load

        /// <summary>
        /// The external application writes the image to filePath, with 100 passed as the quality
        /// argument.
        /// </summary>
        public bool TakeScreenShot(string filePath)
		{
            lock (this.lock_)
            {
                if (IsReadyInternal == false)
                {
                    return false;
                }
                try
                {
                    application_.SaveScreenShot(filePath, 100);
                    return true;
                }
                catch (Exception exception)
                {
                    Tracer.WriteLine(exception, "Cannot take screen shot");
                    return false;
                }
            }
		}

        /// <summary>
        /// Null or empty paths are refused before any COM call; open balloons are hidden before the
        /// file is opened.
        /// </summary>
        public bool LoadFile(string path)
        {
            lock (this.lock_)
            {
                if ((IsReadyInternal == false) || (string.IsNullOrEmpty(path) == true))
                {
                    return false;
                }
                try
                {
                    application_.HideDescriptionBalloons();
                    application_.OpenKmlFile(path, 1);
                    return true;
                }
                catch (Exception exception)
                {
                    Tracer.WriteLine(exception, "Cannot load map from file: " + path);
                    return false;
                }
            }
        }

        /// <summary>
        /// Position is reset to 0, so the stream must be seekable and is read from its start even
        /// if it was just written. Disposing the reader also closes the caller's stream.
        /// </summary>
        public bool LoadStream(Stream stream)
        {
            lock (this.lock_)
            {
                if ((IsReadyInternal == false) || (stream == null))
                {
                    return false;
                }
                try
                {
                    stream.Position = 0;
                    using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8))
                    {
                        String kmlData = streamReader.ReadToEnd();
                        application_.HideDescriptionBalloons();
                        application_.LoadKmlData(ref kmlData);
                    }
                    return true;
                }
                catch (Exception exception)
                {
                    Tracer.WriteLine(exception, "Cannot load map from stream");
                    return false;
                }
            }
        }

        /// <summary>
        /// Writes a minimal KML document with an empty Document element to path, then loads it
        /// through LoadFile, which does the readiness check. Re-entering lock_ in LoadFile is
        /// allowed because Monitor locks are reentrant on the same thread.
        /// </summary>
        public bool LoadEmpty(string path)
        {
            lock (this.lock_)
            {
                if (string.IsNullOrEmpty(path) == true)
                {
                    return false;
                }
                try
                {
                    // We will create empty map file instead of using LoadKmlData method.
                    
                    String kmlData = "<?xml version='1.0' encoding='UTF-8'?> <kml><Document></Document></kml>";
                    // FileMode.Create replaces any existing file at path.
                    Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write);
                    StreamWriter writer = new StreamWriter(stream);
                    writer.Write(kmlData);
                    writer.Close();
                }
                catch (Exception exception)
                {
                    Tracer.WriteLine(exception, "Cannot create empty map");
                    return false;
                }
                return LoadFile(path);
            }
        }

        public bool HideDescriptionBalloons()
        {
            lock (this.lock_)
            {
                if (IsReadyInternal == false)
                {
                    return false;
                }
                try
                {
                    application_.HideDescriptionBalloons();
                    return true;
                }
                catch (Exception exception)
                {
                    Tracer.WriteLine(exception, "Cannot hide description balloons");
                    return false;
                }
            }
        }

		#endregion
        #region Temporary places

        /// <summary>
        /// Removes the children of the temporary places folder one by one through
        /// DeleteFeatureByTag. Returns false when not ready, when the folder is null, or when an
        /// exception occurs.
        /// </summary>
        public bool Clear()
        {
            lock (this.lock_)
            {
                if (IsReadyInternal == false)
                {
                    return false;
                }
                bool ok = true;
                try
                {
                    FeatureGE places = application_.GetTemporaryPlaces();
                    if (places == null)
                    {
                        return false;
                    }

                    FeatureCollectionGE children = places.GetChildren();
                    foreach (FeatureGE feature in children)
                    {
                        // Each child is passed as a FeatureGE, so FindFeatureByTag hands it back
                        // directly.
                        ok |= DeleteFeatureByTag(feature);
                    }
                }
                catch (Exception exception)
                {
                    Tracer.WriteLine(exception, "Cannot clear temporary places");
                    ok = false;
                }
                return ok;
            }
        }

        /// <summary>
        /// tag is either a FeatureGE or an int[] path as read by FindFeatureByPath; null or any
        /// other type yields false.
        /// </summary>
        public bool Highlight(object tag)
        {
            lock (this.lock_)
            {
                try
                {
                    FeatureGE feature = FindFeatureByTag(tag);
                    if (feature == null)
                    {
                        return false;
                    }

                    feature.Highlight();
                    return true;
                }
                catch (Exception exception)
                {
                    Tracer.WriteLine(exception, "Cannot highlight feature");
                }
                return false;
            }
        }

        public bool SetVisible(object tag, bool visible)
        {
            lock (this.lock_)
            {
                try
                {
                    FeatureGE feature = FindFeatureByTag(tag);
                    if (feature == null)
                    {
                        return false;
                    }

                    // Visibility is an int flag: 1 means visible and 0 means hidden.
                    feature.Visibility = visible ? 1 : 0;
                    return true;
                }
                catch (Exception exception)
                {
                    Tracer.WriteLine(exception, "Cannot set feature visibility");
                }
                return false;
            }
        }

        /// <summary>
        /// Returns false both for hidden features and for tags that cannot be resolved, so callers
        /// cannot tell these cases apart.
        /// </summary>
        public bool GetVisible(object tag)
        {
            lock (this.lock_)
            {
                try
                {
                    FeatureGE feature = FindFeatureByTag(tag);
                    if (feature != null)
                    {
                        return (feature.Visibility == 1);
                    }
                }
                catch (Exception exception)
                {
                    Tracer.WriteLine(exception, "Cannot get feature visibility");
                }
                return false;
            }
        }

        /// <summary>
        /// Receives object-creation events from the render window's thread. It reads each new
        /// window's class name and, for "QPopup" compared case-insensitively, hides the window and
        /// minimizes it.
        /// </summary>
        private void WinEventDelegate(IntPtr hWinEventHook, uint eventType, int hWnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            // The capacity of 1024 matches the maximum length passed to GetClassName.
            StringBuilder className = new StringBuilder(1024);
            User32.GetClassName(hWnd, className, 1024);
            if (String.Equals("QPopup", className.ToString(), StringComparison.CurrentCultureIgnoreCase) == true)
            {
                User32.ShowWindowAsync(hWnd, User32.SW_HIDE);
                User32.CloseWindow(hWnd);
            }
        }

        /// <summary>
        /// Installs the hook once; while winHookHandle_ is nonzero, later calls do nothing. It must
        /// run after renderHandle_ is known, because only that window's thread is hooked, out of
        /// context (flags 0) and for all processes (0).
        /// </summary>
        private void InstallWinEventHook()
        {
            if (winHookHandle_ == 0)
            {
                uint winThreadId = User32.GetWindowThreadProcessId(renderHandle_, IntPtr.Zero);
                winHookDelegate_ = new User32.WinEventDelegate(WinEventDelegate);
                winHookHandle_ = User32.SetWinEventHook(0x8000, // EVENT_OBJECT_CREATE
                                                        0x8000, // EVENT_OBJECT_CREATE
                                                        IntPtr.Zero,
                                                        winHookDelegate_, 
                                                        0, 
                                                        winThreadId, 
                                                        0);
            }
        }

        /// <summary>
        /// The delegate is released only after UnhookWinEvent, so it stays alive for as long as the
        /// callback is registered.
        /// </summary>
        private void UninstallWinEventHook()
        {
            if (winHookHandle_ != 0)
            {
                User32.UnhookWinEvent(winHookHandle_);
                winHookHandle_ = 0;
				winHookDelegate_ = null;
			}
        }

        /// <summary>
        /// Deletes through the user interface: it highlights the feature, brings the main window to
        /// the foreground, and sends DELETE and then ENTER. SendWait blocks until the keys are
        /// processed. It returns true once the keys are sent and does not check that the feature is
        /// gone.
        /// </summary>
        private bool DeleteFeatureByTag(object tag)
        {
            FeatureGE feature = FindFeatureByTag(tag);
            if (feature == null)
            {
                return false;
            }

            feature.Highlight();

            User32.SetForegroundWindow(mainHandle_);
            User32.SetFocus(mainHandle_);

            SendKeys.SendWait("{DELETE}");
            SendKeys.SendWait("{ENTER}");
            return true;
        }

        /// <summary>
        /// A FeatureGE is returned as is and an int[] is walked as a path; null and every other
        /// type give null.
        /// </summary>
        private FeatureGE FindFeatureByTag(object tag)
        {
            if (tag == null)
            {
                return null;
            }
            if (tag is FeatureGE)
            {
                return (tag as FeatureGE);
            }
            if (tag is int[])
            {
                return FindFeatureByPath(tag as int[]);
            }
            return null;
        }

        /// <summary>
        /// Starts at the temporary places folder and uses each path element as a 1-based child
        /// index, with a negative element picking the last child. For example {2, -1} picks the
        /// second child and then that child's last child. An index of 0, one past Count, or a
        /// negative element on an empty list (index 0) returns null.
        /// </summary>
        private FeatureGE FindFeatureByPath(int[] path)
        {
            if ((path == null) || (IsReadyInternal == false))
            {
                return null;
            }
            // start from main places folder
            FeatureGE feature = application_.GetTemporaryPlaces();
            foreach (int child in path)
            {
                FeatureCollectionGE children = feature.GetChildren();
                int index = (child < 0) ? (children.Count) : (child);
                if ((index < 1) || (index > children.Count))
                {
                    return null;
                }
                feature = children[index];
            }
            return feature;
        }

        #endregion
		#region WinAPI

		/// <summary>
		/// Returns the first "googleearth" process whose main window handle equals handle, or null
		/// for a zero handle or no match.
		/// </summary>
		private Process FindProcessByHandle(int handle)
		{
			if (handle == 0)
			{
				return null;
			}
			// find process by main window handle
			Process[] processes = Process.GetProcessesByName("googleearth");
			foreach (Process process in processes)
			{
				if (((int)process.MainWindowHandle) == handle)
				{
					return process;
				}
			}
			return null;
		}

		/// <summary>
		/// Kills process_ first and stops there if its main window was handle. Otherwise it kills
		/// every "googleearth" process whose main window is handle or zero, or the only one when
		/// exactly one is running.
		/// </summary>
		private void KillProcessByHandle(int handle)
		{
			if (handle == 0)
			{
				return;
			}

            bool isOurProcess;
            
            // first, kill own process
			if (process_ != null)
			{
                // The comparison is made before Kill, while the process's main window can still be
                // read.
                isOurProcess = (((int)process_.MainWindowHandle) == handle);
				try
				{
                    process_.Kill();
				}
				catch (Exception exception)
				{
					Tracer.WriteLine(exception, "Cannot kill process, exception");
				}
				process_ = null;

                if (isOurProcess == true)
                {
                    return;
                }
			}

			// find running google earth processes

			Process[] processes = Process.GetProcessesByName("googleearth");
            foreach (Process process in processes)
            {
                if ((((int)process.MainWindowHandle) == handle) || (((int)process.MainWindowHandle) == 0) || (processes.Length == 1))
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception exception)
                    {
                        Tracer.WriteLine(exception, "Cannot kill process, exception");
                    }
                }    
            }
		}

		#endregion
        #region Google Earth

        /// <summary>
        /// Saves the left panel flag in the registry and turns it off before creating the COM
        /// object; if that step fails it counts as a COM failure and creation is skipped. Makes up
        /// to 3 creation attempts 500 ms apart and stops early when stopEvent_ is set. On success
        /// all handles are cleared so WaitApplication looks them up afresh.
        /// </summary>
        private bool CreateApplication(out bool isCOMFailed)
        {
            isCOMFailed = !SetupGooglePanel("LeftPanel", false, out leftPanelVisible_);
            // Set only when the old value was read, so DestroyApplication restores nothing it did
            // not change.
            leftPanelSaved_ = !isCOMFailed;
            if (isCOMFailed == false)
            {
                for (int index = 0; index < 3; index++)
                {
                    try
                    {
                        lock (this.lock_)
                        {
                            application_ = new ApplicationGEClass();
                            mainHandle_ = 0;
                            renderHandle_ = 0;
                            parentHandle_ = 0;
                            process_ = null;
                        }
                        return true;
                    }
                    catch (COMException exception)
                    {
                        // Once set, the flag stays true for the remaining attempts unless one of
                        // them succeeds.
                        isCOMFailed = true;
                        Tracer.WriteLine("Cannot create GE, COM error code: " + exception.ErrorCode + ", exception: " + exception.Message);
                    }
                    catch (Exception exception)
                    {
                        Tracer.WriteLine(exception, "Cannot create GE, exception");
                    }
                    // The wait is both the 500 ms pause between attempts and the abort check.
                    if (stopEvent_.WaitOne(500, false) == true)
                    {
                        break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Polls every 500 ms for up to 30000 ms until both window handles are found. Returning
        /// false means a timeout or an abort. Returning true with failed false means ready;
        /// returning true with failed true means the application is unusable and should be
        /// destroyed and recreated.
        /// </summary>
        private bool WaitApplication(out bool failed)
        {
            failed = false;

            int timeout = 30000;
            int timestamp = Environment.TickCount;

            // Subtracting TickCount values stays correct across wraparound because int arithmetic
            // is unchecked by default.
            while ((Environment.TickCount - timestamp) < timeout)
            {
                if (stopEvent_.WaitOne(500, false) == true)
                {
                    break;
                }
                try
                {
                    lock (this.lock_)
                    {
                        // The main handle is found and hidden first and is kept across passes, so
                        // later passes only look for the render handle.
                        if (mainHandle_ == 0)
                        {
                            mainHandle_ = application_.GetMainHwnd();
                            if (mainHandle_ == 0)
                            {
                                // continue inside the lock still releases it, because lock expands
                                // to try/finally.
                                continue;
                            }
                            if (HideMainWindow() == false)
                            {
                                // Clearing the handle makes the next pass retry both the lookup
                                // and the hiding.
                                mainHandle_ = 0;
                                continue;
                            }
                        }
                        if (renderHandle_ == 0)
                        {
                            renderHandle_ = application_.GetRenderHwnd();
                            if (renderHandle_ == 0)
                            {
                                continue;
                            }
                            // Measuring needs both handles, so it runs as soon as the render
                            // handle is known; if it fails, the application is treated as
                            // unusable.
                            if (CalculateMinimumSize(out this.minimumSize_, out this.widthOffset_, out this.heightOffset_) == false)
                            {
                                failed = true;
                                return true;
                            }
                        }
                        process_ = FindProcessByHandle(mainHandle_);
                        return true;
                    }
                }
                catch (COMException exception)
                {
                    switch (exception.ErrorCode)
                    {
                        // Lost-connection errors mark the application unusable so the caller
                        // destroys it and creates a new one.
                        case unchecked((int)0x80010108): // RPC_E_DISCONNECTED
                        case unchecked((int)0x800706BA): // RPC_S_SERVER_UNAVAILABLE
                            failed = true;
                            return true;

                        case unchecked((int)0x80010105): // RPC_E_SERVERFAULT
                            // A server fault restarts the 30 s window, giving the application more
                            // time before timing out.
                            timestamp = Environment.TickCount;
                            break;

                        default:
                            break;
                    }

                    Tracer.WriteLine("Cannot initialize GE, COM error code: " + exception.ErrorCode + ", exception: " + exception.Message);
                }
                catch (Exception exception)
                {
                    Tracer.WriteLine(exception, "Cannot initialize GE, exception");
                }
            }
            return false;
        }

        /// <summary>
        /// Teardown order: unhook, restore the main window's rectangle, give the render window back
        /// its parent, kill the process, restore the panel flag, then clear all state.
        /// </summary>
        private void DestroyApplication()
        {
            UninstallWinEventHook();

            RestoreMainWindow();
            RestoreRenderWindow();
            KillProcessByHandle(mainHandle_);

            if (leftPanelSaved_ == true)
            {
                bool current;
                // Writes back the value saved by CreateApplication; the value read at this point
                // is discarded.
                SetupGooglePanel("LeftPanel", this.leftPanelVisible_, out current);
                leftPanelSaved_ = false;
            }

            this.mainHandle_ = 0;
            this.renderHandle_ = 0;
            this.parentHandle_ = 0;
            this.application_ = null;
        }

        /// <summary>
        /// Each round creates the application and waits for its windows; an unusable one is
        /// destroyed and the round repeats, up to RESTARTS times. A creation failure, a timeout or
        /// an abort ends the loop. At the end, one of Initialized or Failed is raised on this
        /// thread, and failed carries CreateApplication's COM flag.
        /// </summary>
        private void InitializeFunction()
        {
            OnInitializing();

            bool ready = false;
            bool failed = false;

            try
            {
                for (int index = RESTARTS; index > 0; index--)
                {
                    if (CreateApplication(out failed) == false)
                    {
                        break;
                    }
                    bool waitFailed = false;
                    if (WaitApplication(out waitFailed) == false)
                    {
                        break;
                    }
                    if (waitFailed == true)
                    {
                        DestroyApplication();
                        continue;
                    }
                    else
                    {
                        ready = true;
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                Tracer.WriteLine(exception, "Cannot initialize GE, exception");
            }

            if (ready == true)
            {
                OnInitialized();
            }
            else
            {
                OnFailed(failed);
            }
        }

        /// <summary>
        /// Signals the worker through stopEvent_, whose waits then return true and end their loops,
        /// and allows 1000 ms for it to exit before calling Abort.
        /// </summary>
        private void InitializeAbort()
        {
            if ((thread_ != null) && (thread_.IsAlive == true))
            {
                stopEvent_.Set();
                if (thread_.Join(1000) == false)
                {
                    thread_.Abort();
                }
            }
        }

        /// <summary>
        /// Saves the main rectangle, asks SetWindowPos for a zero size so the window takes its
        /// minimum size, reads both rectangles, then restores the main window. For example, main at
        /// (100,100) and render at (108,130) give offsets 8 and 30. If any call fails, it returns
        /// false with all outputs zero.
        /// </summary>
        private bool CalculateMinimumSize(out Size minimumSize, out int renderWidthOffset, out int renderHeightOffset)
        {
            User32.Rect mainRect;
            if (User32.GetWindowRect(mainHandle_, out mainRect) == true)
            {
                if (User32.SetWindowPos(mainHandle_, User32.HWND_TOP,
                                        0, 0, 0, 0,
                                        User32.SWP_FRAMECHANGED) == true)
                {
                    User32.Rect mainRectBig, renderRectBig;
                    if (User32.GetWindowRect(mainHandle_, out mainRectBig) == true)
                    {
                        if (User32.GetWindowRect(renderHandle_, out renderRectBig) == true)
                        {
                            if (User32.SetWindowPos(mainHandle_, User32.HWND_TOP,
                                                    mainRect.Left, mainRect.Top,
                                                    mainRect.Right - mainRect.Left, mainRect.Bottom - mainRect.Top,
                                                    User32.SWP_FRAMECHANGED) == true)
                            {
                                minimumSize = new Size(renderRectBig.Right - renderRectBig.Left, renderRectBig.Bottom - renderRectBig.Top);
                                renderWidthOffset = renderRectBig.Left - mainRectBig.Left;
                                renderHeightOffset = renderRectBig.Top - mainRectBig.Top;
                                return true;
                            }
                        }
                    }
                }
            }
            minimumSize = new Size(0, 0);
            renderWidthOffset = 0;
            renderHeightOffset = 0;
            return false;
        }

        /// <summary>
        /// Sets the per-user registry value "shown_" plus name to enabled, keeping the value's
        /// existing type: string "true"/"false" or DWORD 1/0. The previous state is returned
        /// through old. If the key is missing, the value is absent or of another type, or an
        /// exception occurs, nothing is written and false is returned.
        /// </summary>
        private bool SetupGooglePanel(string name, bool enabled, out bool old)
        {
            try
            {
                string valueName = "shown_" + name;
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Google\Google Earth Plus", true);
                if (key == null)
                {
                    Tracer.WriteLine("Cannot open registry key 'HKCU\\Software\\Google\\Google Earth Plus'");
                    old = false;
                    return false;
                }
                object oldValue = key.GetValue(valueName);
                if (oldValue is String)
                {
                    String newValue = enabled ? "true" : "false";
                    key.SetValue(valueName, newValue, RegistryValueKind.String);
                    key.Flush();
                    old = ("true" == (String)oldValue);
                    return true;
                }
                if (oldValue is int)
                {
                    int newValue = enabled ? 1 : 0;
                    key.SetValue(valueName, newValue, RegistryValueKind.DWord);
                    key.Flush();
                    old = (1 == (int)oldValue);
                    return true;
                }
            }
            catch (Exception exception)
            {
                Tracer.WriteLine(exception, "Cannot setup panel, exception");
            }
            old = false;
            return false;
        }

		/// <summary>
		/// Saves the rectangle before hiding; because of short-circuit evaluation the window is not
		/// hidden when the rectangle cannot be read.
		/// </summary>
		private bool HideMainWindow()
		{
			return (User32.GetWindowRect(mainHandle_, out mainRect_) && User32.ShowWindowAsync(mainHandle_, User32.SW_HIDE));
		}

		/// <summary>
		/// Moves the window back to the saved rectangle at the bottom of the z-order; it does not
		/// show the window again.
		/// </summary>
		private bool RestoreMainWindow()
		{
			return User32.SetWindowPos(mainHandle_, User32.HWND_BOTTOM,
                                       mainRect_.Left, mainRect_.Top,
                                       mainRect_.Right - mainRect_.Left, mainRect_.Bottom - mainRect_.Top,
                                       User32.SWP_FRAMECHANGED);
		}

		/// <summary>
		/// Remembers the render window's current parent, makes renderPanel_ its parent, then
		/// resizes. The panel is shown only when all three steps succeed.
		/// </summary>
		private bool EmbedRenderWindow()
		{
            parentHandle_ = User32.GetParent(renderHandle_);
			if (parentHandle_ != 0)
			{
                if (User32.SetParent(renderHandle_, renderPanel_.Handle.ToInt32()) != 0)
				{
                    if (ResizeRenderWindow() == true)
                    {
                        renderPanel_.Visible = true;
                        return true;
                    }
                }
			}
			renderPanel_.Visible = false;
            return false;
		}

		/// <summary>
		/// Hides the panel before giving the render window back to parentHandle_; SetParent returns
		/// the previous parent, and zero means the call failed.
		/// </summary>
		private bool RestoreRenderWindow()
		{
			renderPanel_.Visible = false;
            int setParentResult = User32.SetParent(renderHandle_, parentHandle_);
			return (0 != setParentResult);
		}

		/// <summary>
		/// Places the hidden main window so its render child's top-left corner lands at the panel
		/// origin and fills the control. For example, offsets 8 and 30 with a 640x480 control put
		/// the main window at (-8,-30) with size 648x510.
		/// </summary>
		private bool ResizeRenderWindow()
		{
            return User32.SetWindowPos(mainHandle_, User32.HWND_TOP, -widthOffset_, -heightOffset_, this.Width + widthOffset_, this.Height + heightOffset_, User32.SWP_FRAMECHANGED & User32.SWP_SHOWWINDOW);
		}

		#endregion
        #region Events

        /// <summary>
        /// Handlers run on the calling thread, which for these events is the worker.
        /// </summary>
        private void OnInitializing()
        {
            if (this.Initializing != null)
			{
                this.Initializing();
            }
        }

        private void OnInitialized()
        {
            if (this.Initialized != null)
			{
                this.Initialized();
			}
        }

        private void OnFailed(bool isCOMFailed)
        {
            if (this.Failed != null)
			{
                this.Failed(isCOMFailed);
            }
        }

        /// <summary>
        /// Called on the worker thread; the work is marshalled to the UI thread, which owns
        /// renderPanel_, before the window is embedded and the hook installed.
        /// </summary>
        private void MapViewControl_Initialized()
        {
            CrossThreadOperation.Invoke(this, delegate()
            {
                EmbedRenderWindow();
                InstallWinEventHook();
            });
        }

        /// <summary>
        /// Marshalled to the UI thread because teardown reparents windows and hides renderPanel_.
        /// </summary>
        private void MapViewControl_Failed(bool isCOMFailed)
        {
            CrossThreadOperation.Invoke(this, delegate()
            {
                DestroyApplication();
            });
        }

		/// <summary>
		/// Attached to renderPanel_, so sender is the panel while IsHandleCreated refers to this
		/// control; the render window is resized to follow size changes.
		/// </summary>
		private void MapViewControl_SizeChanged(object sender, EventArgs args)
		{
            lock (this.lock_)
            {
                if (IsReadyInternal && IsHandleCreated)
                {
                    ResizeRenderWindow();
                }
            }
		}

		/// <summary>
		/// When the panel gets a new handle, the render window is reparented into it.
		/// </summary>
		private void MapViewControl_HandleCreated(object sender, EventArgs args)
		{
            lock (this.lock_)
            {
                if (IsReadyInternal && IsHandleCreated)
                {
                    EmbedRenderWindow();
                }
            }
		}

		/// <summary>
		/// Before the panel's handle is destroyed, the render window goes back to its original
		/// parent, since Win32 destroys child windows together with their parent.
		/// </summary>
		private void MapViewControl_HandleDestroyed(object sender, EventArgs args)
		{
            lock (this.lock_)
            {
                if (IsReadyInternal)
                {
                    RestoreRenderWindow();
                }
            }
		}

		#endregion

    }

	//===============================================================================
}
