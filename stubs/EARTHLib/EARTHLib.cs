// Stand-in for EARTHLib, the COM interface of Google Earth (a host renderer this platform lacks).
// It renders nothing: it keeps what the map view gives it (the KML files and data it loads as a
// tree of features under "Temporary Places", a file loaded again replacing what it gave before,
// their visibility, the camera), so the map view's own logic runs and its state can be read back.
// Its two window handles are plain numbers for the User32 stand-in. install.sh beside this file
// stands for the host's installer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;

namespace EARTHLib
{
	public enum AltitudeModeGE
	{
		RelativeToGroundAltitudeGE = 1,
		AbsoluteAltitudeGE = 2
	}

	public interface CameraInfoGE
	{
		double FocusPointLatitude { get; set; }
		double FocusPointLongitude { get; set; }
		double FocusPointAltitude { get; set; }
		AltitudeModeGE FocusPointAltitudeMode { get; set; }
		double Range { get; set; }
		double Tilt { get; set; }
		double Azimuth { get; set; }
	}

	public class CameraInfoGEClass : CameraInfoGE
	{
		public double FocusPointLatitude { get; set; }
		public double FocusPointLongitude { get; set; }
		public double FocusPointAltitude { get; set; }
		public AltitudeModeGE FocusPointAltitudeMode { get; set; }
		public double Range { get; set; }
		public double Tilt { get; set; }
		public double Azimuth { get; set; }
	}

	public interface FeatureCollectionGE : IEnumerable
	{
		int Count { get; }
		/// <summary>1-based, as in Google Earth.</summary>
		FeatureGE this[int index] { get; }
	}

	public interface FeatureGE
	{
		string Name { get; }
		int Visibility { get; set; }
		int HasView { get; }
		FeatureGE GetParent();
		FeatureCollectionGE GetChildren();
		void Highlight();
	}

	/// <summary>
	/// A KML Document, Folder or Placemark (or the Temporary Places root).
	/// </summary>
	public class FeatureGEClass : FeatureGE
	{
		private readonly string name_;
		private readonly string kind_;
		private readonly FeatureGEClass parent_;
		private readonly FeatureCollectionGEClass children_ = new FeatureCollectionGEClass();
		private int visibility_ = 1;

		public FeatureGEClass(string name, string kind, FeatureGEClass parent)
		{
			name_ = name;
			kind_ = kind;
			parent_ = parent;
			if (parent != null)
			{
				parent.children_.Add(this);
			}
		}

		public string Name
		{
			get { return name_; }
		}

		public int Visibility
		{
			get { return visibility_; }
			set { visibility_ = value; }
		}

		public int HasView
		{
			get { return kind_ == "Placemark" ? 1 : 0; }
		}

		public FeatureGE GetParent()
		{
			return parent_;
		}

		public FeatureCollectionGE GetChildren()
		{
			return children_;
		}

		/// <summary>
		/// Nothing is drawn, so there is nothing to highlight.
		/// </summary>
		public void Highlight()
		{
		}

		internal void RemoveChild(FeatureGEClass child)
		{
			children_.Remove(child);
		}
	}

	public class FeatureCollectionGEClass : FeatureCollectionGE
	{
		private readonly List<FeatureGE> items_ = new List<FeatureGE>();

		public int Count
		{
			get { return items_.Count; }
		}

		public FeatureGE this[int index]
		{
			get { return items_[index - 1]; }
		}

		internal void Add(FeatureGE feature)
		{
			items_.Add(feature);
		}

		internal void Remove(FeatureGE feature)
		{
			items_.Remove(feature);
		}

		public IEnumerator GetEnumerator()
		{
			return new List<FeatureGE>(items_).GetEnumerator();
		}
	}

	public interface IApplicationGE
	{
		int IsInitialized();
		int IsOnline();
		int GetMainHwnd();
		int GetRenderHwnd();
		void SetCamera(CameraInfoGE camera, double speed);
		CameraInfoGE GetCamera(int considerTerrain);
		void SaveScreenShot(string fileName, int quality);
		void HideDescriptionBalloons();
		void OpenKmlFile(string fileName, int suppressMessages);
		void LoadKmlData(ref string kmlData);
		FeatureGE GetTemporaryPlaces();
	}

