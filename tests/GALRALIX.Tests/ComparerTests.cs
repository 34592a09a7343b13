using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALRALIX;
using TreeLine = GALRALIX.Comparer.Logic.TreeLine;
using Model.Data;
using Model.Data.Storage;
using Xunit;
using ComparerForm = GALRALIX.Comparer.MainForm;
using ComparerView = GALRALIX.Comparer.ComparerView;

namespace GALRALIX.Tests
{
	/// <summary>
	/// Tools > Comparer: the comparer window as PDAConstructor opens it (ShowDialog on the open
	/// case, the view and the model pool), the second case chosen from its combo box, and the
	/// lines read and clicked on the compare view as a user does.
	/// </summary>
	public class ComparerTests
	{
		/// <summary>
		/// The lines show on screen in their colours; a folder only in the first case and one only
		/// in the second are two lines.
		/// </summary>
		[Fact]
		public void TwoCasesShowTheirLinesOnScreenWithTheLeftOnlyAndRightOnlyFoldersApart()
		{
			MainWindow.Run(delegate
			{
				string second = MakeCase("second", "Bob", new byte[] { 1, 2, 3, 4 }, "OnlyRight");
				// The first case is the open one.
				MakeCase("first", "Alice", new byte[] { 1, 2, 9, 4 }, "OnlyLeft");

				Compare(second, delegate (ComparerForm form, ComparerView view)
				{
					Dictionary<string, TreeLine> lines = Rows(form, view);
					Assert.Equal(TreeLine.Comparing.Different, lines["Log"].ComparingResult);
					Assert.Equal(TreeLine.Comparing.Different, lines["photo.bin"].ComparingResult);
					Assert.Equal(TreeLine.Comparing.LeftOne, lines["OnlyLeft"].ComparingResult);
					Assert.Equal(TreeLine.Comparing.RightOne, lines["OnlyRight"].ComparingResult);
					Assert.Equal(TreeLine.Comparing.Equal, lines["Calls"].ComparingResult);
					Assert.Equal(TreeLine.Comparing.Equal, lines["same.bin"].ComparingResult);
					Assert.True(ScreenPixels(view, view.ChangedNodeColor) > 0);
					Assert.True(ScreenPixels(view, view.NewNodeColor) > 0);
				});
			});
		}

		/// <summary>
		/// A double-click on a line opens its compare (MainForm.OpenFileComparer): the grid compare
		/// for the table paints the changed cell pink with its text and takes the column widths the
		/// main grid kept for the table; the hex compare marks the changed bytes.
		/// </summary>
		[Fact]
		public void ADoubleClickOnALineOpensItsGridOrHexCompare()
		{
			MainWindow.Run(delegate
			{
				string second = MakeCase("second", "Bob", new byte[] { 1, 2, 3, 4, 5 }, "OnlyLeft");
				MakeCase("first", "Alice", new byte[] { 1, 2, 9, 9, 5 }, "OnlyLeft");

				Compare(second, delegate (ComparerForm form, ComparerView view)
				{
					Dictionary<string, TreeLine> lines = Rows(form, view);
					// The widths the main grid saves for the table when it leaves it.
					Common.View.AddNodeSettings((TreeItem)lines["Log"].LeftItem.Tag, new System.Collections.ArrayList { new GridColumnSettings("1", 120, true, false, true), new GridColumnSettings("2", 90, true, false, true) });
					DoubleClick<GALRALIX.Comparer.GridsComparer>(view, "Log", delegate (GALRALIX.Comparer.GridsComparer grids)
					{
						Control left = Field<Control>(grids, "leftGridView");
						Assert.Equal(120, ((Elegant.Grid.BoundGridControl)left).Columns[1].Width);
						System.Collections.ArrayList changed = (System.Collections.ArrayList)left.Tag;
						Assert.Equal(new[] { "Alice" }, changed.Cast<Cell>().Select(c => c.ToString()).ToArray());
						Assert.True(TextPixelsInPink(left) > 0);
						Assert.True(TextPixelsInPink(Field<Control>(grids, "rightGridView")) > 0);
					});
					DoubleClick<GALRALIX.Comparer.FilesComparer>(view, "photo.bin", delegate (GALRALIX.Comparer.FilesComparer files)
					{
						var differences = Field<GALRALIX.Comparer.ComparerHexView>(files, "leftHexView").differences;
						Assert.Equal(1, differences.Count);
						var difference = (GALRALIX.Comparer.Logic.Difference)differences.GetByIndex(0);
						Assert.Equal(2, difference.Start);
						Assert.Equal(3, difference.End);
						Assert.False(differences.Has(1));
						Assert.True(differences.Has(3));
						Assert.False(differences.Has(4));
					});
				});
			});
		}

