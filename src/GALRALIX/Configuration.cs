/*
 * Stores the application's settings as an XML file named after the application with a ".csconfig"
 * suffix, holding a mixed list of section objects in Items. The constructor that takes an
 * application name writes a default file when none exists and records on Common.Manager whether
 * defaults are in use; LoadConfiguration then replaces Items with what the file holds. Sections
 * are found by exact runtime type and added by appending. The keyed section classes search their
 * lists linearly, and their setters update the first match or append a new entry. Errors while
 * loading or saving go to Trace and are swallowed.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Xml.Serialization;
using Utils;
using System.Windows.Forms;

namespace GALRALIX
{
	[XmlRoot("configuration", Namespace="", IsNullable=false)]
	public class Configuration
	{
		/// <summary>
		/// The stacked XmlElement attributes let one ArrayList hold several section types. Each
		/// item is written under the element name mapped to its runtime type, and on reading, the
		/// element name picks the type to create. An item of any unlisted type makes the serializer
		/// throw, which SaveConfigurationTo catches and traces.
		/// </summary>
		[XmlElement("binarySettings", typeof(GALRALIX.BinarySettings))]
		[XmlElement("recentFiles", typeof(GALRALIX.RecentFiles))]
		[XmlElement("encodings", typeof(GALRALIX.Encodings))]
		[XmlElement("caseInfoSettings", typeof(GALRALIX.CaseInfoSettings))]	
		[XmlElement("configSections", typeof(GALRALIX.ConfigSections))]	
		[XmlElement("appSettings", typeof(GALRALIX.AppSettings))]

		public ArrayList Items;
		/// <summary>
		/// Only the application-name constructor sets this, so after the parameterless constructor
		/// it is null, and ApplicationName, LoadConfiguration and SaveConfiguration fail until it
		/// is assigned.
		/// </summary>
		[XmlIgnore] public string configFileName;

		[XmlIgnore] public XmlNodeEventHandler				UnknownNode;
		[XmlIgnore] public XmlElementEventHandler			UnknownElement;
		[XmlIgnore] public XmlAttributeEventHandler			UnknownAttribute;

		[XmlIgnore]
		public string ConfigurationFileName
		{
			get
			{
				return configFileName;
			}
		}

		[XmlIgnore]
		public string ApplicationName
		{
			get
			{
				// Takes the text between the last backslash and the last dot. For example,
				// "C:\apps\Tool.csconfig" gives a begin of 8 and an end of 12, which yields
				// "Tool". With no backslash, LastIndexOf returns -1, so the begin is 0.
				int indexBegin = configFileName.LastIndexOf('\\') + 1;
				int indexEnd = configFileName.LastIndexOf('.');
				// If there is no dot after the last backslash, as in "dir.x\Tool", the end would
				// come before the begin, so the rest of the string is taken instead.
				if( indexEnd < indexBegin ) indexEnd = configFileName.Length;
				return configFileName.Substring(indexBegin, indexEnd - indexBegin);
			}
		}


		public Configuration()
		{
		

		}

        /// <summary>
        /// A relative appName resolves against the current working directory.
        /// </summary>
        public Configuration( string appName )
        {
            configFileName = appName + ".csconfig";
            // When the file is missing, the current object, whose Items is still null, is written
            // out so that a file exists, and the manager is told that defaults are in use.
            if( !((new FileInfo(configFileName)).Exists) )
            {
                Common.Manager.DefaultConfiguration = true;
                SaveConfigurationTo(configFileName);
            }
            else
            {
                Common.Manager.DefaultConfiguration = false;
            }
        }

		/// <summary>
		/// Only Items is copied from the deserialized object, so configFileName and the handlers
		/// stay as they are. If reading fails, Items keeps its previous value.
		/// </summary>
		public void LoadConfiguration()
		{
			try
			{
				Serializer	readSerializer	= new Utils.Serializer(typeof(Configuration));
				FileStream	reader			= new FileStream(configFileName, FileMode.Open, FileAccess.Read);

				Configuration		Tmp		= (Configuration)readSerializer.Deserialize(reader);
				this.Items					= Tmp.Items;

				reader.Close();
			}
			catch(Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}


		}

		/// <summary>
		/// The StreamWriter overwrites any existing file. This method leaves the
		/// DefaultConfiguration flag alone.
		/// </summary>
		public void SaveConfigurationTo(string filename)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Configuration));

				TextWriter writer = new StreamWriter(filename);

				serializer.Serialize(writer, this);

				writer.Close();
			}
			catch(Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
		}

		public void SaveConfiguration()
		{
			// The flag below is cleared even when the write failed, because SaveConfigurationTo
			// swallows its errors.
			SaveConfigurationTo(configFileName);
			Common.Manager.DefaultConfiguration = false;

		}


		/// <summary>
		/// Returns the first item whose runtime type equals the given type exactly, or null when
		/// Items is null or no item matches. Subclasses do not match: RecentFiles derives from
		/// AppSettings, so GetSection(typeof(AppSettings)) skips a RecentFiles item.
		/// </summary>
		public object GetSection(Type type)
		{
			object ret = null;
			int i=0;
			if (Items != null)
			{

				while (i < Items.Count && Items[i].GetType()!= type)
				{
					i++;
				}

				if (i < Items.Count)
				{
					ret = Items[i];
				}
			}

			return ret;
		}

		/// <summary>
		/// No duplicate check is made. A second section of the same type is appended after the
		/// first, and GetSection keeps returning the earlier one.
		/// </summary>
		public void AddSection(object section)
		{
			if (Items == null)
			{
				Items = new ArrayList();
			}

			Items.Add(section);
		}


	}




	
	/// <summary>
	/// Mirrors the nesting of configSections; SectionGroup contains itself recursively, so groups
	/// can nest to any depth.
	/// </summary>
	public class ConfigSections
	{
		[XmlElement("section", typeof(Section))]
		public ArrayList section;

		[XmlElement("sectionGroup", typeof(SectionGroup))]
		public ArrayList sectionGroup;
	}


	#region ConfigSection

	public class Section
	{
		[XmlAttribute] public string name;
		[XmlAttribute] public string type;
		[XmlAttribute] public string allowLocation;
		[XmlAttribute] public string allowDefinition;
	}
	
	public class SectionGroup
	{
		[XmlAttribute] public string name;
		[XmlElement("section", typeof(Section))] 
		public ArrayList section;

		[XmlElement("sectionGroup", typeof(SectionGroup))] 
		public ArrayList sectionGroup;
	}
	#endregion


	#region AppSettings serializable class

	public class IndexedValue
	{
		[XmlAttribute] public string index;
		[XmlAttribute] public string value;

	}

	/// <summary>
	/// Add is shared by appSettings, recent files and case items. Every attribute is an optional
	/// string, and the serializer omits any attribute that is null.
	/// </summary>
	public class Add
	{
		[XmlAttribute] public string key;

		[XmlAttribute] public string name;

		[XmlAttribute] public string value;

		[XmlAttribute] public string type;

		[XmlAttribute] public string prefix;

		[XmlAttribute] public string address;

		[XmlAttribute] public string maxconnection;


		/// <summary>
		/// Because this is created eagerly, the serializer writes an empty ComboBoxItem child for
		/// every Add, even when none of its attributes is set.
		/// </summary>
		[XmlElement("ComboBoxItem", typeof(GALRALIX.IndexedValue))] 
		public IndexedValue indexedValue = new IndexedValue();


	}

	public class BinaryAdd
	{
		[XmlAttribute] public string key;

		/// <summary>
		/// Unlike Add, the value here is written as a child element rather than an attribute.
		/// </summary>
		[XmlElement] public string value;

	}

	public class AppSettings
	{
		#region Private members

		#endregion

		#region Public members
		[XmlElement("add", typeof(GALRALIX.Add))]
		public ArrayList add;

		/// <summary>
		/// The getter returns the value of the first Add whose key equals Key, using ordinal,
		/// case-sensitive matching. It returns null both when the key is absent and when the key's
		/// value is null. The setter updates that entry or appends a new one.
		/// </summary>
		[XmlIgnore]
		public string this[string Key]
		{
			get
			{
				if (add == null || add.Count == 0)
				{
					return null;
				}

				int i = 0;

				while (i < add.Count && ((Add)add[i]).key != Key)
				{
					i++;
				}

				if (i >= add.Count)
				{ 
					return null;
				}

				return ((Add)add[i]).value;
			}
			set
			{
				int i = 0;

				// The null guard lets the loop run when the list is missing. In that case i stays
				// at 0, the list is created, and 0 equals Count, so a new entry is appended.
				while (add!= null && i < add.Count && ((Add)add[i]).key != Key)
				{
					i++;
				}

				if (add == null)
				{ add = new ArrayList();}

				// Reaching Count means no key matched. For example, with keys "a" and "b", setting
				// "c" ends the loop at i = 2, appends a new Add, and leaves i at 2.
				if (i == add.Count)
				{
					Add tmp = new Add();

					tmp.key = Key;

					add.Add(tmp);
					i = add.Count-1;
				}

				((Add)add[i]).value = value;
			}
		}
		#endregion

		#region Constructor/Destructor
		#endregion
	}
	#endregion


	#region CaseInfoSettings serializable class
	/// <summary>
	/// A node in a tree of combo-box data. Nested CaseItems are serialized as DependedComboBox
	/// elements. The lists start empty so callers can add to them without null checks, although the
	/// setters accept null.
	/// </summary>
	public class CaseItem
	{
		#region Private members

		private ArrayList adds = new ArrayList();

		private ArrayList caseItems = new ArrayList();

		private ArrayList indexedValues = new ArrayList();

		private string key = string.Empty;
		#endregion

		#region Public members
		[XmlAttribute]     
		public string Key
		{
			set
			{
				key = value;
			}
			get
			{
				return key;
			}
		}

		[XmlElement("Add", typeof(GALRALIX.Add))] 
		public ArrayList Adds
		{
			get
			{
				return adds;
			}
			set
			{
				adds = value;
			}
		}

		[XmlElement("DependedComboBox", typeof(GALRALIX.CaseItem))]
		public ArrayList CaseItems
		{
			get
			{
				return caseItems;
			}
			set
			{
				caseItems = value;
			}
		}

		[XmlElement("ComboBoxItem", typeof(GALRALIX.IndexedValue))]
		public ArrayList IndexedValues
		{
			get
			{
				return indexedValues;
			}
			set
			{
				indexedValues = value;
			}
		}
		#endregion

		#region Constructor/Destructor
		#endregion
	}
 

	public class CaseInfoSettings
	{
		#region Private members
		#endregion

		#region Public members
		[XmlElement("MainComboBox", typeof(GALRALIX.CaseItem))] 
		public ArrayList caseItems = new ArrayList();

		/// <summary>
		/// The getter returns the first item whose Key matches, or null. The setter overwrites
		/// value.Key with the index key, then replaces the first item that has that key or appends.
		/// A null value throws when Key is assigned.
		/// </summary>
		[XmlIgnore]
		public CaseItem this[string Key]
		{
			get
			{
				foreach (CaseItem item in caseItems)
				{
					if (item.Key == Key)
					{
						return item;
					}
				}

				return null;

			}
			set
			{
				value.Key = Key;

				for (int i= 0; i < caseItems.Count; i++)
				{
					if (((CaseItem)caseItems[i]).Key == value.Key)
					{
						caseItems[i] = value;

						return;
					}				
				}

				caseItems.Add (value);
			}
		}
	

		#endregion

		#region Constructor/Destructor
		#endregion
	}
	#endregion


	#region module serializable class
	
	public class Module
	{
		
		#region Private members
		#endregion

		#region Public members
		[XmlAttribute] public string type;
		#endregion

		#region Constructor/Destructor
		#endregion

	}
	#endregion


	#region RecentFiles serializable class
	public class RecentFiles : AppSettings
	{
		#region Private members
		#endregion
		#region Public members

		/// <summary>
		/// Returns the whole matching Add entry rather than only its value, so callers can read or
		/// change its other attributes. It returns null when the list is null or empty, or when no
		/// key matches.
		/// </summary>
		public Add GetElement(string Key)
		{

			if (add == null || add.Count == 0)
			{
				return null;
			}

			int i = 0;

			while (i < add.Count && ((Add)add[i]).key != Key)
			{
				i++;
			}

			if (i >= add.Count)
			{ 
				return null;
			}

			return (Add)add[i];
		}


		#endregion

		#region Constructor/Destructor
		#endregion
	}
	#endregion

	#region Encodings serializable class

	/// <summary>
	/// With no XmlElement attributes, each array is serialized under its property name with one
	/// string child per entry, and a null array is left out.
	/// </summary>
	public class Encodings
	{
		#region Private members
		private string[] encodingsNames_ = null;
		private string[] localiesNames_ = null;

		#endregion
		#region Public members

		public string[] EncodingsNames
		{
			set
			{
				encodingsNames_ = value;
			}
			get
			{
				return encodingsNames_;
			}
		}

		public string[] LocaliesNames
		{
			set
			{
				localiesNames_ = value;
			}
			get
			{
				return localiesNames_;
			}
		}
		#endregion

		#region Constructor/Destructor
		#endregion


	}
	#endregion

	#region BinarySettings serializable class

	public class BinarySettings 
	{
		#region Private members
		#endregion

		#region Public members
		[XmlElement("binaryadd", typeof(GALRALIX.BinaryAdd))]
		public ArrayList add;

		/// <summary>
		/// Works the same way as the AppSettings indexer, but over BinaryAdd entries written as
		/// binaryadd elements.
		/// </summary>
		[XmlIgnore]
		public string this[string Key]
		{
			get
			{
				if (add == null || add.Count == 0)
				{
					return null;
				}

				int i = 0;

				while (i < add.Count && ((BinaryAdd)add[i]).key != Key)
				{
					i++;
				}

				if (i >= add.Count)
				{ 
					return null;
				}

				return ((BinaryAdd)add[i]).value;
			}
			set
			{
				int i = 0;

				while (add!= null && i < add.Count && ((BinaryAdd)add[i]).key != Key)
				{
					i++;
				}

				if (add == null)
				{ add = new ArrayList();}

				if (i == add.Count)
				{
					BinaryAdd tmp = new BinaryAdd();

					tmp.key = Key;

					add.Add(tmp);
					i = add.Count-1;
				}

				((BinaryAdd)add[i]).value = value;
			}
		}


		#endregion

		#region Constructor/Destructor
		#endregion

	}
	#endregion
}
