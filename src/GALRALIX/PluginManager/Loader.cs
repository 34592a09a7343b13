/*
 * Wraps a native loader library behind a .NET object. Initialize stores the service, plugin path
 * and GUI version, then starts a background thread that calls InitializeLoader with a pinned block
 * of dongle and trial callbacks and a callback for each plugin it reports. Plugins reported as
 * loaded are kept in a list that the typed plugin properties filter. The thread's outcome sets
 * IsInitialized and raises Initialized or ErrorInitialized off the caller's thread. Stick base
 * entries are collected into a second list through GetBaseInfoList callbacks, license calls go
 * straight to the native library, and Dispose calls DeinitializeLoader.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;

namespace GALRALIX.PluginManager
{
  public partial class Loader : IDisposable
  {

    /// <summary>
    /// InitializeThreadFunction reads the result: -1 and -2 map to their own exceptions, any other
    /// negative value is fatal, and zero or above counts as success. events_ receives the address
    /// of the pinned callback struct.
    /// </summary>
    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int InitializeLoader(Version guiVersion, [MarshalAs(UnmanagedType.LPWStr)] string pluginPath, Model.Data.ServiceEnum service, PluginFoundEventHandler onPluginFound, IntPtr events_);

    /// <summary>
    /// onStickBaseFound is passed to the native side for each entry. InitializeStickPlugins passes
    /// a null filePath, while GetStickFileBaseInfo passes the caller's file.
    /// </summary>
    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void GetBaseInfoList([MarshalAs(UnmanagedType.LPWStr)] string pluginPath, [MarshalAs(UnmanagedType.LPWStr)] string filePath, StickBaseFoundEventHandler onStickBaseFound);

    /// <summary>
    /// Fills the caller's struct in place. The Registration property relies on this and allocates a
    /// new struct on each read.
    /// </summary>
    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void RegistrationLoader(ref Registration reg);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int DeinitializeLoader();

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int CheckRegistrationKeyLicense([MarshalAs(UnmanagedType.LPStr)] string name, [MarshalAs(UnmanagedType.LPStr)] string company, [MarshalAs(UnmanagedType.LPStr)] string key);

    /// <summary>
    /// SizeParamIndex=1 makes the marshaller take the array length from the second argument. Both
    /// callers pass key.GetLength(0).
    /// </summary>
    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int CheckRegistrationKeyLicenseCE([MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] byte[] key, int keyLegth);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void InstallRegistrationKeyLicense([MarshalAs(UnmanagedType.LPStr)] string name, [MarshalAs(UnmanagedType.LPStr)] string company, [MarshalAs(UnmanagedType.LPStr)] string key);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void InstallRegistrationKeyLicenseCE([MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] byte[] key, int keyLegth);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int GenerateHardwareIDFile_CE([MarshalAs(UnmanagedType.LPWStr)] string path);

    /// <summary>
    /// Carries the same message text as RegistrationFailsException, so ErrorInitialized handlers
    /// cannot tell the two apart by message.
    /// </summary>
    public class RegistartionFatalError : Exception
    {
      public RegistartionFatalError() : base("PDAConstructor.ctor.UnableLoadCore")
      {

      }
    }

    public class RegistrationFailsException : Exception
    {
      public RegistrationFailsException() : base("PDAConstructor.ctor.UnableLoadCore")
      {

      }
    }

    /// <summary>
    /// Thrown when InitializeLoader returns -2, after an attempt to start the dongle manager
    /// program.
    /// </summary>
    public class DongleFailsException : Exception
    {
      public DongleFailsException() : base("PDAConstructor.ctor.InitDongleError")
      {

      }
    }

    #region Delegates

    /// <summary>
    /// The Cdecl attribute lets instances be handed to native code as function pointers.
    /// OnPluginFound is passed this way into InitializeLoader.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void PluginFoundEventHandler(PluginInfo info);
    public event PluginFoundEventHandler PluginFound;

    public delegate void RequestDongleWaitFormEventHandler(int timerValue);
    public event RequestDongleWaitFormEventHandler RequestDongleWaitForm;

    public delegate void RequestDongleTickEventHandler(int timerValue);
    public event RequestDongleTickEventHandler RequestDongleTick;

    public delegate void RequestDongleFailEventHandler();
    public event RequestDongleFailEventHandler RequestDongleFail;

    public delegate void RequestDongleAttachedEventHandler();
    public event RequestDongleAttachedEventHandler RequestDongleAttached;

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void StickBaseFoundEventHandler(StickBaseInfo info);

    #region Initialize
    /// <summary>
    /// Returns at once and reports the result only through events. A second call starts another
    /// thread, which clears and refills the plugin list.
    /// </summary>
    public void Initialize(Model.Data.ServiceEnum service, string pluginPath, System.Version guiVersion)
    {
      service_ = service;
      pluginPath_ = pluginPath;
      guiVersion_ = guiVersion;
      Thread initializeThread = new Thread(new ThreadStart(InitializeThreadFunction));
      initializeThread.Start();
    }
    #endregion

    #region InitializeStickPlugins
    /// <summary>
    /// Clearing first means the stick base list holds only entries from these plugins. Each entry
    /// is appended through OnStickBaseFound, so an empty array leaves the list empty.
    /// </summary>
    public void InitializeStickPlugins(PluginInfo[] infos)
    {
      stickBaseInfos_.Clear();
      foreach (PluginInfo info in infos)
      {
        GetBaseInfoList(info.Path, null, new StickBaseFoundEventHandler(OnStickBaseFound));
      }
    }
    #endregion

    #region Deinitialize
    public void Deinitialize()
    {
      // Any non-zero result is failure. Dispose and the finalizer both call this; the finalizer
      // drops the exception.
      if (DeinitializeLoader() != 0)
      {
        throw new Exception("Unable deinit loader");
      }
    }
    #endregion

    #region CheckKeyLicense
    public bool CheckKeyLicense(KeyLicenseInfo licenseInfo)
    {
      // The native result is an int; any non-zero value is read as a valid license.
      return (CheckRegistrationKeyLicense(licenseInfo.Name, licenseInfo.Company, licenseInfo.ActivationKey) != 0);
    }

    public bool CheckKeyLicenseCE(byte[] key)
    {
      // A null key throws NullReferenceException from GetLength before the native call.
      return CheckRegistrationKeyLicenseCE(key, key.GetLength(0)) != 0;
    }

    public void InstallKeyLicense(KeyLicenseInfo licenseInfo)
    {
      InstallRegistrationKeyLicense(licenseInfo.Name, licenseInfo.Company, licenseInfo.ActivationKey);
    }

    public void InstallKeyLicenseCE(byte[] key)
    {
      InstallRegistrationKeyLicenseCE(key, key.GetLength(0));
    }

    /// <summary>
    /// Returns true when the native call returns non-zero.
    /// </summary>
    public bool GenerateHardwareID_CE(string path)
    {
      return GenerateHardwareIDFile_CE(path) != 0;
    }
    #endregion
          
    #region GetStickFileBaseInfo
    public void GetStickFileBaseInfo(string pluginPath, string filePath, StickBaseFoundEventHandler onStickBaseFound)
    {
      GetBaseInfoList(pluginPath, filePath, onStickBaseFound);
    }
    #endregion

    
    #endregion //Delegates

    #region Events
    public event InitializedEventHandler Initialized;
    public delegate void InitializedEventHandler();

    public event ErrorInitializedEventHandler ErrorInitialized;
    public delegate void ErrorInitializedEventHandler(string errorMessage);

    public event TrialStateEventHandler TrialState;
    public delegate void TrialStateEventHandler(int days, int execs, int regInfo, int regState, int trialState, string hid, string name, string company);

    public event DongleTrialStateEventHandler DongleTrialState;
    public delegate void DongleTrialStateEventHandler(int days, int execs, int licenseDays, int regInfo, int regState, int trialState, string hid, string name, string company);

    #endregion //Events

    #region Fields
    /// <summary>
    /// Written only by OnPluginFound on the initialization thread and read by GetPluginInfo.
    /// </summary>
    private ArrayList pluginsInfos_ = new ArrayList();
    private ArrayList stickBaseInfos_ = new ArrayList();
    private ArrayList importPluginsInfos_ = new ArrayList();

    private bool isInitialized_;

    private string pluginPath_ = string.Empty;
    private System.Version guiVersion_ = new System.Version();

    private LoaderInterop loaderInterop_;
    private Model.Data.ServiceEnum service_;
    #endregion // Fields

    #region Constructor/Destructor

    /// <summary>
    /// Builds the interop delegates at construction, so the callback struct is ready before
    /// Initialize runs.
    /// </summary>
    public Loader()
    {
      InitLoaderProcessEvents();
    }

    /// <summary>
    /// An exception escaping a finalizer would end the process, so failures from Deinitialize are
    /// caught here.
    /// </summary>
    ~Loader()
    {
      try
      {
        Dispose();
      }
      catch (Exception)
      {
      }
    }

    #endregion // Constructor/Destructor

    #region Properties

    public bool IsInitialized
    {
      get
      {
        return isInitialized_;
      }
    }

    public PluginInfo[] AcquisitionPlugins
    {
      get
      {
        return GetPluginInfo(Model.Data.PluginType.ACQUISITION);
      }
    }

    public PluginInfo[] CSIPlugins
    {
      get
      {
        return GetPluginInfo(Model.Data.PluginType.CSI);
      }
    }

    public PluginInfo[] ImportPlugins
    {
      get
      {
        return GetPluginInfo(Model.Data.PluginType.IMAGE);
      }
    }

    public PluginInfo[] SimClonerPlugins
    {
      get
      {
        return GetPluginInfo(Model.Data.PluginType.SIMCLONER);
      }
    }

    public StickBaseInfo[] StickBaseInfo
    {
      get
      {
        // Returns a typed copy; later appends do not change an array already handed out.
        return (StickBaseInfo[])stickBaseInfos_.ToArray(typeof(StickBaseInfo));
      }
    }

    public Registration Registration
    {
      get
      {
        var registration = new Registration();
        RegistrationLoader(ref registration);
        return registration;
      }
    }

    #endregion // Properties

    #region Methods

    private void InitLoaderProcessEvents()
    {
      // The delegates live in a field of this object, so they stay reachable as long as the Loader
      // does and the garbage collector cannot reclaim them while native code holds their pointers.
      loaderInterop_ = new LoaderInterop();
      loaderInterop_.loaderInteropDelegates_.RequestDongleWaitForm = new LoaderInterop.LoaderInteropDelegates.RequestDongleWaitFormEventHandler(OnRequestDongleWaitForm);
      loaderInterop_.loaderInteropDelegates_.RequestDongleTick = new LoaderInterop.LoaderInteropDelegates.RequestDongleTickEventHandler(OnRequestDongleTick);
      loaderInterop_.loaderInteropDelegates_.RequestDongleFail = new LoaderInterop.LoaderInteropDelegates.RequestDongleFailEventHandler(OnRequestDongleFail);
      loaderInterop_.loaderInteropDelegates_.RequestDongleAttached = new LoaderInterop.LoaderInteropDelegates.RequestDongleAttachedEventHandler(OnRequestDongleAttached);
      loaderInterop_.loaderInteropDelegates_.RequestTrialState = new LoaderInterop.LoaderInteropDelegates.RequestTrialStateEventHandler(OnRequestTrialState);
      loaderInterop_.loaderInteropDelegates_.RequestDongleTrialState = new LoaderInterop.LoaderInteropDelegates.RequestDongleTrialStateEventHandler(OnRequestDongleTrialState);
    }

    private void InitializeThreadFunction()
    {
      try
      {
        pluginsInfos_.Clear();

        var registrationResult = -1;
  
        try
        {
          var events = loaderInterop_.GetStructForMarshal();
          // Pinning keeps the struct's address fixed while InitializeLoader uses the pointer. The
          // handle is freed once the call returns.
          var handleIntPtr = System.Runtime.InteropServices.GCHandle.Alloc(events, System.Runtime.InteropServices.GCHandleType.Pinned);
          var ptrIntPtr = handleIntPtr.AddrOfPinnedObject();
          registrationResult = InitializeLoader(new Version(guiVersion_), pluginPath_, service_, new PluginFoundEventHandler(OnPluginFound), ptrIntPtr);
          handleIntPtr.Free();
        }
        catch (Exception)
        {
          // Any exception in the block above becomes this fatal error, including a missing DLL or
          // entry point.
          throw new RegistartionFatalError();
        }


        if (registrationResult == -1)
        {
          throw new RegistrationFailsException();
        }

        // The folder is read from the "Path" registry value and the file name is appended with no
        // separator, so the stored path must end with one. If the key is missing, GetValue returns
        // null and the path is just the file name. Failures to start the program are ignored, and
        // DongleFailsException is thrown either way.
        if (registrationResult == -2)
        {
          try
          {
            var dongleFolder = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Zenvador Corporation\\Dongle Manager", "Path", string.Empty) as string;
            var exePath = dongleFolder + "DongleManager.exe";
            System.Diagnostics.Process.Start(exePath);
          }
          catch (Exception){}
          throw new DongleFailsException();
        }

        // registration failed
        if (registrationResult < 0)
        {
          // Catches negative results other than -1 and -2, for example -3.
          throw new RegistartionFatalError();
        }
      }
      catch (Exception ex)
      {
        // All failure paths end here, and handlers receive only the exception's message.
        isInitialized_ = false;
        OnErrorInitialized(ex.Message);
        return;
      }

      // Reached only when the native result is zero or positive.
      isInitialized_ = true;
      OnInitialized();
    }

    /// <summary>
    /// Scans all plugins in discovery order and returns a new array on each call. The array is
    /// empty if no plugin has that type.
    /// </summary>
    private PluginInfo[] GetPluginInfo(Model.Data.PluginType type)
    {
      var localArray = new ArrayList();
      
      foreach (PluginInfo info in pluginsInfos_)
      {
        if (type == info.Type)
        {
          localArray.Add(info);
        }
      }

      return (PluginInfo[]) localArray.ToArray(typeof(PluginInfo));
    }

    /// <summary>
    /// When PluginFound has no subscribers, the plugin is not stored either, so every typed plugin
    /// property stays empty.
    /// </summary>
    private void OnPluginFound(PluginInfo info)
    {
      if (PluginFound != null)
      {
        PluginFound(info);

        //gui expects only loaded connections
        if (info.Loaded != 0)
          pluginsInfos_.Add(info);
      }
    }

    /// <summary>
    /// Handlers run on whatever thread the native library calls from. The null check skips the call
    /// when no one has subscribed.
    /// </summary>
    private void OnRequestDongleWaitForm(int timerValue)
    {
      if (RequestDongleWaitForm != null)
      {
        RequestDongleWaitForm(timerValue);
      }
    }

    private void OnRequestDongleTick(int timerValue)
    {
      if (RequestDongleTick != null)
      {
        RequestDongleTick(timerValue);
      }
    }

    private void OnRequestDongleFail()
    {
      if (RequestDongleFail != null)
      {
        RequestDongleFail();
      }
    }

    private void OnRequestDongleAttached()
    {
      if (RequestDongleAttached != null)
      {
        RequestDongleAttached();
      }
    }

    private void OnRequestTrialState(int days, int execs, int regInfo, int regState, int trialState, string hid, string name, string company)
    {
      if (TrialState != null)
      {
        TrialState(days, execs, regInfo, regState, trialState, hid, name, company);
      }
    }

    private void OnRequestDongleTrialState(int days, int execs, int licenseDays, int regInfo, int regState, int trialState, string hid, string name, string company)
    {
      if (DongleTrialState != null)
      {
        DongleTrialState(days, execs, licenseDays, regInfo, regState, trialState, hid, name, company);
      }
    }

    /// <summary>
    /// Appends every entry it receives with no duplicate check. InitializeStickPlugins is the only
    /// caller that clears the list first.
    /// </summary>
    private void OnStickBaseFound(StickBaseInfo info)
    {
      stickBaseInfos_.Add(info);
    }

    private void OnInitialized()
    {
      if (Initialized != null)
      {
        Initialized();
      }
    }

    private void OnErrorInitialized(string message)
    {
      if (ErrorInitialized != null)
      {
        ErrorInitialized(message);
      }
    }

    /// <summary>
    /// If Deinitialize throws, SuppressFinalize is skipped, and the finalizer will call
    /// Deinitialize again.
    /// </summary>
    public void Dispose()
    {
      Deinitialize();
      GC.SuppressFinalize(this);
    }

    #endregion
  }
}
