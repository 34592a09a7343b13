using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GALRALIX;
using GALRALIX.MagicSorter;
using Model.Data;
using Model.Data.Sorter;
using Model.Data.Storage;
using Xunit;

namespace GALRALIX.Tests
{
	public class SorterTests
	{
		/// <summary>
		/// A new case (File > New after its dialog; inside MainWindow.Run) holding the given files under one folder.
		/// </summary>
		internal static Dictionary<string, Binary> NewCase(params KeyValuePair<string, byte[]>[] files)
		{
			if (Common.Model != null)
			{
				Common.Model.Close();
				Common.ModelPool.Remove(Common.Model);
			}
			Common.ModelPool.New(ModelPool.ModelTypes.SQLite);
			Common.Model.New(Program.TempPath("case" + Common.ResourceManager.GetString("PDAConstructor.CaseFileMainExtension")));
			var factory = Common.Model.Factory;
			TreeItem folder = factory.CreateTreeNode(null, "Files", Meaning.Folder);
			var result = new Dictionary<string, Binary>();
			foreach (var file in files)
			{
				Binary binary = (Binary)factory.CreateTreeNode(folder, file.Key, Meaning.Binary);
				using (Stream stream = factory.CreateBinaryWriteStream(binary))
				{
					stream.Write(file.Value, 0, file.Value.Length);
				}
				result[file.Key] = binary;
			}
			return result;
		}

		internal static byte[] Picture(ImageFormat format, Color color, int width = 40)
		{
			using (Bitmap bitmap = new Bitmap(width, 30))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (MemoryStream ms = new MemoryStream())
			{
				g.Clear(color);
				bitmap.Save(ms, format);
				return ms.ToArray();
			}
		}

		private static readonly byte[] Pdf = Encoding.ASCII.GetBytes(
			"%PDF-1.4\n1 0 obj\n<< /Type /Catalog /Pages 2 0 R >>\nendobj\n2 0 obj\n<< /Type /Pages /Kids [] /Count 0 >>\nendobj\ntrailer\n<< /Root 1 0 R >>\n%%EOF\n");
		private static readonly byte[] Text = Encoding.ASCII.GetBytes("Call me tomorrow at nine.\nThe meeting is on the second floor.\n");

		private static KeyValuePair<string, byte[]> F(string name, byte[] data)
		{
			return new KeyValuePair<string, byte[]>(name, data);
		}

		/// <summary>
		/// Runs a sort through the given command and waits for it to end, pumping the messages the
		/// panes' cross-thread calls need.
		/// </summary>
		private static void RunSort(Action command)
		{
			var done = new ManualResetEvent(false);
			SorterManager.CompletedEventHandler completed = delegate { done.Set(); };
			SorterManager.FailedEventHandler failed = delegate { done.Set(); };
			Common.SorterManager.Completed += completed;
			Common.SorterManager.Failed += failed;
			try
			{
				command();
				DateTime end = DateTime.Now.AddSeconds(60);
				while (!done.WaitOne(20) && DateTime.Now < end)
				{
					Application.DoEvents();
				}
				Application.DoEvents();
				Assert.True(done.WaitOne(0));
			}
			finally
			{
				Common.SorterManager.Completed -= completed;
				Common.SorterManager.Failed -= failed;
			}
		}

		private static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		private static string[] Names(Category category)
		{
			return category.Nodes.Select(n => n.Name).OrderBy(n => n).ToArray();
		}

