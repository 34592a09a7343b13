using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GALRALIX;
using GALRALIX.GUI.MWF;
using Model.Data;
using Xunit;

namespace GALRALIX.Tests
{
	/// <summary>
	/// The main window as MainApp.Run makes it, once for the view and search tests, and a case
	/// holding a folder, a table, a text binary, an image file, an HTML file and an RTF cell.
	/// </summary>
	internal static class Views
	{
		public const string Sms = "Hello from the phone: secret word is falcon. Again: falcon.";

		private static MainForm form_;

		public static MainForm Form
		{
			get
			{
				if (form_ == null)
				{
					form_ = MainWindow.Form;
					form_.Show();
					Application.DoEvents();
					// The window hides itself when first activated until the start is done; the
					// panes are placed by View > Default layout, whatever layout a former run saved.
					form_.Visible = true;
					Call(Get(form_, "constructor"), "menuItemDefaultLayout_Click", null, EventArgs.Empty);
					Application.DoEvents();
				}
				return form_;
			}
		}

		/// <summary>A pane of the main window (a private field of its PDAConstructor).</summary>
		public static T Pane<T>(string field)
		{
			object constructor = Get(Form, "constructor");
			return (T)Get(constructor, field);
		}

		public static object Get(object target, string field)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (info != null)
				{
					return info.GetValue(target);
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		public static void Call(object target, string method, params object[] args)
		{
			target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
		}

		public class Case
		{
			public TreeItem Folder;
			public Table Table;
			public Table Notes;
			public Table Empty;
			public Binary Text;
			public Binary Image;
			public Binary Html;
		}

		public static Case NewCase()
		{
			MainForm form = Form;
			Common.Manager.SelectedNode = null;
			string path = Program.TempPath("case" + Common.ResourceManager.GetString("PDAConstructor.CaseFileMainExtension"));
			if (Common.Model != null)
			{
				Common.Model.Close();
				Common.ModelPool.Remove(Common.Model);
			}
			// Grid column settings are kept by table ID, which each new case reuses.
			Common.View.Clear();
			Common.ModelPool.New(Model.Data.Storage.ModelPool.ModelTypes.SQLite);
			Common.Model.New(path);
			var factory = Common.Model.Factory;
			Case c = new Case();
			c.Folder = factory.CreateTreeNode(null, "Phone", Meaning.Folder);
			c.Table = factory.CreateTreeNode(c.Folder, "Contacts", Meaning.Table) as Table;
			c.Table.Properties.Add(factory.CreatePropertyCell("Source"), factory.CreatePropertyCell("SIM card"));
			Column name = factory.CreateColumn(c.Table, factory.CreatePropertyCell("Name"), ColumnType.Normal);
			Column number = factory.CreateColumn(c.Table, factory.CreatePropertyCell("Number"), ColumnType.Normal);
			string[,] rows = { { "Alice", "555-0101" }, { "Falcon Ltd", "555-0102" }, { "Carol", "555-0103" } };
			for (int i = 0; i < rows.GetLength(0); i++)
			{
				Row row = factory.CreateRow(c.Table);
				factory.CreateCell(row, name, factory.CreatePropertyCell(rows[i, 0]));
				factory.CreateCell(row, number, factory.CreatePropertyCell(rows[i, 1]));
			}
			c.Notes = factory.CreateTreeNode(c.Folder, "Notes", Meaning.Table) as Table;
			Column note = factory.CreateColumn(c.Notes, factory.CreatePropertyCell("Note"), ColumnType.Normal);
			factory.CreateCell(factory.CreateRow(c.Notes), note,
				new PropertyCell(DataType.RtfText, Encoding.Unicode.GetBytes(@"{\rtf1\ansi {\b Meeting} at noon\par}")));
			factory.CreateCell(factory.CreateRow(c.Notes), note,
				new PropertyCell(DataType.RtfText, Encoding.Unicode.GetBytes(@"{\rtf1\ansi Then lunch with Dave\par}")));
			c.Empty = factory.CreateTreeNode(c.Folder, "Calls", Meaning.Table) as Table;
			c.Text = factory.CreateTreeNode(c.Folder, "sms.txt", Meaning.Binary) as Binary;
			Write(factory, c.Text, Encoding.ASCII.GetBytes(Sms));
			c.Image = factory.CreateTreeNode(c.Folder, "photo.png", Meaning.File) as Binary;
			using (Bitmap bitmap = new Bitmap(40, 30))
			using (MemoryStream png = new MemoryStream())
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(Color.Red);
				}
				bitmap.Save(png, ImageFormat.Png);
				Write(factory, c.Image, png.ToArray());
			}
			c.Html = factory.CreateTreeNode(c.Folder, "page.html", Meaning.File) as Binary;
			Write(factory, c.Html, Encoding.ASCII.GetBytes("<html><body><p>Hello</p></body></html>"));
			Common.MainLogic.FileCommands.Save();
			Application.DoEvents();
			return c;
		}

