/*
 * Holds the user options of the program and moves them between an AppSettings configuration
 * section and memory. The default constructor reads each key and keeps the field default when a
 * key is missing. The copy constructor first does the same read, then takes every value from
 * another instance, deep-copying the plugin, report and case holders, and writes the result back
 * into the section. Save writes the section and persists the configuration, and Refresh raises the
 * Changed events of the three holders. Plugins tracks a selected index into its PluginsCollection,
 * and Plugin turns loader information into display strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using GALRALIX.PluginManager;

namespace GALRALIX.OptionsComponents
{
	public class Options
	{
		/// <summary>
		/// Signature of the Changed events that the Plugins and Reports holders raise when their
		/// path is set or Refresh is called.
		/// </summary>
		public delegate void ChangedEvent();
		
		private Language _language;
		/// <summary>
		/// These initializers are the values kept when the matching configuration key is absent.
		/// </summary>
		private bool _serialLog		= true;
		private bool _pluginLog		= false;
		private bool _autoSorting	= true;
		private bool _deepSorter	= false;
		private Color _searchColor	= Color.Yellow;
		private bool _openReport	= true;
		private Reports _reports	= new Reports();
		private Plugins _plugins	= new Plugins();
		private Cases _cases		= new Cases();
        private bool _doNotShowWelcomePage;

		public Options() {

			// The section is created and registered when missing, so a first run starts from the
			// field defaults.
			object section = Common.Configuration.GetSection(typeof(AppSettings));
			if (section==null) 
			{
				section = new AppSettings();
				Common.Configuration.AddSection(section);
			}
			AppSettings settings = (AppSettings)section;

			// Setting a holder's Path also raises its Changed event, which for the freshly created
			// plugin and report holders has no subscribers yet.
			string path = settings["plugins.path"];
			if (path != null)
				_plugins.Path = path;

			path = settings["reports.path"];
			if (path != null)
				_reports.Path = path;
            
			path = settings["cases.path"];
			if (path != null)
				_cases.Path = path;

			string langStr = settings["language"];
			// Only "RU" and "EN" are recognized; anything else leaves the language at its default
			// enum value.
			if ("RU" == langStr)
				_language = Language.Russian;
			if ("EN" == langStr)
				_language = Language.English;

		
			// Convert.ToBoolean accepts "True" or "False" in any letter case, which is what
			// bool.ToString writes in AddSettings; other text throws a FormatException out of the
			// constructor.
			string nValue = settings["logs.serialLog"];
			if (nValue != null)
			{
				_serialLog = Convert.ToBoolean(nValue);
			}
			string nValue1 = settings["logs.pluginLog"];
			if (nValue1 != null)
			{
				_pluginLog = Convert.ToBoolean(nValue1);
			}

			string nValue2 = settings["autoSorting"];
			if (nValue2!=null)
			{
				_autoSorting = Convert.ToBoolean(nValue2);
			}

			string nValue3 = settings["searchColor"];
			if (nValue3!=null)
			{
				// The colour is kept as the decimal string of its 32-bit ARGB value; AddSettings
				// writes it with ToArgb and this line rebuilds it with FromArgb.
				_searchColor = Color.FromArgb(Convert.ToInt32(nValue3));
			}

			string nValue4 = settings["openReport"];
			if (nValue4!=null)
			{
				_openReport = Convert.ToBoolean(nValue4);
			}
			string deepSorter = settings["useDeepSorter"];
			if (deepSorter!=null)
			{
				_deepSorter = Convert.ToBoolean(deepSorter);
			}

			string warningValue = settings["doNotShowWelcomePageOnStartup"];
			if (warningValue != null)
			{
				_doNotShowWelcomePage = Convert.ToBoolean(warningValue);
			}
		}

		/// <summary>
		/// Running this() first reads the section, then every field below is overwritten from the
		/// source instance, so the stored values serve only as a starting point.
		/// </summary>
		public Options(Options options) : this()	
		{
			// New holder instances keep the copy's paths and plugin list separate from the source,
			// while the Plugin objects themselves are shared.
			_plugins		= new Plugins(options._plugins);
			_reports		= new Reports(options._reports);
			_cases			= new Cases(options._cases);
			_language		= options._language;
			// Copying through the properties applies the DefaultConfiguration overrides, so in
			// that mode the copy gets true for both logs and false for DeepSorter, and the getters
			// set the source's fields the same way.
			_serialLog		= options.SerialLog;
			_pluginLog		= options.PluginLog;
			_autoSorting	= options.AutoSorting;
			_searchColor	= options.SearchColor;
			_openReport		= options.OpenReport;
			_deepSorter		= options.DeepSorter;
			_doNotShowWelcomePage = options.DoNotShowWelcomePage;

			// Put options into the settings section
			AppSettings settings = null;
			// This writes to the in-memory section only; nothing reaches disk until Save calls
			// SaveConfiguration.
			AddSettings(out settings);
		}
		
		public Cases Cases
		{
			get { return _cases; }
		}
		
		public Reports Reports {
			get { return _reports; }
		}

		public Plugins Plugins {
			get { return _plugins; }
		}

		public Language Language
		{
			get	{ return _language;	}
			set { _language = value; }
		}

		public bool SerialLog
		{
			get 
			{
				// The forced value is stored in the field, so it stays even if
				// DefaultConfiguration is later turned off, and it is the value AddSettings
				// writes.
				if (Common.Manager.DefaultConfiguration)
					_serialLog = true;
				return _serialLog;
			}
			set { _serialLog = value; }
		}

		public bool PluginLog
		{
			get 
			{
				if (Common.Manager.DefaultConfiguration)
					_pluginLog = true;
				return _pluginLog;
			}
			set { _pluginLog = value; }
		}

		public bool AutoSorting
		{
			get { return _autoSorting; }
			set	{ _autoSorting = value;	}
		}

		public Color SearchColor {
			get { return _searchColor; }
			set	{ _searchColor = value;	}
		}

		public bool OpenReport
		{
			get { return _openReport; }
			set	{ _openReport = value; }
		}

		public bool DeepSorter
		{
			get
			{
				// In the default configuration the deep sorter is always reported as off, and the
				// field is cleared the same way.
				if (Common.Manager.DefaultConfiguration)
					_deepSorter = false;
				return _deepSorter;
			}
			set { _deepSorter = value; }
		}

        /// <summary>
        /// Реагирует на флаг, сохраненный в конфигурационном файле.
        /// Посредством этого флага отображается (или не отображается)
        /// окно-визард при запуске программы.
        /// </summary>
        public bool DoNotShowWelcomePage
        {
            get { return _doNotShowWelcomePage;  }
            set { _doNotShowWelcomePage = value; }
        }

		public void Save() 
		{ 
			// Only the search colour is pushed into the program-wide Common.Options at once; the
			// other values are only written to the configuration.
			Common.Options.SearchColor = _searchColor;
			// The section still holds the values of the copy's creation: write this copy's ones.
			AppSettings settings = null;
			AddSettings(out settings);
			Common.Configuration.SaveConfiguration();
		}

		public void Refresh() {
			_plugins.Refresh();
			_reports.Refresh();
			_cases.Refresh();
		}

		/// <summary>
		/// Writes the raw fields, not the properties, so the DefaultConfiguration overrides are
		/// stored only if a getter has already run; the section is created when missing, as in the
		/// constructor.
		/// </summary>
		private void AddSettings(out AppSettings settings)
		{	
			settings = Common.Configuration.GetSection(typeof(AppSettings)) as AppSettings;			
			if (settings==null) 
			{
				settings = new AppSettings();
				Common.Configuration.AddSection(settings);
			}
			settings["plugins.path"]			= _plugins.Path;
			settings["cases.path"]				= _cases.Path;
			settings["reports.path"]			= _reports.Path;
			settings["language"]				= _language.ToString();
			settings["logs.serialLog"]			= _serialLog.ToString();
			settings["logs.pluginLog"]			= _pluginLog.ToString();
			settings["autoSorting"]				= _autoSorting.ToString();
			settings["searchColor"]				= Convert.ToString(_searchColor.ToArgb());
			settings["openReport"]				= _openReport.ToString();
			settings["useDeepSorter"]			= _deepSorter.ToString();
			settings["doNotShowWelcomePageOnStartup"] = _doNotShowWelcomePage.ToString();
		}

		/// <summary>
		/// Default locations are folders under the program's startup directory, computed once when
		/// the class is first used.
		/// </summary>
		internal static string DefaultPluginsPath	= System.IO.Path.Combine(Application.StartupPath, "Plugins");
		internal static string DefaultReportsPath	= System.IO.Path.Combine(Application.StartupPath, "Schemes");		
		internal static string DefaultCasesPath		= System.IO.Path.Combine(Application.StartupPath, "Cases");
	}

	public class Plugins {

		internal Plugins() {
		}

		internal Plugins(Plugins plugins) {
			_path		= plugins._path;
			_plugins	= new PluginsCollection(plugins._plugins);
		}

		public string Path {
			get { return _path; }
			// Every assignment raises Changed, even when the value is the same.
			set { _path = value; Refresh(); }
		}
		
		public PluginsCollection PluginItems {
			get { return _plugins; }
		}
		
		public Plugin SelectedPluginItem {
			get {
				Plugin selected = null;
				// The range check also yields null when the collection has shrunk below a
				// previously selected index.
				if (_selected >= 0 && _selected < _plugins.Count) {
					selected = _plugins[_selected];
				}
				return selected;
			}
		}

		#region Changed
		public event Options.ChangedEvent Changed;

		internal void Refresh() {
			if (Changed != null) {
				Changed();
			}
		}
		#endregion

		#region Selected
		public delegate void SelectedEvent(Plugin plugin);
		public event SelectedEvent Selected;

		protected virtual void OnSelected(Plugin plugin) {
			if (Selected != null) {
				Selected(plugin);
			}
		}
		#endregion

		/// <summary>
		/// An index outside 0..Count-1 clears the selection; Selected is raised in either case,
		/// with null when nothing is selected.
		/// </summary>
		public void Select(int index) {
			_selected = -1;
			if (index >= 0 && index < _plugins.Count) {
				_selected = index;
			}
			OnSelected(SelectedPluginItem);
		}

		/// <summary>
		/// A plugin not in the collection clears the selection; matching uses List.Contains and
		/// IndexOf, and Plugin does not override Equals, so the same instance must be passed.
		/// </summary>
		public void Select(Plugin plugin) {
			_selected = -1;
			if (_plugins.Contains(plugin)) {
				_selected = _plugins.IndexOf(plugin);
			}
			OnSelected(SelectedPluginItem);
		}

		private string				_path	= Options.DefaultPluginsPath;
		private PluginsCollection	_plugins= new PluginsCollection();
		/// <summary>
		/// -1 means no plugin is selected.
		/// </summary>
		private int					_selected = -1;

	}

	public class PluginsCollection : System.Collections.CollectionBase
	{
		internal PluginsCollection() {
		}

		/// <summary>
		/// Elements are copied as references from any sequence; the indexer returns null for an
		/// element that is not a Plugin.
		/// </summary>
		internal PluginsCollection(System.Collections.IEnumerable rows) {
			foreach (object obj in rows) {
				List.Add(obj);
			}
		}

		public Plugin this[int index]
		{
			get { return List[index] as Plugin; }
		}

		public int Add(Plugin plugin)
		{
			return List.Add(plugin);
		}

		public void Remove(Plugin plugin)
		{
			List.Remove(plugin);
		}

		public bool Contains(Plugin plugin)
		{
			return List.Contains(plugin);
		}

		public int IndexOf(Plugin plugin)
		{
			return List.IndexOf(plugin);
		}
	}

	public class Plugin {

		public Plugin(GALRALIX.PluginManager.PluginInfo information) {
			// The loader reports success with Loaded equal to 1; any other value is treated as not
			// loaded.
			initialized_ = information.Loaded == 1;
			name_ = information.Path;
			// An existing file is shown by its file name alone, while a path that does not exist
			// on disk is kept in full.
			if (System.IO.File.Exists(name_)) {
				System.IO.FileInfo fileInfo = new System.IO.FileInfo(name_);
				name_ = fileInfo.Name;
			}
			if (initialized_)
			{
				// Plugin Loaded...

				// Strings
				status_ = string.Format(GALRALIX.Common.ResourceManager.GetString("AdvancedPluginForm.labePluginStatus.Text.Action")+"\n\n",  GALRALIX.Common.ResourceManager.GetString("Plugin.Action.Initialization") );
				// Status is two resource format strings, each followed by a blank line, filled
				// with the action and the success text; the loader's description goes to Info.
				status_ += string.Format(GALRALIX.Common.ResourceManager.GetString("AdvancedPluginForm.labePluginStatus.Text.Description")+"\n\n", GALRALIX.Common.ResourceManager.GetString("Plugin.Error.Success") );
				info_ = information.Description;
			}
			else
			{				
				// Plugin Not Loaded...
				status_ = string.Format(GALRALIX.Common.ResourceManager.GetString("AdvancedPluginForm.labePluginStatus.Text.Action")+"\n\n",  GALRALIX.Common.ResourceManager.GetString("Plugin.Action.Initialization") );
				// For a failed load the loader's description is placed in Status and Info stays
				// empty.
				status_ += string.Format(GALRALIX.Common.ResourceManager.GetString("AdvancedPluginForm.labePluginStatus.Text.Description")+"\n\n", information.Description );					
			}
		}

		public string Name {
			get { return name_; }
		}
		
		public string Info {
			get { return info_; }
		}
		
		public string Status {
			get { return status_; }
		}

		public bool Initialized {
			get { return initialized_; }
		}

		private bool	initialized_;
		private string	name_		= string.Empty;
		private string	info_		= string.Empty;
		private string	status_		= string.Empty;
	}
}
