using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALRALIX;
using GALRALIX.GUI.MWF;
using Model.Data;
using Model.Data.Storage;
using Model.Services;
using Model.Utils;
using Xunit;

namespace GALRALIX.Tests
{
	public class CaseTests
	{
		private static string CasePath(string name)
		{
			return Program.TempPath(name + Common.ResourceManager.GetString("PDAConstructor.CaseFileMainExtension"));
		}

		/// <summary>
		/// File > New after its dialog: the open model leaves the pool and a new one takes the path.
		/// </summary>
		private static void NewCase(string path)
		{
			if (Common.Model != null)
			{
				Common.Model.Close();
				Common.ModelPool.Remove(Common.Model);
			}
			Common.ModelPool.New(ModelPool.ModelTypes.SQLite);
			Common.Model.New(path);
			Common.Manager.CallSaveAs = false;
		}

		/// <summary>
		/// File > Save As after its dialog: SaveAs queued on the model's worker, run by the waiting form.
		/// </summary>
		private static void SaveAs(string path)
		{
			Common.Model.Services.OperationsManager.ThreadFunc = new OperationsManager.ParametrizedThreadStart(delegate (object file) { Common.Model.SaveAs(file as string); });
			Common.Model.Services.OperationsManager.Parameter = path;
			new WaitingForm().ShowDialog(GALRALIX.Manager.GUIFactory.MainForm);
		}

		private static string[] Titles(TreeItem item)
		{
			return item.Cast<TreeItem>().Select(c => c.GetPath().FullBaseName).ToArray();
		}

		[Fact]
		public void NewSaveCloseOpenGiveTheSameTree()
		{
			MainWindow.Run(delegate
			{
				MainTreeList tree = new MainTreeList(new Container());
				string path = CasePath("case");

				NewCase(path);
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
				Assert.Empty(tree.Nodes);

				Common.MainLogic.FileCommands.OpenFile(path);
				Assert.Equal(path, Common.Model.GetPath());
				Assert.Single(tree.Nodes);
				TreeItem phone = Common.Model.Root.Cast<TreeItem>().Single();
				Assert.Equal(new[] { "Contacts", "photo.jpg" }, Titles(phone));
				Table contacts = (Table)phone.Cast<TreeItem>().First();
				Assert.Equal("Name", contacts.Header.ItemAt(0).Cell.ToString());
				Assert.Equal("Alice", contacts.ItemAt(0).ItemAt(0).ToString());
				using (Stream stream = ((Binary)phone.Cast<TreeItem>().Last()).ToStream())
				{
					byte[] data = new byte[4];
					Assert.Equal(3, stream.Read(data, 0, 4));
				}
			});
		}

		[Fact]
		public void SaveAsMovesTheCaseAndCloseDropsWhatIsNotSaved()
		{
			MainWindow.Run(delegate
			{
				string first = CasePath("first");
				string second = CasePath("second");
				NewCase(first);

				Common.Model.Factory.CreateTreeNode(null, "Saved", Meaning.Folder);
				SaveAs(second);
				Assert.Equal(second, Common.Model.GetPath());
				Assert.False(Common.Model.IsDirty);

				Common.Model.Factory.CreateTreeNode(null, "Unsaved", Meaning.Folder);
				Common.MainLogic.FileCommands.Close(true);

				Common.MainLogic.FileCommands.OpenFile(second);
				Assert.Equal(new[] { "Saved" }, Titles(Common.Model.Root));
				Common.MainLogic.FileCommands.OpenFile(first);
				Assert.Empty(Titles(Common.Model.Root));

				// A default case (as an acquisition with no case open leaves it) is named on File > Exit;
				// a Save As into a folder that is not there fails, and the case is kept.
				Common.Manager.CallSaveAs = true;
				FileDialog dialog = Common.MainLogic.FileCommands.SaveFileDialog;
				dialog.InitialDirectory = Path.GetDirectoryName(first);
				using (PluginJobs.AnswerMessageBoxes(DialogResult.Yes))
				using (Timer timer = new Timer { Interval = 100 })
				{
					timer.Tick += delegate
					{
						Form open = (Form)typeof(FileDialog).GetField("form", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
						if (open != null && open.Visible && open.DialogResult == DialogResult.None)
						{
							((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text = Path.Combine(Path.GetDirectoryName(first), "missing", "named.case");
							((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).PerformClick();
						}
						// Had the case been named, its case info window would follow; the user closes it.
						foreach (Form info in Application.OpenForms.OfType<GALRALIX.WizardCaseInfo.CaseInfoForm>().ToArray())
						{
							timer.Stop();
							info.Close();
						}
					};
					timer.Start();
					Common.MainLogic.FileCommands.ConditionalSave();
				}
				Common.Manager.CallSaveAs = false;
				Assert.True(File.Exists(first));
			});
		}

		[Fact]
		public void RecentFilesListTheOpenedCasesOnceAndReopenThem()
		{
			MainWindow.Run(delegate
			{
				string first = CasePath("first");
				string second = CasePath("second");
				NewCase(second);
				Common.Model.Factory.CreateTreeNode(null, "Second", Meaning.Folder);
				Common.MainLogic.FileCommands.Save();
				NewCase(first);

				Common.MainLogic.FileCommands.OpenFile(second);
				Common.MainLogic.FileCommands.OpenFile(first);
				Common.MainLogic.FileCommands.OpenFile(second);

				// The File > Recent files menu lists these, the newest first.
				string[] recent = Common.Settings.RecentFilesList.Cast<Add>().Select(a => a.value).ToArray();
				Assert.True(recent.Length <= 4);
				Assert.Equal(new[] { first, second }, recent.Skip(recent.Length - 2).ToArray());
				Assert.Single(recent, second);

				Common.MainLogic.FileCommands.Close(true);
				Common.MainLogic.FileCommands.OpenFile(recent.Last());
				Assert.Equal(new[] { "Second" }, Titles(Common.Model.Root));
			});
		}

		[Fact]
		public void OpenRefusesAMissingOrForeignFileAndLeavesNoCaseOpen()
		{
			MainWindow.Run(delegate
			{
				NewCase(CasePath("case"));
				string missing = CasePath("missing");
				string foreign = CasePath("foreign");
				File.WriteAllText(foreign, "not a case");

				foreach (string path in new[] { missing, foreign })
				{
					ModelException error = Assert.Throws<ModelException>(() => Common.Model.Open(path));
					Assert.Equal("Model.Error.CannotOpen", error.FormattedMessage);
					Assert.Equal(path, error.Param);
					Assert.Equal(string.Empty, Common.Model.GetPath());
					Assert.Empty(Titles(Common.Model.Root));
				}

				// Nothing unsaved: Exit and the other commands go on without asking.
				Assert.False(Common.MainLogic.FileCommands.ConditionalSave());
			});
		}
	}
}
