/*
 * Wraps a native stick plugin and a general plugin. Each holds a core pointer and a session
 * pointer that it passes to its native calls. Plugin's list properties pass a callback that
 * appends each reported item to a field list, then copy that list once the call returns. Models
 * and connections are cleared after copying, so each read queries again; features stay cached
 * until ClearFeatures, and help text is cached once it is non-empty. Dispose only zeroes the core
 * pointer and makes no native call.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
  
  /// <summary>
  /// Each method returns the native int code unchanged.
  /// </summary>
  public class StickPlugin : IDisposable
  {
    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int StickInitialize(IntPtr core, IntPtr session);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int StickAquare(IntPtr core, IntPtr session);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int StickDelete(IntPtr core, IntPtr session);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int StickDeinitialize(IntPtr core, IntPtr session);

    internal StickPlugin(IntPtr core, IntPtr sessionCore) 
    { 
      core_ = core;
      sessionCore_ = sessionCore;
    }

    /// <summary>
    /// Only calls Dispose, which itself makes no native call.
    /// </summary>
    ~StickPlugin()
    {
			Dispose();
    }

    #region Methods

    public int Initialize()
    {
			return StickInitialize(core_, sessionCore_);
    }

    public int Aquare()
    {
			return StickAquare(core_, sessionCore_);
    }

    public int Delete()
    {
			return StickDelete(core_, sessionCore_);
    }

    public int Deinitialize()
    {
			return StickDeinitialize(core_, sessionCore_);
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Later calls pass IntPtr.Zero as the core, while sessionCore_ is kept.
    /// </summary>
    public void Dispose()
    {
      if (core_ != IntPtr.Zero)
      {
        core_ = IntPtr.Zero;
      }
      GC.SuppressFinalize(this);
    }

    #endregion

    #region Fields

    private IntPtr core_ = IntPtr.Zero;
    private IntPtr sessionCore_ = IntPtr.Zero;

    #endregion
  }

  #region Plugin

  public class Plugin : IDisposable
  {

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void ModelFoundEventHandler([MarshalAs(UnmanagedType.LPWStr)] string model);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void ConnectionFoundEventHandler([MarshalAs(UnmanagedType.LPWStr)] string connection);

    /// <summary>
    /// The native side hands over a raw pointer, which OnFeatureFound wraps in a Feature together
    /// with this plugin's session.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void FeatureFoundEventHandler(IntPtr feature);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void ShowHelpEventHandler([MarshalAs(UnmanagedType.LPWStr)] string helpString);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void SelectModel(IntPtr core, int modelId);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void GetModels(IntPtr core, IntPtr session, ModelFoundEventHandler onModelFound);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void SelectConnection(IntPtr core, int connectionId);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void GetConnections(IntPtr core, IntPtr session, ConnectionFoundEventHandler onConnectionFoundFound);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void GetFeatures(IntPtr core, IntPtr session, FeatureFoundEventHandler onFeatureFoundFound);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]    
    private static extern IntPtr GetProperties(IntPtr core);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]    
    private static extern void GetHelp(IntPtr core, IntPtr session, ShowHelpEventHandler onShowHelpFoundFound);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int Connect(IntPtr plugin, IntPtr session);

    [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern void Disconnect(IntPtr core, IntPtr session);

    internal Plugin(IntPtr core, IntPtr sessionCore) 
    { 
      core_ = core;
      sessionCore_ = sessionCore;
    }

    ~Plugin()
    {
			Dispose();
    }

    #region Properties

    public string[] Models
    {
      get
      {
        // The list is read right after this call returns, so the callbacks must arrive during the
        // call.
        GetModels(core_, sessionCore_, new ModelFoundEventHandler(OnModelFound));
        string[] strings = (string[])models_.ToArray(typeof(string));
        // Clearing prevents the next read from duplicating every model.
        models_.Clear();
        return strings;
      }
    }

    public string[] Connections
    {
      get
      {
        GetConnections(core_, sessionCore_, new ConnectionFoundEventHandler(OnConnectionFound));
        string[] strings = (string[])connections_.ToArray(typeof(string));
        connections_.Clear();
        return strings;
      }
    }

    public Feature[] Features
    {
      get
      {
        // Queries only while the cache is empty, so a plugin that reports no features is queried
        // again on every read.
        if (features_.Count == 0)
        {
          GetFeatures(core_, sessionCore_, new FeatureFoundEventHandler(OnFeatureFound));
        }
        Feature[] features = (Feature[])features_.ToArray(typeof(Feature));
        return features;
      }
    }

    public Feature Properties
    {
      get
      {
        // Wraps the returned pointer in a new Feature on each read.
        return new Feature(GetProperties(core_), sessionCore_);
      }
    }

    public bool IsHelpPresent
    {
      get
      {
        // The native side is asked only while the text is empty, so a plugin with no help is
        // queried on every read.
        RecheckHelp();
        return (helpString_ != string.Empty);
      }
    }

    public string HelpMessage
    {
      get
      {
        RecheckHelp();
        return helpString_;
      }
    }

    #endregion

    #region Methods

    public void SelectModel(int modelId)
    {
			// Overload resolution sends this to the static native SelectModel, with core_ as the
			// first argument.
			SelectModel(core_, modelId);
    }

    public void SelectConnection(int connectionId)
    {
			SelectConnection(core_, connectionId);
    }

    public int Connect()
    {
			return Connect(core_, sessionCore_);
    }

    public void Disconnect()
    {
			Disconnect(core_, sessionCore_);
    }

    public void ClearFeatures()
    {
      // The next read of Features fetches the list again from native code.
      features_.Clear();
    }

    #endregion
    #region IDisposable Members

    public void Dispose()
    {
      if (core_ != IntPtr.Zero)
      {
        core_ = IntPtr.Zero;
      }
      GC.SuppressFinalize(this);
    }

    #endregion

    #region Events Handlers
    private void OnModelFound(string model)
    {
      models_.Add(model);
    }

    private void OnConnectionFound(string connection)
    {
      connections_.Add(connection);
    }

    /// <summary>
    /// Each reported pointer gets its own Feature, which shares this plugin's session.
    /// </summary>
    private void OnFeatureFound(IntPtr fearure)
    {
      Feature feature = new Feature(fearure, sessionCore_);
      features_.Add(feature);
    }

    private void OnShowHelp(string helpString)
    {
      helpString_ = helpString;
    }
    #endregion

    /// <summary>
    /// An empty string doubles as "not fetched yet" and "no help", so the two cannot be told apart.
    /// </summary>
    private void RecheckHelp()
    {
      if (helpString_ == string.Empty)
      {
        GetHelp(core_, sessionCore_, new ShowHelpEventHandler(OnShowHelp));
      }
    }

    #region Fields
    private IntPtr core_ = IntPtr.Zero;
    private IntPtr sessionCore_ = IntPtr.Zero;

    private ArrayList models_ = new ArrayList();
    private ArrayList connections_ = new ArrayList();
    private ArrayList features_ = new ArrayList();

    private string helpString_ = string.Empty;
    #endregion
  }
  #endregion
  
}
