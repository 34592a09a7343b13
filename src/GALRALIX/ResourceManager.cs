/*
 * Gives the program one shared source of localized strings, images, icons and text lists, all read
 * from resources embedded in the executing assembly. Initialize must run first: it builds the
 * single instance, and Instance throws until then. The constructor opens four string tables chosen
 * by language and by a folder derived from the service. GetString searches those tables from the
 * chosen language to English and from service-specific to common, so a missing translation falls
 * back to English. Image, icon and stream lookups build manifest names from the fixed root, an
 * Images folder and a per-service prefix from ServiceToString.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

using Foundation;
using MD = Model.Data;

namespace GALRALIX
{
	public class ResourceManager
	{
		/// <summary>
		/// Each call replaces the shared instance, so later calls to Instance see the newest
		/// language and service.
		/// </summary>
		public static void Initialize(Language language, MD.ServiceEnum service)
		{
			g_resougreManager = new ResourceManager(language, service);
		}

		/// <summary>
		/// Search order is the chosen language with its service folder, the chosen language's
		/// common table, English with the service folder, then English common. The first non-null
		/// result wins, and a name found nowhere yields an empty string rather than null.
		/// </summary>
		public string GetString(string name)
		{
			string text = currentConfigManager.GetString(name);
			
			if (text == null)
			{
				text = currentCommonManager.GetString(name);
			}
			
			if (text == null)
			{
				text = nativeConfigManager.GetString(name);
			}
			
			if (text == null)
			{
				text = nativeCommonManager.GetString(name);
			}
			
			if (text == null)
			{
				text = "";
			}
			
			return text;
		}

		public string GetPluginString(string name)
		{
			string str = GetString(name);
			// An empty result stands for not found, so the key itself is shown instead; a resource
			// whose stored value really is empty is also replaced by the key.
			if (str == string.Empty)
			{
				return name;
			}
			return str;
		}

		public Image GetImage(string name)
		{
			return GetImage(name, MD.ServiceEnum.All);
		}

		public Image GetImage(string name, MD.ServiceEnum service)
		{
			string pathPrefix = ServiceToString(service);
			// For DeviceSeizure and a name such as Open.png the manifest name is
			// Device_Seizure.ResourceManager.Images.DeviceSeizure.Open.png; for All the prefix is
			// empty, giving Device_Seizure.ResourceManager.Images.Open.png.
			return Foundation.Drawing.ImageFromStream(assembly.GetManifestResourceStream(root + "Images." + pathPrefix + name));
		}

		public Icon GetIcon(string name)
		{
			return GetIcon(name, MD.ServiceEnum.All);
		}

		public Icon GetIcon(string name, MD.ServiceEnum service)
		{
			string pathPrefix = ServiceToString(service);
			
			Stream stream = assembly.GetManifestResourceStream(root + "Images." + pathPrefix + name);
			Icon icon = new Icon(stream);

			return icon;
		}

		public Stream GetImageResourceStream(string name)
		{
			
			return GetImageResourceStream(name, MD.ServiceEnum.All);
		}

		public Stream GetImageResourceStream(string name, MD.ServiceEnum service)
		{
			string pathPrefix = ServiceToString(service);
			return assembly.GetManifestResourceStream(root + "Images." + pathPrefix + name);
		}

		public Stream GetResourceStream(string path)
		{
			// The path is relative to the root prefix, with folders separated by dots as in
			// manifest resource names.
			return assembly.GetManifestResourceStream(root + path);
		}

		public string[] GetEncodings()
		{
			return GetStringItems("Encodings.txt");
		}

		public string[] GetLocales()
		{
			return GetStringItems("Locales.txt");
		}

		public string ServiceToExtension(MD.ServiceEnum service)
		{
			string extension = "";
			
			// Only five services have an extension here; any other service gives an empty string.
			if (service == MD.ServiceEnum.DeviceSeizure)
			{
				extension = ".ds";
			}
			else
			{
				if (service == MD.ServiceEnum.DeviceSeizureLite)
				{
					extension = ".pds";
				}
				else
				{
					if (service == MD.ServiceEnum.CellSeizureSE)
					{
						extension = ".cse";
					}
					else
					{
						if (service == MD.ServiceEnum.Link2)
						{
							extension = ".ws";
						}
						else if (service == MD.ServiceEnum.Zalvetor)
						{
							// The main case format (PDAConstructor.CaseFileMainExtension).
							extension = ".case";
						}
					}
				}
			}
			
			return extension;
		}

		public bool HasExtension(string filename, MD.ServiceEnum service)
		{
			string fileName = Path.GetFileName(filename);
			// Only the file-name part of the path is tested, and EndsWith with a single string
			// argument compares case-sensitively using the current culture.
			return fileName.EndsWith(ServiceToExtension(service));
		}

		/// <summary>
		/// 文字列型データを配列で取得
		/// </summary>
		private string[] GetStringItems(string fileName)
		{
			Stream stream = GetResourceStream(fileName);
			StreamReader reader = new StreamReader(stream);
			
			string buf;
			ArrayList list = new ArrayList();
			
			while ((buf = reader.ReadLine()) != null)
			{
				// Empty lines and lines starting with '#' are skipped, so the text files can hold
				// comments.
				if (buf.Length > 0 && buf[0] != '#')
				{
					list.Add(buf);
				}
			}

			// ソートにはArrayListクラスのSortメソッドを使用
			list.Sort();
			
			// Because of the sort above, callers get the items in sorted order, not in the order
			// of the text file.
			return (string[])list.ToArray(typeof(string));
		}

		private ResourceManager(Language language, MD.ServiceEnum service)
		{
			curLang = language;

			// アセンブリ
			assembly = Assembly.GetExecutingAssembly();
			
			string dir = "";
			// Services not listed leave dir empty, giving service-specific table names that end in
			// an underscore, such as ResourceManager_EN_.
			switch (service)
			{
				// CS-SE
				case MD.ServiceEnum.CellSeizureSE:
					dir = "Sim";
					break;
				
				// DS 無印/幻/花/誕生
				case MD.ServiceEnum.DeviceSeizure:
					dir = "DS";
					break;
				
				// DS POCKET
				case MD.ServiceEnum.DeviceSeizurePocket:
					dir = "DS_POCKET";
					break;
				
				// LINK2
				case MD.ServiceEnum.Link2:
					dir = "LINK2";
					break;
				
				// DS LITE
				case MD.ServiceEnum.DeviceSeizureLite:
				
				// CS-2
				case MD.ServiceEnum.CellSeizureVersion2:
				
				// CS-P
				case MD.ServiceEnum.CellSeizureP:
					dir = "DS_LITE";
					break;
			}
			
			// The native tables are always English, while the current ones use the enum name. For
			// example, DE with DeviceSeizure opens ResourceManager_DE and ResourceManager_DE_DS.
			// With EN, both pairs name the same tables.
			nativeCommonManager = new System.Resources.ResourceManager("Device_Seizure.ResourceManager.ResourceManager_EN", assembly);
			nativeConfigManager = new System.Resources.ResourceManager("Device_Seizure.ResourceManager.ResourceManager_EN_" + dir, assembly);
			currentCommonManager = new System.Resources.ResourceManager("Device_Seizure.ResourceManager.ResourceManager_" + curLang, assembly);
			currentConfigManager = new System.Resources.ResourceManager("Device_Seizure.ResourceManager.ResourceManager_" + curLang + "_" + dir, assembly);
		}

		private string ServiceToString(MD.ServiceEnum service)
		{
			string pathPrefix = string.Empty;
			// Each prefix ends in a dot so it joins the Images folder and the file name into one
			// manifest name; services not listed throw ServiceEnumException.
			switch (service)
			{
				case MD.ServiceEnum.CellSeizureSE:
					pathPrefix = "CellSeizureSE.";
					break;
				
				case MD.ServiceEnum.DeviceSeizureLite:
					pathPrefix = "DeviceSeizureLite.";
					break;
				
				case MD.ServiceEnum.DeviceSeizure:
					pathPrefix = "DeviceSeizure.";
					break;
				
				case MD.ServiceEnum.CellSeizureVersion2:
				case MD.ServiceEnum.CellSeizureP:
					pathPrefix = "CSUpdater.";
					break;
				
				case MD.ServiceEnum.DeviceSeizurePocket:
					pathPrefix = "DSPocket.";
					break;
				
				case MD.ServiceEnum.Link2:
					pathPrefix = "Link2.";
					break;
				
				case MD.ServiceEnum.All:
				// The program's own editions keep their images in the shared folder.
				case MD.ServiceEnum.Zalvetor:
				case MD.ServiceEnum.Device7:
				case MD.ServiceEnum.Analyvist:
				case MD.ServiceEnum.Upgrade:
				case MD.ServiceEnum.RPC:
				case MD.ServiceEnum.Vega:
				case MD.ServiceEnum.StaticSolutions:
					pathPrefix = "";
					break;
				
				default:
					throw new ServiceEnumException();
			}
			
			return pathPrefix;
		}

		/// <summary>
		/// ResourceManager
		/// </summary>
		public static ResourceManager Instance
		{
			get
			{
				// There is no lazy creation here; Initialize must have run before the first
				// access.
				if (g_resougreManager == null)
				{
					throw new Exception("RecourceManager not initialized.");
				}
				return g_resougreManager;
			}
		}

		/// <summary>
		/// 大文字小文字を区別しない
		/// </summary>
		public bool IgnoreCase
		{
			get
			{
				return nativeCommonManager.IgnoreCase;
			}
			set
			{
				
				// All four tables get the same setting while the getter reads only the first, so
				// the four stay in step as long as changes go through this setter.
				nativeCommonManager.IgnoreCase = value;
				nativeConfigManager.IgnoreCase = value;
				
				currentCommonManager.IgnoreCase = value;
				currentConfigManager.IgnoreCase = value;
			}
		}

		/// <summary>
		/// 現在の言語
		/// </summary>
		public Language CurrentLanguage
		{
			get
			{
				return curLang;
			}
		}

		public class ServiceEnumException : Exception
		{
			public ServiceEnumException()
			{
			}
		}

		/// <summary>
		/// Shared by the image and stream lookups; the constructor repeats the same prefix inside
		/// its table names.
		/// </summary>
		private const string root = "Device_Seizure.ResourceManager.";

		private System.Resources.ResourceManager nativeCommonManager;
		private System.Resources.ResourceManager nativeConfigManager;

		private System.Resources.ResourceManager currentCommonManager;
		private System.Resources.ResourceManager currentConfigManager;

		private Language curLang = Language.EN;

		private Assembly assembly;

		/// <summary>
		/// The single shared instance, set only by Initialize.
		/// </summary>
		private static ResourceManager g_resougreManager;

	}

	/// <summary>
	/// 言語指定を行う列挙型です。
	/// </summary>
	public enum Language
	{
		// English and Russian: the names the menus and options use. Placed first and last, they leave ToString
		// (a binary search over the names in value order) on EN and RU, the names of the string tables and settings.
		English = EN,
		
		/// <summary>
		/// 英語
		/// </summary>
		EN = 0,
		
		/// <summary>
		/// ドイツ語
		/// </summary>
		DE = 1,
		
		/// <summary>
		/// スペイン語
		/// </summary>
		ES = 2,
		
		/// <summary>
		/// フランス語
		/// </summary>
		FR = 3,
		
		/// <summary>
		/// イタリア語
		/// </summary>
		IT = 4,
		
		/// <summary>
		/// ロシア語
		/// </summary>
		RU = 5,
		
		Russian = RU,
	}
}
