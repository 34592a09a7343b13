/*
 * Keeps the application's persistent settings in four configuration sections from
 * Common.Configuration, creating and registering any section that is missing when the object is
 * built. Recent files, the bases directory, encoding and locale names and a Base64-encoded GUI
 * layout are read and written through these sections. After the constructor subscribes to
 * ModelPool.ModelSwitched, each model switch rehooks the database open and create events. Each
 * opened or created database then updates the bases directory and the recent files list through
 * Repopulate. Changes to the bases directory and the recent list raise SettingsChanged; the
 * encoding, locale and layout setters do not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using Model.Data.Storage;

namespace GALRALIX
{
	/// <summary>
	/// Class for access to base settings.
	/// </summary>
	public class Settings
	{
        #region CreateBODY

		/// <summary>
		/// Maximum number of entries AddRecentFile keeps; a new path arriving when this many are
		/// stored pushes out the entry at index 0.
		/// </summary>
		private const int RecentFilesCount = 4;
		public event SettingsChangedEventHandler SettingsChanged;
		private RecentFiles recentFiles;
		private AppSettings settings;
		private BinarySettings binaries;
        private Encodings encodings_;

		private void OnSettingsChanged()
		{
			// calling delegate...
			if (SettingsChanged!=null)
				SettingsChanged();
		}

		/// <summary>Access to recent files list.</summary>
		public ArrayList RecentFilesList
		{ 
			get
			{
				// AddRecentFile creates this list when it is null, so a caller reading it before
				// any file was added can get null.
				return recentFiles.add;
			}
		}

        /// <summary>Encodings names for basesComponents.</summary>
        public string[] EncodingsNames
        {
            get
            {
                // A section with no stored names yields the built-in defaults, which are not
                // written back to the section.
                if (encodings_.EncodingsNames == null)
                    return new string[] {"ASCII","UTF-8"};

                return encodings_.EncodingsNames;
            }
            set
            {
                encodings_.EncodingsNames = value;
            }
        }

        /// <summary>String representation of language.</summary>
        public string[] LocalesNames
        {
            get
            {
                if (encodings_.LocaliesNames == null)
                    return new string[] { "en (English)" };

                return encodings_.LocaliesNames;
            }
            set
            {
                encodings_.LocaliesNames = value;
            }

        }
		
		/// <summary>Access to bases directory setting.</summary>
        public string BasesDirectory
        {
            get
            {
				// An absent key is returned as an empty string, so callers never get null here.
				string key = settings["bases.path"];
                if (key == null) key = String.Empty;
                return key;
            }
            set
            {
                settings["bases.path"] = value;
                OnSettingsChanged();
            }
        }

		/// <summary>
		/// Reads and writes GUI layout in config file.
		/// </summary>
		public byte[] GUILayout
		{
			get
			{
				byte[] layout = null;
				// Any failure, such as text that is not valid Base64, is swallowed and reported as
				// a null layout, the same as a missing key.
				try
				{
					string s = binaries["guilayout"];
					if (s != null)
					{
						layout = Convert.FromBase64String(s);
					}
				}
				catch 
				{
				}
				return layout;
			}
			set
			{
				string str = Convert.ToBase64String(value);
				binaries["guilayout"] = str;
			}
		}        

        #endregion

        public Settings()
		{
            // Each section is looked up by type and, when absent, created empty and added so later
            // writes have a section to go to; the four blocks below follow the same pattern.
            object section = Common.Configuration.GetSection(typeof(Encodings));
            if (section == null)
            {
                section = new Encodings();
                Common.Configuration.AddSection(section);
            }

            encodings_ = section as Encodings;           

            
			section = Common.Configuration.GetSection(typeof(RecentFiles));
			if (section==null) 
			{
				section = new RecentFiles();
				Common.Configuration.AddSection(section);
			}
			recentFiles = section as RecentFiles;

			section = Common.Configuration.GetSection(typeof(AppSettings));
			if (section==null) 
			{
				section = new AppSettings();
				Common.Configuration.AddSection(section);
			}
			settings = section as AppSettings;

			section = Common.Configuration.GetSection(typeof(BinarySettings));
			if (section==null) 
			{
				section = new BinarySettings();
				Common.Configuration.AddSection(section);
			}
			binaries = section as BinarySettings;

			// From here on every model switch goes through Common_ModelSwitched, which attaches
			// the database handlers to the current Common.Model.
			Common.ModelPool.ModelSwitched +=new ModelPool.ModelSwitchedEventHandler(Common_ModelSwitched);
		}

		private void Common_ModelSwitched(IStorageModel model)
		{			
			HookToModel();
		}

		private void HookToModel()
		{			
			// Removing the handlers before adding them keeps one subscription per model when the
			// same model is switched to more than once, so Repopulate runs once per event.
			Common.Model.DatabaseOpened -=new IStorageModel.DatabaseOpenEventHandler(Model_DatabaseOpened);
			Common.Model.DatabaseCreated -=new IStorageModel.DatabaseCreateEventHandler(Model_DatabaseCreated);
			Common.Model.DatabaseOpened +=new IStorageModel.DatabaseOpenEventHandler(Model_DatabaseOpened);
			Common.Model.DatabaseCreated +=new IStorageModel.DatabaseCreateEventHandler(Model_DatabaseCreated);
		}

		private void Model_DatabaseCreated(string filename)
		{
			Repopulate();
		}

		private void Model_DatabaseOpened(string filename)
		{
			Repopulate();
		}

		/// <summary>
		/// Gets model path from recent files list, accessing by key.
		/// </summary>
		public string GetRecentFile(string key)
		{
			return recentFiles[key];
		}

		/// <summary>
		/// Method for adding new recent model to list.
		/// </summary>
		public void AddRecentFile(string path)
		{	
			if (recentFiles.add==null) recentFiles.add = new ArrayList();

			// A path already in the list is removed and stored again, so it is not listed twice,
			// and the size limit is not checked because removing it already freed its slot.
			bool wasAdded = false;
			// checking for the last opened model among stored models:
			Add model = recentFiles.GetElement(path);
			if (model!=null)
			{			
				recentFiles.add.Remove(model);
				wasAdded = true;
			}
			if (!wasAdded)
			{
				// limit items
				int count = recentFiles.add.Count;

				// Example: with four entries stored, adding a fifth, new path drops the entry at
				// index 0 first.
				if (count >= RecentFilesCount)
				{
					recentFiles.add.Remove(recentFiles.add[0]);
				}
			}			

			// The indexer stores the path with itself as the key.
			recentFiles[path] = path;

			OnSettingsChanged();
		}        

        /// <summary>
        /// Repopulates with new values after model was switched.
        /// </summary>
        private void Repopulate()
        {
            // Each opened or created database sets the bases directory to the folder of its file
            // and records the file as recent; both steps raise SettingsChanged, so subscribers are
            // notified twice.
            BasesDirectory = Path.GetDirectoryName(Common.Model.GetPath());
            AddRecentFile(Common.Model.GetPath());
        }		
	}
}
