using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GALRALIX;
using Model.Data;
using Xunit;

namespace GALRALIX.Tests
{
	public class BookmarkTests
	{
		private static readonly byte[] Note = Encoding.ASCII.GetBytes("Call me tomorrow at nine.");

		private static object Field(object owner, string name)
		{
			return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		private static void Call(object owner, string method)
		{
			owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, new object[] { null, System.EventArgs.Empty });
		}

		/// <summary>
		/// A case with a contacts table (one row: Alice, 555-0100) and a text file.
		/// </summary>
		private static Binary NewCase(out Table table)
		{
			SorterTests.NewCase();
			var factory = Common.Model.Factory;
			// A file node, as the case storage puts a text file in.
			Binary note = (Binary)factory.CreateTreeNode(null, "note.txt", Meaning.File);
			using (Stream stream = factory.CreateBinaryWriteStream(note))
			{
				stream.Write(Note, 0, Note.Length);
			}
			table = (Table)factory.CreateTreeNode(null, "Contacts", Meaning.Table);
			Column name = factory.CreateColumn(table, factory.CreatePropertyCell("Name"), ColumnType.Normal);
			Column number = factory.CreateColumn(table, factory.CreatePropertyCell("Number"), ColumnType.Normal);
			Row row = factory.CreateRow(table);
			factory.CreateCell(row, name, factory.CreatePropertyCell("Alice"));
			factory.CreateCell(row, number, factory.CreatePropertyCell("555-0100"));
			return note;
		}

