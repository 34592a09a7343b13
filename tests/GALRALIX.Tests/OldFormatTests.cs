using System.ComponentModel;
using System.IO;
using System.Linq;
using GALRALIX;
using GALRALIX.DatabaseModel.Database;
using Model.Data;
using Model.Data.Storage;
using Xunit;
using DM = GALRALIX.DatabaseModel;

namespace GALRALIX.Tests
{
	public class OldFormatTests
	{
		/// <summary>
		/// An old case written by the FastFormat writer: a device folder with a property, a
		/// phonebook table, a binary in a sub-folder and a case number in the case info.
		/// </summary>
		private static string WriteOldCase()
		{
			string path = Program.TempPath("old.pda");
			DM.Common.Service = Common.Service;
			DM.Common.Init();
			DM.Common.Model.New(path);

			Node device = DM.Common.Data.AddNode("Phone", true);
			DM.Common.Data.AddProperty("Vendor", device, "ACME");
			DM.Common.Data.SaveProperty(device);
			DM.Common.Data.SetTypes(device);
			Node folder = DM.Common.Data.AddNode("Files", device, DM.NodeTypeEnum.Folder, true);
			DM.Common.Data.SetTypes(folder);
			Node binary = DM.Common.Data.AddNode("photo.jpg", folder, DM.NodeTypeEnum.Locked, false);
			binary.DataEntity = new Value(new byte[] { 1, 2, 3, 4, 5 }, DM.DataType.Binary, binary);
			DM.Common.Data.SetTypes(binary);
			Node table = DM.Common.Data.AddNode("Phonebook", device, false);
			GridValue grid = new GridValue(table);
			table.DataEntity = grid;
			grid.AddColumn("Name");
			grid.AddColumn("Number");
			grid.AddRow();
			grid.AddValue(0, 0, "Alice");
			grid.AddValue(1, 0, "555-0100");
			grid.Save();
			DM.Common.Data.SetTypes(table);

			GridValue caseInfo = new GridValue();
			caseInfo.AddColumn("Name");
			caseInfo.AddColumn("Value");
			caseInfo.AddRow();
			caseInfo.AddValue(0, 0, "CASE_NUMBER");
			caseInfo.AddValue(1, 0, "42");
			DM.Common.View.CaseInfo.GridValue = caseInfo;

			DM.Common.Model.Save();
			DM.Common.Model.Close();
			return path;
		}

		private static TreeItem Child(TreeItem item, string title)
		{
			return item.Cast<TreeItem>().Single(c => c.GetPath().FullBaseName == title);
		}

		private static void AssertOldCase(IStorageModel model)
		{
			TreeItem phone = Child(model.Root, "Phone");
			Assert.Equal("ACME", phone.Properties.Single(p => p.Key.ToString() == "Vendor").Value.ToString());
			Table table = (Table)Child(phone, "Phonebook");
			Assert.Equal(new[] { "Name", "Number" }, table.Header.Select(c => c.Cell.ToString()).ToArray());
			Assert.Equal(new[] { "Alice", "555-0100" }, table.ItemAt(0).Select(c => c.ToString()).ToArray());
			Binary binary = (Binary)Child(Child(phone, "Files"), "photo.jpg");
			using (MemoryStream copy = new MemoryStream())
			{
				using (Stream stream = binary.ToStream())
				{
					stream.CopyTo(copy);
				}
				Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, copy.ToArray());
			}
			Assert.Equal("42", model.Components.CaseInfo.GetCaseInfo().CASE_NUMBER);
		}

		[Fact]
		public void FileOpenOfAnOldCaseShowsItsTreeReadOnly()
		{
			MainWindow.Run(delegate
			{
				MainTreeList tree = new MainTreeList(new Container());
				string path = WriteOldCase();

				// File > Open of a file without the main extension, answered "open as it is".
				IStorageModel model = Common.Model;
				Assert.True(Common.ModelPool.Open(ref model, path));

				Assert.Same(model, Common.Model);
				Assert.True(model.ReadOnlyMode);
				Assert.Equal(new[] { "Phone" }, tree.Nodes.Cast<MainTreeListNode>().Select(n => n.Node.GetPath().FullBaseName).ToArray());
				// Expanding the device and then its folder lists the file.
				MainTreeListNode phone = tree.Nodes.Cast<MainTreeListNode>().Single();
				phone.Expand();
				MainTreeListNode files = phone.Nodes.Cast<MainTreeListNode>().Single(n => n.Node.GetPath().FullBaseName == "Files");
				files.Expand();
				Assert.Equal(new[] { "photo.jpg" }, files.Nodes.Cast<MainTreeListNode>().Select(n => n.Node.GetPath().FullBaseName).ToArray());
				AssertOldCase(model);
				model.Close();
			});
		}

		[Fact]
		public void ConverterTurnsAnOldCaseIntoAMainCaseBesideIt()
		{
			MainWindow.Run(delegate
			{
				string path = WriteOldCase();
				string bogus = Program.TempPath("bogus.pda");
				File.WriteAllText(bogus, "not a case");

				// Tools > Converter: the dialog sets up the manager, its Convert button runs Convert.
				using (var form = new GALRALIX.Converter.MainForm(Common.Service, Common.Model, Common.ModelPool))
				{
					var manager = GALRALIX.Converter.Common.ConverterManager;
					manager.Convert(path);

					Assert.Equal(Path.GetDirectoryName(path), Path.GetDirectoryName(manager.FileName));
					Assert.EndsWith(Common.ResourceManager.GetString("PDAConstructor.CaseFileMainExtension"), manager.FileName);

					// The program offers to open the result; opening it gives the same case.
					IStorageModel model = Common.Model;
					Assert.True(Common.ModelPool.Open(ref model, manager.FileName));
					AssertOldCase(model);
					Assert.True(model.Services.HashManager.ValidateDatabase());
					Assert.False(model.ReadOnlyMode);

					var refused = Assert.ThrowsAny<System.Exception>(() => manager.Convert(bogus));
					Assert.Equal(Common.ResourceManager.GetString("Application.CaseOpeningError"), refused.Message);
					model.Close();
				}
			});
		}
	}
}
