using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GALRALIX;
using GALRALIX.MapViewer;
using GlacialComponents.Controls.GlacialTreeList;
using Model.Data;
using Model.Data.Storage;
using Xunit;

namespace GALRALIX.Tests
{
	/// <summary>
	/// View > Map and View > Placemarks: a map node selected in the case goes through
	/// MapViewManager (WaitingForm, OperationsManager, parse thread) into the map view (the
	/// EARTHLib stand-in) and the placemarks tree.
	/// </summary>
	public class MapTests
	{
		private const string ThreePlacemarks =
			"<?xml version='1.0' encoding='UTF-8'?>" +
			"<kml xmlns='http://www.opengis.net/kml/2.2'><Document><name>Track</name>" +
			"<Placemark><name>Home</name><TimeStamp><when>2009-05-01T10:00:00Z</when></TimeStamp><Point><coordinates>30.5234,50.4501,120</coordinates></Point></Placemark>" +
			"<Placemark><name>Work</name><Point><coordinates>30.6100,50.4300,95</coordinates></Point></Placemark>" +
			"<Placemark><name>Shop</name><Point><coordinates>30.4000,50.5000,150</coordinates></Point></Placemark>" +
			"</Document></kml>";

		[Fact]
		public void SelectingAKmlNodeFillsThePlacemarksUncheckingHidesOneAndASecondMapReplacesIt()
		{
			InstallMapHost();
			Binary node = NewCaseWithMap("track.kml", Encoding.UTF8.GetBytes(ThreePlacemarks));
			Assert.True(Common.MapViewManager.CanView(node));

			CreatePages();
			{
				MapTreeViewControl tree = Common.MapViewManager.MapTreeView;
				MapViewControl map = Common.MapViewManager.MapView;

				Common.Manager.SelectedNode = node;
				Pump(() => tree.Nodes.Count > 0 && map.IsReady);

				GTLTreeNode root = tree.Nodes[0];
				Assert.Equal("Track", root.Text);
				Assert.Equal(3, root.Nodes.Count);
				Assert.Equal("Home", root.Nodes[0].Text);
				Assert.Equal("30.5234", root.Nodes[0].SubItems[1].Text);
				Assert.Equal("50.4501", root.Nodes[0].SubItems[2].Text);
				Assert.Equal("120", root.Nodes[0].SubItems[3].Text);
				Assert.Equal("Shop", root.Nodes[2].Text);

				Placemark work = (Placemark)root.Nodes[1].Tag;
				Assert.True(map.GetVisible(work.Tag));
				root.Nodes[1].Checked = false;
				Assert.False(map.GetVisible(work.Tag));
				Assert.True(map.GetVisible(((Placemark)root.Nodes[0].Tag).Tag));

				Binary second = (Binary)Common.Model.Factory.CreateTreeNode((TreeItem)node.Parent, "trip.kml", Meaning.Map);
				using (Stream stream = Common.Model.Factory.CreateBinaryWriteStream(second))
				{
					// Work becomes a route written over indented lines, its points without altitude.
					byte[] data = Encoding.UTF8.GetBytes(ThreePlacemarks.Replace("Track", "Trip").Replace("30.6100,50.4300,95", "\n\t\t30.6100,50.4300\n\t\t30.7000,50.5000\n\t"));
					stream.Write(data, 0, data.Length);
				}
				Common.Manager.SelectedNode = second;
				Pump(() => tree.Nodes.Count > 0 && tree.Nodes[0].Text == "Trip");
				GTLTreeNode route = tree.Nodes[0].Nodes[1];
				Assert.Equal(2, route.Nodes.Count);
				Assert.Equal("30.7000 50.5000 0", string.Join(" ", route.Nodes[1].SubItems[1].Text, route.Nodes[1].SubItems[2].Text, route.Nodes[1].SubItems[3].Text));
				var host = (EARTHLib.IApplicationGE)typeof(MapViewControl).GetField("application_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(map);
				var names = new System.Collections.Generic.List<string>();
				foreach (EARTHLib.FeatureGE feature in host.GetTemporaryPlaces().GetChildren())
				{
					names.Add(feature.Name);
				}
				Assert.Contains("Trip", names);
				Assert.DoesNotContain("Track", names);
			}
		}

		/// <summary>
		/// A .gps map is the KML encrypted with Blowfish (ECB, the key GPSWrapper holds), padded to
		/// whole blocks with the padding count in every added byte. Written compact (no white
		/// space between elements), which the KML parser must read as well.
		/// </summary>
		[Fact]
		public void AGpsNodeIsDecryptedAndItsPlacemarksListed()
		{
			InstallMapHost();
			byte[] plain = Encoding.UTF8.GetBytes(ThreePlacemarks);
			int padding = 8 - plain.Length % 8;
			byte[] data = new byte[plain.Length + padding];
			Array.Copy(plain, data, plain.Length);
			for (int i = plain.Length; i < data.Length; i++)
			{
				data[i] = (byte)padding;
			}
			var engine = new Org.BouncyCastle.Crypto.Engines.BlowfishEngine();
			engine.Init(true, new Org.BouncyCastle.Crypto.Parameters.KeyParameter(new byte[16]));
			for (int i = 0; i < data.Length; i += 8)
			{
				engine.ProcessBlock(data, i, data, i);
			}
			Binary node = NewCaseWithMap("track.gps", data);

			CreatePages();
			MapTreeViewControl tree = Common.MapViewManager.MapTreeView;
			Common.Manager.SelectedNode = node;
			Pump(() => tree.Nodes.Count > 0);

			Assert.Equal("Track", tree.Nodes[0].Text);
			Assert.Equal(3, tree.Nodes[0].Nodes.Count);
			Assert.Equal("Work", tree.Nodes[0].Nodes[1].Text);
			Assert.Equal("2009-05-01T10:00:00Z", tree.Nodes[0].Nodes[0].SubItems[4].Text);
		}

		/// <summary>
		/// The map host's installer stand-in, placed beside the program by the build.
		/// </summary>
		private static void InstallMapHost()
		{
			string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GoogleEarth", "install.sh");
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("sh", "\"" + script + "\"") { UseShellExecute = false }).WaitForExit();
		}