		/// <summary>
		/// What OnShowBookmarkDialog does up to its ShowDialog, then the dialog's OK with the given
		/// descriptions typed in (for an existing bookmark, set BookmarkManager.Bookmark first).
		/// </summary>
		private static void BookmarkDialogOk(TreeItem node, Cell cell, string title, string description)
		{
			typeof(BookmarkManager).GetField("bookmarkedNode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Common.BookmarkManager, node);
			using (Form dialog = Manager.GUIFactory.CreateBookmarkDialog(node, cell))
			{
				((TextBox)Field(dialog, "textBoxShortDescription")).Text = title;
				((TextBox)Field(dialog, "textBoxDetailDescription")).Text = description;
				Call(dialog, "buttonOK_Click");
			}
		}

		private static string[][] Rows(BookmarkTabPage pane)
		{
			DataTable table = (DataTable)Field(pane, "bookmarksDataTable");
			return table.Rows.Cast<DataRow>().Select(r => new[] { (string)r["Title"], (string)r["Node"], (string)r["Text"], (string)r["Description"] }).ToArray();
		}

		private static void Choose(BookmarkTabPage pane, int row)
		{
			Elegant.Grid.BoundGridControl grid = (Elegant.Grid.BoundGridControl)Field(pane, "bookmarkGrid");
			grid.FocusedDataSourceItem = ((DataTable)Field(pane, "bookmarksDataTable")).Rows[row];
			grid.ResetSelectionToFocus();
		}

		[Fact]
		public void BookmarksOnACellAndOnATextSelectionAreListedGoToTheirItemsAndSurviveSaveAndOpen()
		{
			MainWindow.Run(delegate
			{
				Table table;
				Binary note = NewCase(out table);
				BookmarkTabPage pane = MainWindow.Pane<BookmarkTabPage>("bookmarkTabPage");

				// A cell of the grid (focusing it makes it the selected value): its context menu's Add bookmark.
				Common.Manager.SelectedNode = table;
				Cell cell = table.ItemAt(0).ItemAt(1);
				Common.Manager.SelectedValue = cell;
				Common.BookmarkManager.Bookmark = null;
				BookmarkDialogOk(table, cell, "Alice's number", "from the phone book");

				// A text selection: Case > Add bookmark on the selected node with the selected bytes.
				Common.Manager.SelectedNode = note;
				Common.HexTextViewManager.TextView.SelectText(8, 15);
				Assert.Equal(8, Common.Manager.SelectedData.Start);
				BookmarkDialogOk(Common.Manager.SelectedNode, null, "When", "the call");

				string[][] expected = new[]
				{
					new[] { "Alice's number", "Contacts", "555-0100", "from the phone book" },
					new[] { "When", "note.txt", "tomorrow", "the call" },
				};
				Assert.Equal(expected, Rows(pane));

				// Choosing a row goes to the bookmarked item (and the selection of the text).
				Choose(pane, 0);
				Assert.Same(table, Common.Manager.SelectedNode);
				Choose(pane, 1);
				Assert.Same(note, Common.Manager.SelectedNode);
				Assert.Equal(new long[] { 8, 15 }, new[] { Common.Manager.SelectedData.Start, Common.Manager.SelectedData.End });
				Assert.False(MainWindow.Pane<StreamTextViewTabPage>("streamTextViewTabPage").IsHidden);
				Assert.Equal("tomorrow", Common.HexTextViewManager.TextView.GetSelectedText());

				string path = Common.Model.GetPath();
				Common.MainLogic.FileCommands.Save();
				Common.MainLogic.FileCommands.Close(true);
				Assert.Empty(Rows(pane));
				Common.MainLogic.FileCommands.OpenFile(path);

				Assert.Equal(expected, Rows(pane));
				Choose(pane, 1);
				Assert.Equal("note.txt", Common.Manager.SelectedNode.GetPath().FullBaseName);
				Assert.Equal(8, Common.Manager.SelectedData.Start);
			});
		}

		[Fact]
		public void EditingABookmarkChangesItsRowAndDeletingRemovesIt()
		{
			MainWindow.Run(delegate
			{
				Table table;
				NewCase(out table);
				BookmarkTabPage pane = MainWindow.Pane<BookmarkTabPage>("bookmarkTabPage");
				Common.Manager.SelectedNode = table;
				Common.BookmarkManager.Bookmark = null;
				BookmarkDialogOk(table, table.ItemAt(0).ItemAt(0), "Alice", "first");
				Bookmark bookmark = Common.Model.Components.Bookmarks.Single();

				// The pane's Edit: the dialog opens on the bookmark, which keeps its item and excerpt.
				Choose(pane, 0);
				Common.BookmarkManager.Bookmark = bookmark;
				BookmarkDialogOk(bookmark.Node, null, "Alice B.", "second");
				Common.BookmarkManager.Bookmark = null;

				Assert.Equal(new[] { new[] { "Alice B.", "Contacts", "Alice", "second" } }, Rows(pane));
				Assert.Same(bookmark, Common.Model.Components.Bookmarks.Single());

				// The pane's Delete after its question was answered Yes.
				Common.Model.Components.Bookmarks.Delete(bookmark);
				Common.BookmarkManager.OnBookmarkListChanged();

				Assert.Empty(Rows(pane));
				Assert.Empty(Common.Model.Components.Bookmarks);
			});
		}

		[Fact]
		public void AnAttachmentIsStoredListedOpenedExportedKeptOverSaveAndDeleted()
		{
			MainWindow.Run(delegate
			{
				SorterTests.NewCase();
				AttachmentTabPage pane = MainWindow.Pane<AttachmentTabPage>("attachmentTabPage");
				DataTable rows = (DataTable)Field(pane, "attachmentsDataTable");
				byte[] data = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
				string source = Program.TempPath("evidence.bin");
				File.WriteAllBytes(source, data);

				// The attachment dialog's OK with no file chosen (or one that is not there) adds nothing.
				Common.Model.IsDirty = false;
				Assert.Null(Common.AttachmentsManager.AddAttachment(string.Empty, "nothing"));
				Assert.Null(Common.AttachmentsManager.AddAttachment(source + ".gone", "nothing"));
				Assert.Equal(0, Common.Model.Components.Attachments.Count);
				Assert.False(Common.Model.IsDirty);

				Common.AttachmentsManager.AddAttachment(source, "seized photo");
				Assert.Equal(new[] { "evidence.bin|seized photo" }, rows.Rows.Cast<DataRow>().Select(r => r["File"] + "|" + r["Description"]).ToArray());

				string path = Common.Model.GetPath();
				Common.MainLogic.FileCommands.Save();
				Common.MainLogic.FileCommands.Close(true);
				Common.MainLogic.FileCommands.OpenFile(path);

				// Kept in the case: listed again, chosen in the pane, opened and exported with the same bytes.
				Assert.Single(rows.Rows);
				Elegant.Grid.BoundGridControl grid = (Elegant.Grid.BoundGridControl)Field(pane, "attachmentGrid");
				grid.FocusedDataSourceItem = rows.Rows[0];
				grid.ResetSelectionToFocus();
				Attachment attachment = Common.Manager.SelectedAttachment;
				Assert.Equal("seized photo", attachment.Description);
				Common.AttachmentsManager.OpenFile();
				Assert.Equal(data, File.ReadAllBytes(Path.Combine(Path.GetTempPath(), "GALRALIX", "Attachments", "evidence.bin")));
				string target = Program.TempPath("exported.bin");
				Common.AttachmentsManager.ExportFile(target);
				Assert.Equal(data, File.ReadAllBytes(target));

				Common.AttachmentsManager.DeleteAttachment(attachment);
				Assert.Equal(0, Common.Model.Components.Attachments.Count);
				Assert.Null(Common.Manager.SelectedAttachment);
				Common.MainLogic.FileCommands.Save();
				Common.MainLogic.FileCommands.Close(true);
				Common.MainLogic.FileCommands.OpenFile(path);
				Assert.Empty(rows.Rows);
			});
		}
	}
}