	public class ApplicationGEClass : IApplicationGE
	{
		private static int nextHandle_ = 0x20000;

		private readonly int mainHandle_;
		private readonly int renderHandle_;
		private readonly FeatureGEClass places_ = new FeatureGEClass("Temporary Places", "Root", null);
		private CameraInfoGE camera_ = new CameraInfoGEClass();
		private readonly Dictionary<string, FeatureGEClass> files_ = new Dictionary<string, FeatureGEClass>();

		public ApplicationGEClass()
		{
			lock (typeof(ApplicationGEClass))
			{
				mainHandle_ = nextHandle_++;
				renderHandle_ = nextHandle_++;
			}
		}

		public int IsInitialized()
		{
			return 1;
		}

		public int IsOnline()
		{
			return 0;
		}

		public int GetMainHwnd()
		{
			return mainHandle_;
		}

		public int GetRenderHwnd()
		{
			return renderHandle_;
		}

		public void SetCamera(CameraInfoGE camera, double speed)
		{
			camera_ = camera;
		}

		public CameraInfoGE GetCamera(int considerTerrain)
		{
			return camera_;
		}

		/// <summary>
		/// Writes a blank picture of the view (nothing is rendered).
		/// </summary>
		public void SaveScreenShot(string fileName, int quality)
		{
			using (Bitmap bitmap = new Bitmap(640, 480))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(Color.Black);
				}
				bitmap.Save(fileName, ImageFormat.Jpeg);
			}
		}

		/// <summary>
		/// No balloons are drawn, so there are none to hide.
		/// </summary>
		public void HideDescriptionBalloons()
		{
		}

		public void OpenKmlFile(string fileName, int suppressMessages)
		{
			XmlDocument document = new XmlDocument();
			document.Load(fileName);
			// Loading a file again replaces what was loaded from it before.
			string path = Path.GetFullPath(fileName);
			FeatureGEClass old;
			if (files_.TryGetValue(path, out old))
			{
				places_.RemoveChild(old);
			}
			files_[path] = AddKml(document, Path.GetFileName(fileName));
		}

		public void LoadKmlData(ref string kmlData)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(kmlData);
			AddKml(document, "KML");
		}

		public FeatureGE GetTemporaryPlaces()
		{
			return places_;
		}

		/// <summary>
		/// Adds the KML's first top feature (Document, Folder or Placemark; an empty Document
		/// named after the source when it has none) under Temporary Places, with the Folders and
		/// Placemarks below it in document order.
		/// </summary>
		private FeatureGEClass AddKml(XmlDocument document, string sourceName)
		{
			XmlElement kml = document.DocumentElement;
			XmlElement top = null;
			foreach (XmlNode node in kml.ChildNodes)
			{
				if (node is XmlElement && (node.LocalName == "Document" || node.LocalName == "Folder" || node.LocalName == "Placemark"))
				{
					top = (XmlElement)node;
					break;
				}
			}
			if (top != null)
			{
				return AddFeature(top, places_);
			}
			return new FeatureGEClass(sourceName, "Document", places_);
		}

		private static FeatureGEClass AddFeature(XmlElement element, FeatureGEClass parent)
		{
			FeatureGEClass feature = new FeatureGEClass(GetName(element), element.LocalName, parent);
			XmlElement visibility = FindChild(element, "visibility");
			if (visibility != null && visibility.InnerText.Trim() == "0")
			{
				feature.Visibility = 0;
			}
			AddChildren(element, feature);
			return feature;
		}

		private static void AddChildren(XmlElement element, FeatureGEClass parent)
		{
			foreach (XmlNode node in element.ChildNodes)
			{
				if (node is XmlElement && (node.LocalName == "Document" || node.LocalName == "Folder" || node.LocalName == "Placemark"))
				{
					AddFeature((XmlElement)node, parent);
				}
			}
		}

		private static string GetName(XmlElement element)
		{
			XmlElement name = FindChild(element, "name");
			return name != null ? name.InnerText : string.Empty;
		}

		private static XmlElement FindChild(XmlElement element, string localName)
		{
			foreach (XmlNode node in element.ChildNodes)
			{
				if (node is XmlElement && node.LocalName == localName)
				{
					return (XmlElement)node;
				}
			}
			return null;
		}
	}
}
