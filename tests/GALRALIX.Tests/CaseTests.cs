using System.ComponentModel;
using System.IO;
using System.Linq;
using GALRALIX;
using Model.Data;
using Model.Data.Storage;
using Xunit;

namespace GALRALIX.Tests
{
	public class CaseTests
	{
		private static string CasePath(string name)
		{
			return Program.TempPath(name + Common.ResourceManager.GetString("PDAConstructor.CaseFileMainExtension"));
		}

		[Fact]
		public void NewSaveCloseOpenGiveTheSameTree()
		{
			Program.Start();
			MainTreeList tree = new MainTreeList(new Container());
			string path = CasePath("case");

			// File > New after its dialog: a model from the pool, New on the chosen path.
			if (Common.Model == null)
			{
				Common.ModelPool.New(ModelPool.ModelTypes.SQLite);
			}
			Common.Model.New(path);
			Assert.True(File.Exists(path));

			var factory = Common.Model.Factory;
			TreeItem folder = factory.CreateTreeNode(null, "Phone", Meaning.Folder);
			Table table = factory.CreateTreeNode(folder, "Contacts", Meaning.Table) as Table;
			Column name = factory.CreateColumn(table, factory.CreatePropertyCell("Name"), ColumnType.Normal);
			Row row = factory.CreateRow(table);
			factory.CreateCell(row, name, factory.CreatePropertyCell("Alice"));
			Binary binary = factory.CreateTreeNode(folder, "photo.jpg", Meaning.Binary) as Binary;
			using (Stream stream = factory.CreateBinaryWriteStream(binary))
			{
				stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
			}
			Assert.True(Common.Model.IsDirty);

			Common.MainLogic.FileCommands.Save();
			Assert.False(Common.Model.IsDirty);
			Assert.Equal(new[] { "Phone" }, tree.Nodes.Cast<MainTreeListNode>().Select(n => n.Node.GetPath().FullBaseName).ToArray());

			Common.MainLogic.FileCommands.Close(true);
			Assert.Equal(string.Empty, Common.Model.GetPath());

			Common.MainLogic.FileCommands.OpenFile(path);
			Assert.Equal(path, Common.Model.GetPath());
			Assert.Single(tree.Nodes);
			TreeItem phone = Common.Model.Root.Cast<TreeItem>().Single();
			TreeItem[] children = phone.Cast<TreeItem>().ToArray();
			Assert.Equal(new[] { "Contacts", "photo.jpg" }, children.Select(c => c.GetPath().FullBaseName).ToArray());
			Table contacts = (Table)children[0];
			Assert.Equal("Name", contacts.Header.ItemAt(0).Cell.ToString());
			Assert.Equal("Alice", contacts.ItemAt(0).ItemAt(0).ToString());
			using (Stream stream = ((Binary)children[1]).ToStream())
			{
				byte[] data = new byte[4];
				Assert.Equal(3, stream.Read(data, 0, 4));
			}
		}
	}
}