		private static void Write(Model.Data.Storage.Factory.IComponentFactory factory, Binary binary, byte[] data)
		{
			using (Stream stream = factory.CreateBinaryWriteStream(binary))
			{
				stream.Write(data, 0, data.Length);
			}
		}

		/// <summary>Clicks the node in the workspace tree (its parents are expanded first).</summary>
		public static void SelectInTree(TreeItem node)
		{
			MainTreeList tree = (MainTreeList)Get(Pane<MainTreeTabPage>("workspaceTabPage"), "treeListView");
			var nodes = tree.Nodes;
			MainTreeListNode found = null;
			var steps = new System.Collections.Generic.List<TreeItem>();
			for (TreeItem item = node; item != null && item != Common.Model.Root; item = item.Parent as TreeItem)
			{
				steps.Insert(0, item);
			}
			foreach (TreeItem step in steps)
			{
				found = nodes.Cast<MainTreeListNode>().First(n => n.Node == step);
				found.Expand();
				Application.DoEvents();
				nodes = found.Nodes;
			}
			tree.FocusedNode = found;
			Application.DoEvents();
		}

		/// <summary>Selects the node as the workspace tree does and lets the panes redraw.</summary>
		public static void Select(TreeItem node)
		{
			Common.Manager.SelectedNode = node;
			Application.DoEvents();
		}

		/// <summary>Activates the pane as a click on it does: its first control takes the focus.</summary>
		public static void Activate(WeifenLuo.WinFormsUI.Docking.DockContent pane)
		{
			pane.Activate();
			Application.DoEvents();
		}

		/// <summary>Opens the Edit menu and clicks the item if the menu offers it enabled.</summary>
		public static void Edit(string item)
		{
			object constructor = Get(Form, "constructor");
			Call(constructor, "menuItemEdit_Popup", null, EventArgs.Empty);
			ToolStripMenuItem menuItem = (ToolStripMenuItem)Get(constructor, item);
			Assert.True(menuItem.Enabled, item);
			menuItem.PerformClick();
			Application.DoEvents();
		}