		[Fact]
		public void FillSorterPutsEachFileInItsCategoryAndTheGalleryShowsTheImages()
		{
			MainWindow.Run(delegate
			{
				var files = NewCase(F("photo.png", Picture(ImageFormat.Png, Color.Red)), F("photo.jpg", Picture(ImageFormat.Jpeg, Color.Blue)),
					F("note.txt", Text), F("paper.pdf", Pdf));
				SorterTabPage pane = MainWindow.Pane<SorterTabPage>("sorterTabPage");
				ImageGalleryTabPage gallery = MainWindow.Pane<ImageGalleryTabPage>("galleryTabPage");
				ViewFileTabPage viewer = MainWindow.Pane<ViewFileTabPage>("viewFileTabPage");

				RunSort(Common.MainLogic.FileCommands.FillSorter);

				var sorter = Common.Model.Components.Sorter;
				Assert.Equal(new[] { "photo.jpg", "photo.png" }, Names(sorter.GetCategory(CategoryType.Image)));
				Assert.Equal(new[] { "note.txt" }, Names(sorter.GetCategory(CategoryType.Text)));
				Assert.Equal(new[] { "paper.pdf" }, Names(sorter.GetCategory(CategoryType.Document)));

				// The sorter pane lists each category with its items.
				SorterTreeList tree = Field<SorterTreeList>(pane, "magicTreeView_");
				SorterTreeNode images = tree.Nodes.Cast<SorterTreeNode>().Single(n => n.NodeLink.CategoryID == CategoryType.Image);
				Assert.Equal(2, images.Nodes.Count);

				// The gallery shows the two images as thumbnails.
				ListView thumbnails = Field<ListView>(gallery, "listView_");
				Assert.Equal(2, thumbnails.Items.Count);
				Assert.Equal(2, thumbnails.LargeImageList.Images.Count);
				// Choosing the Images category in the sorter pane shows the gallery's pane.
				Assert.True(gallery.IsHidden);
				tree.FocusedNode = images;
				Assert.False(gallery.IsHidden);

				// Choosing an item in the sorter pane selects it in the case and shows it in the file view.
				SorterTreeNode png = images.Nodes.Cast<SorterTreeNode>().Single(n => n.NodeLink.TreeNode == files["photo.png"]);
				tree.FocusedNode = png;
				Assert.Same(files["photo.png"], Common.Manager.SelectedNode);
				Assert.NotNull(Field<ImageViewControl>(viewer, "imageViewControl_").Image);
			});
		}

		[Fact]
		public void SortResultsAreSavedWithTheCaseAndReadBackWhenItOpens()
		{
			MainWindow.Run(delegate
			{
				byte[] zip;
				using (MemoryStream ms = new MemoryStream())
				{
					using (var archive = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(ms))
					{
						archive.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("note.txt"));
						archive.Write(Text, 0, Text.Length);
					}
					zip = ms.ToArray();
				}
				byte[] junk = Enumerable.Range(0, 2000).Select(i => (byte)(i * 37 % 251)).ToArray();
				NewCase(F("photo.jpg", Picture(ImageFormat.Jpeg, Color.Blue)), F("photo.png", Picture(ImageFormat.Png, Color.Red)),
					F("note.txt", Text), F("paper.pdf", Pdf), F("notes.zip", zip), F("junk.bin", junk));
				SorterTreeList tree = Field<SorterTreeList>(MainWindow.Pane<SorterTabPage>("sorterTabPage"), "magicTreeView_");
				Func<string[]> shown = () => tree.Nodes.Cast<SorterTreeNode>().Where(n => n.Nodes.Count > 0).Select(n => n.Text).ToArray();
				RunSort(Common.MainLogic.FileCommands.FillSorter);
				Assert.Equal(new[] { "Images [2]", "Text [1]", "Documents [1]", "Archives [1]", "Unknown [1]" }, shown());

				string path = Common.Model.GetPath();
				Common.MainLogic.FileCommands.Save();
				Common.MainLogic.FileCommands.Close(true);
				Assert.Empty(tree.Nodes);
				Common.MainLogic.FileCommands.OpenFile(path);

				Assert.Equal(new[] { "Images [2]", "Text [1]", "Documents [1]", "Archives [1]", "Unknown [1]" }, shown());
				SorterTreeNode png = tree.Nodes.Cast<SorterTreeNode>().First().Nodes.Cast<SorterTreeNode>().Single(n => n.Text == "photo.png");
				tree.FocusedNode = png;
				Assert.Equal("photo.png", Common.Manager.SelectedNode.GetPath().FullBaseName);
				Assert.Same(Common.Model.Root, Common.Manager.SelectedNode.Parent.Parent);
				Assert.NotNull(Field<ImageViewControl>(MainWindow.Pane<ViewFileTabPage>("viewFileTabPage"), "imageViewControl_").Image);
				using (Image thumbnail = Image.FromStream(Common.Model.Components.Sorter.GetReadStream(png.NodeLink.ThumbnailName)))
				{
					Assert.Equal(100, Math.Max(thumbnail.Width, thumbnail.Height));
				}
			});
		}

