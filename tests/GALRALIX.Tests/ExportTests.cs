using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using GALRALIX;
using GALRALIX.WizardExport;
using ICSharpCode.SharpZipLib.Zip;
using Model.Data;
using Model.Data.Storage;
using RennoVia.Controls.Wizard;
using Xunit;
using CheckState = Model.Data.CheckState;

namespace GALRALIX.Tests
{
	/// <summary>
	/// A small open case for the export, report and Link2 tests: case info, a device with a folder
	/// holding a table and a binary, and an attachment.
	/// </summary>
	internal static class ExportCase
	{
		public static readonly byte[] Photo = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();

		/// <summary>
		/// File > New after its dialog: the open model leaves the pool and a new one takes the path.
		/// </summary>
		public static IStorageModel New(string name)
		{
			Program.Start();
			if (Common.Model != null)
			{
				Common.Model.Close();
				Common.ModelPool.Remove(Common.Model);
			}
			Common.ModelPool.New(ModelPool.ModelTypes.SQLite);
			Common.Model.New(Program.TempPath(name + Common.ResourceManager.GetString("PDAConstructor.CaseFileMainExtension")));
			return Common.Model;
		}

		public static Table AddTable(TreeItem parent, string name, string[] columns, params string[][] rows)
		{
			var factory = Common.Model.Factory;
			Table table = (Table)factory.CreateTreeNode(parent, name, Meaning.Table);
			Column[] cols = columns.Select(c => factory.CreateColumn(table, factory.CreatePropertyCell(c), ColumnType.Normal)).ToArray();
			foreach (string[] values in rows)
			{
				Row row = factory.CreateRow(table);
				for (int i = 0; i < values.Length; i++)
				{
					factory.CreateCell(row, cols[i], factory.CreatePropertyCell(values[i]));
				}
			}
			return table;
		}

		/// <summary>
		/// Case info, "Nokia 6230" (a device) / "Phonebook" (a folder) / "Contacts" (a table) and
		/// "photo.bin" (a binary), and an attachment "note.txt".
		/// </summary>
		public static IStorageModel Build(string name)
		{
			IStorageModel model = New(name);
			CaseInfo info = model.Components.CaseInfo.GetCaseInfo();
			info.CASE_NUMBER = "CASE-42";
			info.EXAMINER = "Examiner Joe";
			model.Components.CaseInfo.Update(info);

			var factory = model.Factory;
			TreeItem device = factory.CreateTreeNode(null, "Nokia 6230", Meaning.Device);
			device.Properties.Add(factory.CreatePropertyCell("Model"), factory.CreatePropertyCell("6230"));
			TreeItem folder = factory.CreateTreeNode(device, "Phonebook", Meaning.Folder);
			folder.Icon = IconType.PhoneBookContainer;
			AddTable(folder, "Contacts", new[] { "Name", "Number" }, new[] { "Alice", "+1 555 0100" }, new[] { "Bob", "+1 555 0199" });
			Binary binary = (Binary)factory.CreateTreeNode(folder, "photo.bin", Meaning.Binary);
			using (Stream stream = factory.CreateBinaryWriteStream(binary))
			{
				stream.Write(Photo, 0, Photo.Length);
			}
			string note = Program.TempPath("note.txt");
			File.WriteAllText(note, "examiner note");
			model.Components.Attachments.Add(new Attachment(note, "a note"));
			model.Save();
			return model;
		}