		/// <summary>Pumps messages until the condition holds (at most 20 s).</summary>
		public static bool WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!condition() && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			Application.DoEvents();
			return condition();
		}
	}

	public class ViewTests
	{
		[Fact]
		public void SelectingNodesFillsTheViewers()
		{
			MainWindow.Run(delegate
			{
				Views.Case c = Views.NewCase();
				GridTabPage grid = Views.Pane<GridTabPage>("gridTabPage");
				StreamTextViewTabPage text = Views.Pane<StreamTextViewTabPage>("streamTextViewTabPage");
				StreamHexViewTabPage hex = Views.Pane<StreamHexViewTabPage>("streamHexViewTabPage");
				RTFViewTabPage rtf = Views.Pane<RTFViewTabPage>("rtfViewTabPage");
				ViewFileTabPage file = Views.Pane<ViewFileTabPage>("viewFileTabPage");
				DockContentProperties properties = Views.Pane<DockContentProperties>("dockContentProperties");

				Views.SelectInTree(c.Table);
				Assert.Same(c.Table, Common.Manager.SelectedNode);
				Assert.False(grid.IsHidden);
				Elegant.Grid.BoundGridControl bound = (Elegant.Grid.BoundGridControl)Views.Get(grid.dataGrid, "boundGrid");
				var rows = (System.Data.DataTable)bound.DataSource;
				Assert.Equal(new[] { "Alice", "Falcon Ltd", "Carol" }, rows.Rows.Cast<System.Data.DataRow>().Select(r => r[1].ToString()).ToArray());
				var props = (System.Data.DataTable)((Elegant.Grid.BoundGridControl)Views.Get(properties, "propertyGrid")).DataSource;
				Assert.Contains(props.Rows.Cast<System.Data.DataRow>(), r => r["Name"].ToString() == "Source" && r["Value"].ToString() == "SIM card");

				Views.Select(c.Text);
				Assert.True(grid.IsHidden);
				Assert.Equal(Views.Sms.Length, text.StreamTextView.Length);
				Assert.Equal(Views.Sms.Length, hex.StreamHexView.Length);
				text.StreamTextView.SelectText(0, 4);
				Assert.Equal("Hello", text.StreamTextView.GetSelectedText());
				Assert.Equal("Hello", hex.StreamHexView.GetSelectedText());

				// The RTF page's first showing raises nothing on the main window's thread, also once
				// another text box has measured the font (as the running program's boxes have).
				using (TextBox typed = new TextBox { Text = "Meeting at noon" })
				{
					typed.CreateControl();
				}
				Exception thrown = null;
				System.Threading.ThreadExceptionEventHandler record = (sender, e) => thrown = e.Exception;
				Application.ThreadException += record;
				Views.Select(c.Notes);
				Application.ThreadException -= record;
				Assert.Null(thrown);
				Assert.False(rtf.IsHidden);
				Assert.Equal("Meeting at noon", ((RichTextBox)Views.Get(rtf, "richTextBox")).Text.Trim());

				Views.Select(c.Image);
				Assert.False(file.IsHidden);
				Image image = ((ImageViewControl)Views.Get(file, "imageViewControl_")).Image;
				Assert.Equal(new Size(40, 30), image.Size);

				// An HTML file goes to the HTML control (detected as HTML through MagicDetect).
				Views.Select(c.Html);
				Assert.False(file.IsHidden);
				Assert.True(((Control)Views.Get(file, "htmlControl_")).Visible);
				Assert.False(((Control)Views.Get(file, "imageViewControl_")).Visible);

				Views.Select(c.Folder);
				Assert.True(file.IsHidden);
				Assert.True(grid.IsHidden);
				Assert.True(rtf.IsHidden);
			});
		}

		[Fact]
		public void EditSelectAllAndCopyTakeTheViewersData()
		{
			MainWindow.Run(delegate
			{
				Views.Case c = Views.NewCase();
				StreamTextViewTabPage text = Views.Pane<StreamTextViewTabPage>("streamTextViewTabPage");
				StreamHexViewTabPage hex = Views.Pane<StreamHexViewTabPage>("streamHexViewTabPage");
				GridTabPage grid = Views.Pane<GridTabPage>("gridTabPage");

				Views.Select(c.Text);
				Views.Activate(text);
				Views.Edit("menuItemSelectAll");
				Assert.Equal(0, hex.StreamHexView.FirstSelectedByte);
				Assert.Equal(Views.Sms.Length - 1, hex.StreamHexView.LastSelectedByte);
				Views.Edit("menuItemCopy");
				Assert.Equal(Views.Sms, Clipboard.GetText());

				// Go to 30, typed into the offset dialog.
				using (Timer answer = new Timer { Interval = 100 })
				{
					answer.Tick += delegate
					{
						Form go = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Go to" && f.Visible);
						if (go != null)
						{
							go.Controls.OfType<TextBox>().Single().Text = "30";
							((Button)go.AcceptButton).PerformClick();
						}
					};
					answer.Start();
					Views.Edit("menuItemGoTo");
				}
				Assert.Equal(30, text.StreamTextView.FirstSelectedByte);

				Views.Activate(hex);
				hex.StreamHexView.SelectText(0, 1);
				Views.Edit("menuItemCopy");
				Assert.Equal("48 65", Clipboard.GetText().Trim());

				Views.Select(c.Table);
				Views.Activate(grid);
				grid.dataGrid.Select(c.Table.ItemAt(1).ItemAt(1));
				Views.Edit("menuItemCopy");
				Assert.Equal("555-0102", Clipboard.GetText());
			});
		}
	
		[Fact]
		public void ColumnEditorHidesAndReordersGridColumns()
		{
			MainWindow.Run(delegate
			{
				Views.Case c = Views.NewCase();
				GridTabPage grid = Views.Pane<GridTabPage>("gridTabPage");
				Views.Select(c.Table);
				Elegant.Grid.BoundGridControl bound = (Elegant.Grid.BoundGridControl)Views.Get(grid.dataGrid, "boundGrid");

				// A right click on a column header offers "Columns..."; one on a cell the usual items.
				ContextMenuStrip menu = (ContextMenuStrip)Views.Get(grid.dataGrid, "contextMenuStrip1");
				Assert.Equal(new[] { "Columns..." }, RightClick(bound, menu, 30, 8));
				string[] onCell = RightClick(bound, menu, 30, 30);
				Assert.Contains("Copy Focused Cell", onCell);
				Assert.DoesNotContain("Columns...", onCell);

				// Grid menu "Columns...": the dialog gets the grid's columns but the check box column.
				var columns = bound.Columns.Cast<Elegant.Grid.Column>().Where(col => col.CellType != typeof(Elegant.Grid.CheckBoxCell)).ToArray();
				using (ColumnEditorDialog dialog = new ColumnEditorDialog(columns))
				{
					dialog.ColumnsChanged += (ColumnEditorDialog.ColumnsChangedEventHandler)Delegate.CreateDelegate(
						typeof(ColumnEditorDialog.ColumnsChangedEventHandler), grid.dataGrid, "columnEditorDialog_ColumnsChanged");
					dialog.Show();
					CheckedListBox list = (CheckedListBox)Views.Get(dialog, "checkedListBoxColumns");
					list.SelectedIndex = 1;
					Views.Call(dialog, "buttonHide_Click", null, EventArgs.Empty);
					Views.Call(dialog, "buttonMoveUp_Click", null, EventArgs.Empty);
					// The last visible column can't be hidden.
					list.SelectedIndex = 1;
					Views.Call(dialog, "buttonHide_Click", null, EventArgs.Empty);
					Views.Call(dialog, "buttonOK_Click", null, EventArgs.Empty);
				}

				var shown = bound.Columns.Cast<Elegant.Grid.Column>().Where(col => col.CellType != typeof(Elegant.Grid.CheckBoxCell)).ToArray();
				Assert.Equal(new[] { "Number", "Name" }, shown.Select(col => col.HeaderText).ToArray());
				Assert.Equal(new[] { false, true }, shown.Select(col => col.Visible).ToArray());

				// The choice is kept with a binary selected in between.
				Views.Select(c.Text);
				Views.Select(c.Table);
				shown = bound.Columns.Cast<Elegant.Grid.Column>().Where(col => col.CellType != typeof(Elegant.Grid.CheckBoxCell)).ToArray();
				Assert.Equal(new[] { "Number", "Name" }, shown.Select(col => col.HeaderText).ToArray());
				Assert.Equal(new[] { false, true }, shown.Select(col => col.Visible).ToArray());

				// A value selected elsewhere (a bookmark, a search) focuses its own column's cell.
				Common.Manager.SelectedValue = c.Table.ItemAt(1).ItemAt(0);
				Application.DoEvents();
				Assert.Equal("Name", bound.FocusedCellColumn.HeaderText);
				Views.Activate(grid);
				Views.Edit("menuItemCopy");
				Assert.Equal("Falcon Ltd", Clipboard.GetText());
			});
		}

		/// <summary>A right click as the window system hands it to the control; returns the menu's items.</summary>
		private static string[] RightClick(Control control, ContextMenuStrip menu, int x, int y)
		{
			foreach (int message in new[] { 0x204, 0x205 })
			{
				Views.Call(control, "WndProc", Message.Create(control.Handle, message, (IntPtr)(message == 0x204 ? 2 : 0), (IntPtr)((y << 16) | x)));
			}
			Application.DoEvents();
			string[] items = menu.Items.Cast<ToolStripItem>().Where(item => menu.Visible && item.Available && !(item is ToolStripSeparator)).Select(item => item.Text).ToArray();
			menu.Close();
			return items;
		}

		[Fact]
		public void OpenWithWritesTheSelectedBinaryToATempFile()
		{
			MainWindow.Run(delegate
			{
				Views.Case c = Views.NewCase();
				string name = "evidence-" + Guid.NewGuid().ToString("N") + ".bin";
				// A file node (as the case storage, converter and sorter put in) opens as a binary does.
				Binary binary = Common.Model.Factory.CreateTreeNode(c.Folder, name, Meaning.File) as Binary;
				using (Stream stream = Common.Model.Factory.CreateBinaryWriteStream(binary))
				{
					stream.Write(new byte[] { 7, 8, 9 }, 0, 3);
				}
				Views.Select(binary);
				ToolStripMenuItem openWith = (ToolStripMenuItem)Views.Get(Views.Get(Views.Form, "constructor"), "menuItemOpenWith");
				Assert.True(openWith.Enabled);
				// The desktop's opener is a script here that notes what it was given.
				string bin = Path.GetDirectoryName(Program.TempPath("xdg-open"));
				string log = Path.Combine(bin, "opened.txt");
				File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + log + "\n");
				System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
				string path = Environment.GetEnvironmentVariable("PATH");
				Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
				try
				{
					openWith.PerformClick();
					Assert.True(Views.WaitFor(() => File.Exists(log)));
				}
				finally
				{
					Environment.SetEnvironmentVariable("PATH", path);
				}

				string written = Path.Combine(Path.GetTempPath(), name);
				Assert.Equal(written, File.ReadAllText(log).Trim());
				Assert.Equal(new byte[] { 7, 8, 9 }, File.ReadAllBytes(written));
				File.Delete(written);
			});
		}

		[Fact]
		public void NodesWithNothingToShowLeaveTheViewersEmpty()
		{
			MainWindow.Run(delegate
			{
				Views.Case c = Views.NewCase();
				GridTabPage grid = Views.Pane<GridTabPage>("gridTabPage");
				StreamTextViewTabPage text = Views.Pane<StreamTextViewTabPage>("streamTextViewTabPage");
				RTFViewTabPage rtf = Views.Pane<RTFViewTabPage>("rtfViewTabPage");
				ViewFileTabPage file = Views.Pane<ViewFileTabPage>("viewFileTabPage");
				Binary empty = Common.Model.Factory.CreateTreeNode(c.Folder, "empty.png", Meaning.File) as Binary;

				Views.Select(c.Text);
				Assert.Equal(Views.Sms.Length, text.StreamTextView.Length);

				// A table without rows: the grid shows it empty, the value and the text view are cleared.
				Views.Select(c.Empty);
				Assert.Null(Common.Manager.SelectedValue);
				Assert.Equal(0, text.StreamTextView.Length);
				Assert.Equal(0, ((System.Data.DataTable)((Elegant.Grid.BoundGridControl)Views.Get(grid.dataGrid, "boundGrid")).DataSource).Rows.Count);

				// An empty file: nothing to show in the file view.
				Views.Select(empty);
				Assert.True(file.IsHidden);
				Assert.True(rtf.IsHidden);

				Views.Select(null);
				Assert.True(grid.IsHidden);
				Assert.True(file.IsHidden);
			});
		}
	}
}
