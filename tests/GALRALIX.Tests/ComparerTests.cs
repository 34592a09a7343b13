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

namespace GALRALIX.Tests
{
	/// <summary>
	/// Tools > Comparer: the comparer window as PDAConstructor opens it (on the open case, the
	/// view and the model pool), the second case chosen from its combo box.
	/// </summary>
	public class ComparerTests
	{
		[Fact]
		public void TwoCasesShowTheChangedCellTheChangedBinaryAndTheLeftOnlyFolder()
		{
			MainWindow.Run(delegate
			{
				string second = MakeCase("second", "Bob", new byte[] { 1, 2, 3, 4 }, false);
				// The first case is the open one.
				MakeCase("first", "Alice", new byte[] { 1, 2, 9, 4 }, true);

				using (ComparerForm form = Open(second))
				{
					Dictionary<string, TreeLine.Comparing> lines = Lines(form);
					Assert.Equal(TreeLine.Comparing.Different, lines["Log"]);
					Assert.Equal(TreeLine.Comparing.Different, lines["photo.bin"]);
					Assert.Equal(TreeLine.Comparing.LeftOne, lines["OnlyLeft"]);
					Assert.Equal(TreeLine.Comparing.Equal, lines["Calls"]);
					Assert.Equal(TreeLine.Comparing.Equal, lines["same.bin"]);
					form.Close();
				}
			});
		}

		/// <summary>
		/// What a double-click on a line opens (MainForm.OpenFileComparer): the grid compare for
		/// the table pair paints the changed cell pink; the hex compare marks the changed byte.
		/// </summary>
		[Fact]
		public void TheGridAndHexComparesMarkTheChangedCellAndBytes()
		{
			MainWindow.Run(delegate
			{
				string second = MakeCase("second", "Bob", new byte[] { 1, 2, 3, 4, 5 }, false);
				MakeCase("first", "Alice", new byte[] { 1, 2, 9, 9, 5 }, true);

				using (ComparerForm form = Open(second))
				{
					TreeLine log = Line(form, "Log");
					using (GALRALIX.Comparer.GridsComparer grids = new GALRALIX.Comparer.GridsComparer(
						log.LeftItem.Tag as Table, log.RightItem.Tag as Table, Common.View))
					{
						grids.Show();
						Application.DoEvents();
						Control left = Field<Control>(grids, "leftGridView");
						System.Collections.ArrayList changed = (System.Collections.ArrayList)left.Tag;
						Assert.Equal(new[] { "Alice" }, changed.Cast<Cell>().Select(c => c.ToString()).ToArray());
						Assert.True(PinkPixels(left) > 0);
						Assert.True(PinkPixels(Field<Control>(grids, "rightGridView")) > 0);
					}

					TreeLine photo = Line(form, "photo.bin");
					using (Stream l = ((Binary)photo.LeftItem.Tag).ToStream())
					using (Stream r = ((Binary)photo.RightItem.Tag).ToStream())
					using (GALRALIX.Comparer.FilesComparer files = new GALRALIX.Comparer.FilesComparer(l, r))
					{
						var differences = Field<GALRALIX.Comparer.ComparerHexView>(files, "leftHexView").differences;
						Assert.Equal(1, differences.Count);
						var difference = (GALRALIX.Comparer.Logic.Difference)differences.GetByIndex(0);
						Assert.Equal(2, difference.Start);
						Assert.Equal(3, difference.End);
						Assert.False(differences.Has(1));
						Assert.True(differences.Has(3));
						Assert.False(differences.Has(4));
					}
					form.Close();
				}
			});
		}

		[Fact]
		public void ACaseComparedWithItselfIsEqualEverywhere()
		{
			MainWindow.Run(delegate
			{
				string path = MakeCase("self", "Bob", new byte[] { 1, 2, 3 }, true);
				using (ComparerForm form = Open(path))
				{
					Dictionary<string, TreeLine.Comparing> lines = Lines(form);
					Assert.True(lines.Count >= 6);
					Assert.All(lines.Values, c => Assert.Equal(TreeLine.Comparing.Equal, c));
					form.Close();
				}
			});
		}

		/// <summary>
		/// A case with a folder "Calls" holding a table "Log" (Name, Number; two rows, the first
		/// name given), a binary "photo.bin", a folder "Same" with "same.bin", and optionally a
		/// folder "OnlyLeft". Saved; it stays the open case.
		/// </summary>
		private static string MakeCase(string name, string firstName, byte[] photo, bool onlyLeft)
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
			if (onlyLeft)
			{
				factory.CreateTreeNode(null, "OnlyLeft", Meaning.Folder);
			}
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
		/// Opens the comparer as the Tools menu does, then picks the other case in the second
		/// combo box (the list of files chosen before).
		/// </summary>
		private static ComparerForm Open(string other)
		{
			ComparerForm form = new ComparerForm(Common.Model, Common.View, Common.ModelPool);
			form.Show();
			Application.DoEvents();
			ComboBox combo = Field<ComboBox>(form, "secondFilesComboBox");
			combo.Items.Add(other);
			combo.Text = other;
			combo.SelectedIndex = combo.Items.Count - 1;
			Application.DoEvents();
			return form;
		}

		/// <summary>
		/// Every line of the compare view (expanded), by the name on either side.
		/// </summary>
		private static Dictionary<string, TreeLine.Comparing> Lines(ComparerForm form)
		{
			var view = Field<GALRALIX.Comparer.ComparerTreeTabPage>(form, "compareViewTab").ComparerView;
			view.ExpandAll();
			var result = new Dictionary<string, TreeLine.Comparing>();
			foreach (TreeLine line in view.Lines)
			{
				string text = line.LeftItem.IsNull ? line.RightItem.Text : line.LeftItem.Text;
				result[text] = line.ComparingResult;
			}
			return result;
		}

		private static TreeLine Line(ComparerForm form, string name)
		{
			var view = Field<GALRALIX.Comparer.ComparerTreeTabPage>(form, "compareViewTab").ComparerView;
			view.ExpandAll();
			return view.Lines.Cast<TreeLine>().First(l => l.LeftItem.Text == name);
		}

		private static int PinkPixels(Control control)
		{
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(control.Width, control.Height))
			{
				control.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, control.Width, control.Height));
				int count = 0;
				for (int x = 0; x < bitmap.Width; x++)
				{
					for (int y = 0; y < bitmap.Height; y++)
					{
						if (bitmap.GetPixel(x, y).ToArgb() == System.Drawing.Color.Pink.ToArgb())
						{
							count++;
						}
					}
				}
				return count;
			}
		}

		private static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}
	}
}