		/// <summary>
		/// The open case chosen as the second one: its tree reuses the open model's root
		/// (ComparableTree.Open) instead of opening the file again, so both sides of every line are
		/// the same node, and all are equal.
		/// </summary>
		[Fact]
		public void TheOpenCaseAsTheSecondOneIsComparedOnItsOwnNodes()
		{
			MainWindow.Run(delegate
			{
				string path = MakeCase("self", "Bob", new byte[] { 1, 2, 3 }, "OnlyLeft");
				Compare(path, delegate (ComparerForm form, ComparerView view)
				{
					Dictionary<string, TreeLine> lines = Rows(form, view);
					Assert.Equal(new[] { "Calls", "Log", "OnlyLeft", "Same", "photo.bin", "same.bin" }, lines.Keys.OrderBy(k => k, StringComparer.Ordinal).ToArray());
					Assert.All(lines.Values, l => Assert.Same(l.LeftItem.Tag, l.RightItem.Tag));
					Assert.All(lines.Values, l => Assert.Equal(TreeLine.Comparing.Equal, l.ComparingResult));
					// A line inside a folder selected, Collapse all hides it: no line is selected.
					for (int row = view.Items.Count - 1; view.SelectedLine.LeftItem.Text != "same.bin"; Click(view, --row, 1))
					{
					}
					Field<ToolStripMenuItem>(form, "menuItemCollapseAll").PerformClick();
					Assert.Null(view.SelectedLine);
				});
			});
		}

		/// <summary>
		/// Options > Font: the size picked in the font dialog paints the view, a pick left with
		/// Cancel changes nothing, and Defaults brings back the starting font (Mono's dialog
		/// disposes the font it held when another is picked).
		/// </summary>
		[Fact]
		public void AFontPickedInTheFontDialogPaintsTheViewAndDefaultsRestoresTheFirst()
		{
			MainWindow.Run(delegate
			{
				string path = MakeCase("font", "Bob", new byte[] { 1, 2, 3 }, "OnlyLeft");
				Compare(path, delegate (ComparerForm form, ComparerView view)
				{
					float start = view.Font.Size;
					PickFont(form, "16", "OK");
					Assert.Equal(16, view.Font.Size);
					PickFont(form, "20", "Cancel");
					Assert.Equal(16, view.Font.Size);
					Assert.True(view.Font.Height > 0);
					Field<ToolStripMenuItem>(form, "menuItemDefaults").PerformClick();
					Assert.Equal(start, view.Font.Size);
					Assert.True(view.Font.Height > 0);
					Assert.True(ScreenPixels(view, view.ForeColor) > 0);
				});
			});
		}

		/// <summary>
		/// Options > Font, the size chosen in the dialog's size list, then its OK or Cancel button.
		/// </summary>
		private static void PickFont(ComparerForm form, string size, string button)
		{
			using (Timer answer = new Timer { Interval = 100 })
			{
				answer.Tick += delegate
				{
					Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && Controls(f).OfType<ListBox>().Any());
					if (dialog != null)
					{
						answer.Stop();
						ListBox sizes = Controls(dialog).OfType<ListBox>().First();
						sizes.SelectedItem = sizes.Items.Cast<object>().First(o => o.ToString() == size);
						Controls(dialog).OfType<Button>().First(b => b.Text == button).PerformClick();
					}
				};
				answer.Start();
				Field<ToolStripMenuItem>(form, "menuItemFont").PerformClick();
			}
		}