		public static T Find<T>(TreeItem root, string name) where T : TreeItem
		{
			foreach (TreeItem child in root)
			{
				if (child is T && child.GetPath().FullBaseName == name)
				{
					return (T)child;
				}
				T found = child is Table || child is Binary ? null : Find<T>(child, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public static string Hex(HashAlgorithm algorithm, byte[] data)
		{
			return BitConverter.ToString(algorithm.ComputeHash(data)).Replace("-", string.Empty);
		}

		/// <summary>
		/// Pumps the UI thread (the worker's page changes are invoked on it) while the wizard stays
		/// on the given page, for at most a minute.
		/// </summary>
		public static void WaitWhileOn(WizardControl wizard, int page)
		{
			DateTime end = DateTime.Now.AddMinutes(1);
			while (wizard.SelectedPage == page && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		public static T Control<T>(Form form, string name) where T : Control
		{
			return form.Controls.Find(name, true).OfType<T>().Single();
		}
	}

	public class ExportTests
	{
		/// <summary>
		/// File > Export all through the wizard's own pages: type, mode, target, summary, then the
		/// process page runs the export; returns the page it ends on.
		/// </summary>
		private static int ExportAll(int typeIndex, string target, out string reason)
		{
			return Export(typeIndex, ExportMode.All, target, out reason);
		}

		private static int Export(int typeIndex, ExportMode mode, string target, out string reason)
		{
			// FileCommands.Export: a new manager, then the form the factory makes (shown modeless).
			Common.WizardExportManager = new WizardExportManager();
			using (Form form = Manager.GUIFactory.CreateExportForm())
			{
				form.Show();
				WizardControl wizard = form.Controls.OfType<WizardControl>().Single();
				Assert.Equal(ExportForm.start, wizard.SelectedPage);
				wizard.NextClick();
				ExportCase.Control<ComboBox>(form, "TypeComboBox").SelectedIndex = typeIndex;
				wizard.NextClick();
				Assert.Equal(ExportForm.mode, wizard.SelectedPage);
				Assert.Equal(ExportMode.All, Common.WizardExportManager.Mode);
				ExportCase.Control<ComboBox>(form, "ModeComboBox").SelectedIndex = mode == ExportMode.Selected ? 1 : 0;
				wizard.NextClick();
				Assert.Equal(ExportForm.target, wizard.SelectedPage);
				Assert.False(ExportCase.Control<Button>(form, "buttonNext").Enabled);
				ExportCase.Control<TextBox>(form, "targetTextBox_").Text = target;
				Assert.True(ExportCase.Control<Button>(form, "buttonNext").Enabled);
				wizard.NextClick();
				Assert.Equal(ExportForm.preprocess, wizard.SelectedPage);
				wizard.NextClick();
				ExportCase.WaitWhileOn(wizard, ExportForm.process);
				reason = ExportCase.Control<TextBox>(form, "textReason_").Text;
				return wizard.SelectedPage;
			}
		}

		[Fact]
		public void ExportOfTheSelectedNodeWritesTheTableCsvAndTheBinaryWithItsHash()
		{
			IStorageModel model = ExportCase.Build("single");
			string folder = Path.GetDirectoryName(Program.TempPath("x"));

			// Manager.ExportSelectedNode after its save dialog: the table as tab-separated UTF-16.
			WizardExportManager.ExportGrid(ExportCase.Find<Table>(model.Root, "Contacts"), folder, "Contacts.csv");
			string csv = File.ReadAllText(Path.Combine(folder, "Contacts.csv"), Encoding.Unicode);
			Assert.Contains("\"Name\"\t\"Number\"", csv);
			Assert.Contains("\"Alice\"\t\"+1 555 0100\"", csv);
			Assert.Contains("\"Bob\"\t\"+1 555 0199\"", csv);

			// The binary: its raw bytes and a .hash holding their MD5 and SHA1.
			using (Stream stream = ExportCase.Find<Binary>(model.Root, "photo.bin").ToStream())
			{
				WizardExportManager.ExportValue(stream, folder, "photo.bin");
			}
			Assert.Equal(ExportCase.Photo, File.ReadAllBytes(Path.Combine(folder, "photo.bin")));
			Hashes hashes;
			using (Stream stream = File.OpenRead(Path.Combine(folder, "photo.bin.hash")))
			{
				hashes = (Hashes)new XmlSerializer(typeof(Hashes)).Deserialize(stream);
			}
			Assert.Equal(ExportCase.Hex(MD5.Create(), ExportCase.Photo), hashes.MD5, StringComparer.OrdinalIgnoreCase);
			Assert.Equal(ExportCase.Hex(SHA1.Create(), ExportCase.Photo), hashes.SHA1, StringComparer.OrdinalIgnoreCase);
		}

		[Fact]
		public void ExportAllPlainWritesTheFolderTreeWithPropertiesAndAttachments()
		{
			ExportCase.Build("plain");
			string target = Program.TempPath("plain");
			string reason;
			Assert.Equal(ExportForm.finish, ExportAll(0, target, out reason));

			// Folders stay folders (with their .property beside them), a table is a .csv, a binary its
			// bytes with a .hash, and the case's attachments go in Attachments.
			Assert.Equal(ExpectedFiles, Directory.GetFiles(target, "*", SearchOption.AllDirectories)
				.Select(f => f.Substring(target.Length + 1)).OrderBy(f => f, StringComparer.Ordinal).ToArray());
			Assert.Contains("\"Model\"\t\"6230\"", File.ReadAllText(Path.Combine(target, "Nokia 6230.property"), Encoding.Unicode));
			Assert.Contains("\"Alice\"\t\"+1 555 0100\"", File.ReadAllText(Path.Combine(target, "Nokia 6230", "Phonebook", "Contacts.csv"), Encoding.Unicode));
			Assert.Equal(ExportCase.Photo, File.ReadAllBytes(Path.Combine(target, "Nokia 6230", "Phonebook", "photo.bin")));
			Assert.Equal("examiner note", File.ReadAllText(Path.Combine(target, "Attachments", "note.txt")));

			// A binary named in Cyrillic keeps its one extension (Unicode names are not replaced here).
			var factory = Common.Model.Factory;
			Binary photo = (Binary)factory.CreateTreeNode(ExportCase.Find<TreeItem>(Common.Model.Root, "Phonebook"), "фото.jpg", Meaning.Binary);
			using (Stream stream = factory.CreateBinaryWriteStream(photo))
			{
				stream.Write(ExportCase.Photo, 0, ExportCase.Photo.Length);
			}
			target = Program.TempPath("plainunicode");
			Assert.Equal(ExportForm.finish, ExportAll(0, target, out reason));
			Assert.Equal(ExportCase.Photo, File.ReadAllBytes(Path.Combine(target, "Nokia 6230", "Phonebook", "фото.jpg")));
			Assert.False(File.Exists(Path.Combine(target, "Nokia 6230", "Phonebook", "фото.jpg.jpg")));
		}

		[Fact]
		public void ExportAllToAnArchiveWritesAZipHoldingTheSameTree()
		{
			ExportCase.Build("archive");
			// The target page adds the archive's extension.
			string target = Program.TempPath("case");
			string reason;
			Assert.Equal(ExportForm.finish, ExportAll(1, target, out reason));
			Assert.Equal(target + ".zip", Common.WizardExportManager.Target);

			using (ZipFile zip = new ZipFile(target + ".zip"))
			{
				Assert.Equal(ExpectedFiles, zip.Cast<ZipEntry>().Where(e => e.IsFile)
					.Select(e => e.Name.Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal).ToArray());
				Assert.Equal(ExportCase.Photo, Read(zip, "Nokia 6230/Phonebook/photo.bin"));
				Assert.Contains("\"Bob\"\t\"+1 555 0199\"", Encoding.Unicode.GetString(Read(zip, "Nokia 6230/Phonebook/Contacts.csv")));
				Hashes hashes = (Hashes)new XmlSerializer(typeof(Hashes)).Deserialize(new MemoryStream(Read(zip, "Nokia 6230/Phonebook/photo.bin.hash")));
				Assert.Equal(ExportCase.Hex(MD5.Create(), ExportCase.Photo), hashes.MD5, StringComparer.OrdinalIgnoreCase);
				Assert.Equal("examiner note", Encoding.UTF8.GetString(Read(zip, "Attachments/note.txt")));
			}
		}

		[Fact]
		public void ExportAllToATargetItCannotWriteEndsOnTheFailedPage()
		{
			ExportCase.Build("failed");
			string file = Program.TempPath("file");
			File.WriteAllText(file, "a file, not a folder");
			string reason;

			// A folder under a file can't be made: the process page hands over to the failed page.
			Assert.Equal(ExportForm.failed, ExportAll(0, Path.Combine(file, "out"), out reason));
			Assert.NotEqual(string.Empty, reason);
			// An archive in a folder that doesn't exist.
			Assert.Equal(ExportForm.failed, ExportAll(1, Path.Combine(file + ".none", "case.zip"), out reason));
			Assert.False(File.Exists(Path.Combine(file + ".none", "case.zip")));
		}

		[Fact]
		public void ExportOfTheCheckedNodesLeavesOutUncheckedNodesRowsAndAttachments()
		{
			IStorageModel model = ExportCase.Build("checked");
			Table contacts = ExportCase.Find<Table>(model.Root, "Contacts");
			contacts.Parent.Parent.CheckState = CheckState.Checked;
			contacts.Parent.CheckState = CheckState.Checked;
			contacts.CheckState = CheckState.Checked;
			contacts.Cast<Row>().First().CheckState = CheckState.Checked;
			string target = Program.TempPath("checked");
			string reason;

			Assert.Equal(ExportForm.finish, Export(0, ExportMode.Selected, target, out reason));
			Assert.Equal(new[] { "Nokia 6230.property", "Nokia 6230/Phonebook.property", "Nokia 6230/Phonebook/Contacts.csv", "Nokia 6230/Phonebook/Contacts.property" },
				Directory.GetFiles(target, "*", SearchOption.AllDirectories).Select(f => f.Substring(target.Length + 1)).OrderBy(f => f, StringComparer.Ordinal).ToArray());
			string csv = File.ReadAllText(Path.Combine(target, "Nokia 6230", "Phonebook", "Contacts.csv"), Encoding.Unicode);
			Assert.Contains("\"Alice\"", csv);
			Assert.DoesNotContain("\"Bob\"", csv);
		}

		[Fact]
		public void SelectedModeWithNothingCheckedKeepsNextOffAndSaysSo()
		{
			ExportCase.Build("nothing");
			Common.WizardExportManager = new WizardExportManager();
			using (Form form = Manager.GUIFactory.CreateExportForm())
			{
				form.Show();
				WizardControl wizard = form.Controls.OfType<WizardControl>().Single();
				wizard.NextClick();
				wizard.NextClick();
				Assert.Equal(ExportForm.mode, wizard.SelectedPage);
				ComboBox mode = ExportCase.Control<ComboBox>(form, "ModeComboBox");
				Button next = ExportCase.Control<Button>(form, "buttonNext");
				mode.SelectedIndex = 1;
				Assert.False(next.Enabled);
				Assert.True(ExportCase.Control<Label>(form, "labelWarning").Visible);
				mode.SelectedIndex = 0;
				Assert.True(next.Enabled);
			}
		}

		private static readonly string[] ExpectedFiles =
		{
			"Attachments/note.property", "Attachments/note.txt", "Attachments/note.txt.hash",
			"Nokia 6230.property", "Nokia 6230/Phonebook.property", "Nokia 6230/Phonebook/Contacts.csv",
			"Nokia 6230/Phonebook/Contacts.property", "Nokia 6230/Phonebook/photo.bin",
			"Nokia 6230/Phonebook/photo.bin.hash", "Nokia 6230/Phonebook/photo.property",
		};

		private static byte[] Read(ZipFile zip, string name)
		{
			ZipEntry entry = zip.GetEntry(name) ?? zip.GetEntry(name.Replace('/', '\\'));
			Assert.NotNull(entry);
			using (Stream stream = zip.GetInputStream(entry))
			using (MemoryStream copy = new MemoryStream())
			{
				stream.CopyTo(copy);
				return copy.ToArray();
			}
		}
	}
}