		private static MapViewTabPage mapPage_;
		private static MapTreeViewTabPage treePage_;

		/// <summary>
		/// The main window creates the two pages once and keeps them for the whole run (they hook
		/// to the map manager and never unhook), so the tests do the same.
		/// </summary>
		private static void CreatePages()
		{
			if (mapPage_ == null)
			{
				mapPage_ = new MapViewTabPage();
				treePage_ = new MapTreeViewTabPage();
			}
		}

		internal static Binary NewCaseWithMap(string name, byte[] data)
		{
			Program.Start();
			if (Common.HexTextViewManager == null)
			{
				// The main window's constructor makes it from its text and hex viewers.
				Common.HexTextViewManager = new DSTarpanViewManager(new StreamTextViewTabPage().StreamTextView, new StreamHexViewTabPage().StreamHexView);
			}
			Common.Manager.SelectedNode = null;
			if (Common.Model != null)
			{
				Common.Model.Close();
				Common.ModelPool.Remove(Common.Model);
			}
			Common.ModelPool.New(ModelPool.ModelTypes.SQLite);
			Common.Model.New(Program.TempPath("map" + Common.ResourceManager.GetString("PDAConstructor.CaseFileMainExtension")));
			TreeItem folder = Common.Model.Factory.CreateTreeNode(null, "GPS", Meaning.Folder);
			Binary node = (Binary)Common.Model.Factory.CreateTreeNode(folder, name, Meaning.Map);
			using (Stream stream = Common.Model.Factory.CreateBinaryWriteStream(node))
			{
				stream.Write(data, 0, data.Length);
			}
			return node;
		}

		internal static void Pump(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			Application.DoEvents();
		}
	}
}