		[Fact]
		public void AdvancedSorterSortsTheCheckedNodesAndFindsTheImagesInside()
		{
			MainWindow.Run(delegate
			{
				byte[] jpeg = Picture(ImageFormat.Jpeg, Color.Green, 24);
				byte[] scan = Pdf.Concat(jpeg).Concat(Pdf).ToArray();
				var files = NewCase(F("scan.pdf", scan), F("photo.png", Picture(ImageFormat.Png, Color.Red)), F("note.txt", Text));
				files["scan.pdf"].CheckState = Model.Data.CheckState.Checked;
				files["note.txt"].CheckState = Model.Data.CheckState.Checked;
				ListView thumbnails = Field<ListView>(MainWindow.Pane<ImageGalleryTabPage>("galleryTabPage"), "listView_");

				RunSort(Common.MainLogic.FileCommands.AdvanceSorter);

				var sorter = Common.Model.Components.Sorter;
				Assert.Empty(sorter.GetCategory(CategoryType.Image).Nodes);
				Assert.Equal(new[] { "note.txt" }, Names(sorter.GetCategory(CategoryType.Text)));
				NodeLink document = sorter.GetCategory(CategoryType.Document).Nodes.Single();
				Assert.Same(files["scan.pdf"], document.TreeNode);
				// The JPEG inside the PDF is a sub node at its offset, with its thumbnail in the gallery.
				NodeLink inside = document.SubNodes.Single();
				Assert.Equal(Pdf.Length, inside.DetectInfo.StreamLocation.offset);
				Assert.Equal(jpeg.Length, inside.DetectInfo.StreamLocation.length);
				Assert.True(sorter.ContainsStream(inside.ThumbnailName));
				Assert.Equal(1, thumbnails.Items.Count);
				Assert.Same(inside, thumbnails.Items[0].Tag);

				// Choosing it in the sorter pane shows the image cut out of the PDF in the file view.
				ViewFileTabPage viewer = MainWindow.Pane<ViewFileTabPage>("viewFileTabPage");
				SorterTreeList tree = Field<SorterTreeList>(MainWindow.Pane<SorterTabPage>("sorterTabPage"), "magicTreeView_");
				tree.FocusedNode = tree.Nodes.Cast<SorterTreeNode>().Single(n => n.NodeLink.CategoryID == CategoryType.Document).Nodes[0].Nodes[0];
				Assert.Same(files["scan.pdf"], Common.Manager.SelectedNode);
				Assert.Equal(new Size(24, 30), Field<ImageViewControl>(viewer, "imageViewControl_").Image.Size);
			});
		}

		[Fact]
		public void ACaseWithoutFilesLeavesTheCategoriesEmptyUnknownContentIsUnknownAndDeletingANodeDropsItsLink()
		{
			MainWindow.Run(delegate
			{
				NewCase();
				SorterTreeList tree = Field<SorterTreeList>(MainWindow.Pane<SorterTabPage>("sorterTabPage"), "magicTreeView_");

				RunSort(Common.MainLogic.FileCommands.FillSorter);

				Assert.NotEmpty(Common.Model.Components.Sorter);
				Assert.All(Common.Model.Components.Sorter, c => Assert.Empty(c.Nodes));
				Assert.NotEmpty(tree.Nodes);
				Assert.All(tree.Nodes.Cast<SorterTreeNode>(), n => Assert.Empty(n.Nodes));

				// Content the detector does not know goes to Unknown.
				byte[] junk = Enumerable.Range(0, 2000).Select(i => (byte)(i * 37 % 251)).ToArray();
				var files = NewCase(F("note.txt", Text), F("photo.png", Picture(ImageFormat.Png, Color.Red)), F("junk.bin", junk));
				RunSort(Common.MainLogic.FileCommands.FillSorter);
				Assert.NotNull(Common.SorterManager.GetNodeType(files["note.txt"]));
				Assert.Equal(CategoryType.Unknown, Common.SorterManager.GetNodeType(files["junk.bin"]).CategoryID);

				Common.SorterManager.DeleteNode(files["note.txt"].ID);

				Assert.Null(Common.SorterManager.GetNodeType(files["note.txt"]));
				Assert.Empty(Common.Model.Components.Sorter.GetCategory(CategoryType.Text).Nodes);
				Assert.Equal(CategoryType.Image, Common.SorterManager.GetNodeType(files["photo.png"]).CategoryID);
			});
		}
	}
}