		private static IEnumerable<Control> Controls(Control parent)
		{
			foreach (Control child in parent.Controls)
			{
				yield return child;
				foreach (Control inner in Controls(child))
				{
					yield return inner;
				}
			}
		}

		/// <summary>
		/// A case with a folder "Calls" holding a table "Log" (Name, Number; two rows, the first
		/// name given), a binary "photo.bin", a folder "Same" with "same.bin", and an empty folder
		/// of the given name. Saved; it stays the open case.
		/// </summary>
		private static string MakeCase(string name, string firstName, byte[] photo, string folder)
		{
			Program.Start();
			Common.Manager.SelectedNode = null;
			if (Common.Model != null)
			{
				Common.Model.Close();
				Common.ModelPool.Remove(Common.Model);
			}
			Common.ModelPool.New(ModelPool.ModelTypes.SQLite);
			string path = Program.TempPath(name + Common.ResourceManager.GetString("PDAConstructor.CaseFileMainExtension"));
			Common.Model.New(path);
			var factory = Common.Model.Factory;
			TreeItem calls = factory.CreateTreeNode(null, "Calls", Meaning.Folder);
			Table log = (Table)factory.CreateTreeNode(calls, "Log", Meaning.Table);
			Column nameColumn = factory.CreateColumn(log, factory.CreatePropertyCell("Name"), ColumnType.Normal);
			Column numberColumn = factory.CreateColumn(log, factory.CreatePropertyCell("Number"), ColumnType.Normal);
			foreach (string[] values in new[] { new[] { firstName, "555-0100" }, new[] { "Carol", "555-0199" } })
			{
				Row row = factory.CreateRow(log);
				factory.CreateCell(row, nameColumn, Text(values[0]));
				factory.CreateCell(row, numberColumn, Text(values[1]));
			}
			Write(factory, (Binary)factory.CreateTreeNode(calls, "photo.bin", Meaning.Binary), photo);
			TreeItem same = factory.CreateTreeNode(null, "Same", Meaning.Folder);
			Write(factory, (Binary)factory.CreateTreeNode(same, "same.bin", Meaning.Binary), new byte[] { 7, 7, 7 });
			factory.CreateTreeNode(null, folder, Meaning.Folder);
			Common.Model.Save();
			return path;
		}

		private static Cell Text(string value)
		{
			MemoryCell cell = new MemoryCell(DataType.Text);
			cell.SetData(value);
			return cell;
		}

		private static void Write(Model.Data.Storage.Factory.IComponentFactory factory, Binary binary, byte[] data)
		{
			using (Stream stream = factory.CreateBinaryWriteStream(binary))
			{
				stream.Write(data, 0, data.Length);
			}
		}

		/// <summary>
		/// Opens the comparer as the Tools menu does (ShowDialog), picks the other case in the
		/// second combo box (the list of files chosen before) and runs the body in the dialog.
		/// </summary>
		private static void Compare(string other, Action<ComparerForm, ComparerView> body)
		{
			Exception error = null;
			using (ComparerForm form = new ComparerForm(Common.Model, Common.View, Common.ModelPool))
			{
				IntPtr handle = form.Handle;
				form.BeginInvoke((MethodInvoker)delegate
				{
					try
					{
						ComboBox combo = Field<ComboBox>(form, "secondFilesComboBox");
						combo.Items.Add(other);
						combo.Text = other;
						combo.SelectedIndex = combo.Items.Count - 1;
						Application.DoEvents();
						body(form, Field<GALRALIX.Comparer.ComparerTreeTabPage>(form, "compareViewTab").ComparerView);
					}
					catch (Exception e)
					{
						error = e;
					}
					form.Close();
				});
				form.ShowDialog();
			}
			Rethrow(error);
		}

		/// <summary>
		/// Every line of the view after the context menu's Expand all, by the name on either side,
		/// read as a user does: one row an item of the view, a click on the row selects its line.
		/// </summary>
		private static Dictionary<string, TreeLine> Rows(ComparerForm form, ComparerView view)
		{
			Field<ToolStripMenuItem>(form, "menuItemExpandAll").PerformClick();
			var result = new Dictionary<string, TreeLine>();
			for (int row = 0; row < view.Items.Count; row++)
			{
				Click(view, row, 1);
				TreeLine line = view.SelectedLine;
				result[line.LeftItem.IsNull ? line.RightItem.Text : line.LeftItem.Text] = line;
			}
			return result;
		}

		/// <summary>
		/// A click on the row (press and release) as Mono's ListView hands it on: the view must be
		/// enabled to get it.
		/// </summary>
		private static void Click(ComparerView view, int row, int clicks)
		{
			Assert.True(view.Enabled);
			int height = Field<int>(view, "rowHeight_");
			var args = new MouseEventArgs(MouseButtons.Left, clicks, 100, Field<int>(view, "headerHeight_") + row * height + height / 2, 0);
			foreach (string handler in new[] { "OnMouseDown", "OnMouseUp" })
			{
				typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { args });
			}
		}

		/// <summary>
		/// Double-clicks the row of the named line; the compare window it opens (modal) is checked
		/// and closed.
		/// </summary>
		private static void DoubleClick<T>(ComparerView view, string name, Action<T> check) where T : Form
		{
			int row = 0;
			for (Click(view, row, 1); view.SelectedLine.LeftItem.Text != name; Click(view, ++row, 1))
			{
			}
			T window = null;
			Exception error = null;
			view.BeginInvoke((MethodInvoker)delegate
			{
				try
				{
					window = Application.OpenForms.OfType<T>().Single();
					Application.DoEvents();
					check(window);
				}
				catch (Exception e)
				{
					error = e;
				}
				if (window != null)
				{
					window.Close();
				}
			});
			Click(view, row, 2);
			Rethrow(error);
			Assert.NotNull(window);
		}

		private static void Rethrow(Exception error)
		{
			if (error != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			}
		}

		/// <summary>
		/// Pixels of the colour on screen over the control's client area, as a user sees them.
		/// </summary>
		private static int ScreenPixels(Control control, System.Drawing.Color colour)
		{
			control.Refresh();
			Application.DoEvents();
			System.Drawing.Rectangle area = control.RectangleToScreen(control.ClientRectangle);
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(area.Width, area.Height))
			{
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
				{
					g.CopyFromScreen(area.Location, System.Drawing.Point.Empty, area.Size);
				}
				return Pixels(bitmap, bitmap.Width, bitmap.Height, c => c.ToArgb() == colour.ToArgb()).Count;
			}
		}

		/// <summary>
		/// Dark (text) pixels inside the bounds of the grid's pink (changed) cells.
		/// </summary>
		private static int TextPixelsInPink(Control grid)
		{
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(grid.Width, grid.Height))
			{
				grid.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, grid.Width, grid.Height));
				var pink = Pixels(bitmap, bitmap.Width, bitmap.Height, c => c.ToArgb() == System.Drawing.Color.Pink.ToArgb());
				Assert.NotEmpty(pink);
				return Pixels(bitmap, pink.Max(p => p.X), pink.Max(p => p.Y), c => c.R + c.G + c.B < 300)
					.Count(p => p.X >= pink.Min(q => q.X) && p.Y >= pink.Min(q => q.Y));
			}
		}

		private static List<System.Drawing.Point> Pixels(System.Drawing.Bitmap bitmap, int width, int height, Func<System.Drawing.Color, bool> match)
		{
			var found = new List<System.Drawing.Point>();
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					if (match(bitmap.GetPixel(x, y)))
					{
						found.Add(new System.Drawing.Point(x, y));
					}
				}
			}
			return found;
		}

		private static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}
	}
}
