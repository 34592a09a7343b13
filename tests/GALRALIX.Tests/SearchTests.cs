using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GALRALIX;
using GALRALIX.GUI.MWF;
using GALRALIX.OptionsComponents;
using GlacialComponents.Controls.GlacialTreeList;
using Model.Data;
using Xunit;

namespace GALRALIX.Tests
{
	public class SearchTests
	{
		/// <summary>
		/// Edit > Find: the dialog with the given choice made, started with its Start button; waits
		/// for the search to end and returns its result.
		/// </summary>
		private static FindResult Find(Action<SearchDialog> choose)
		{
			FindResult before = Common.SearchManager.CurrentFindResult;
			using (SearchDialog dialog = new SearchDialog(false))
			{
				dialog.Show();
				choose(dialog);
				Views.Call(dialog, "buttonStart_Click", null, EventArgs.Empty);
				Assert.True(Views.WaitFor(() => !Common.SearchManager.SearchInProgress && Common.SearchManager.CurrentFindResult != before));
				dialog.Close();
			}
			return Common.SearchManager.CurrentFindResult;
		}

		private static void Check(SearchDialog dialog, string radio)
		{
			((RadioButton)Views.Get(dialog, radio)).Checked = true;
		}

		private static void Type(SearchDialog dialog, string box, string text)
		{
			((Control)Views.Get(dialog, box)).Text = text;
		}

		/// <summary>Double-clicks the hit of the node under the search's row in the results pane.</summary>
		private static void Choose(SearchTabPage pane, FindResult result, TreeItem node)
		{
			GlacialTreeList list = (GlacialTreeList)Views.Get(pane, "treeListView");
			GTLTreeNode row = list.Nodes.Cast<GTLTreeNode>().Single(n => n.Tag == result);
			list.FocusedNode = row.Nodes.Cast<GTLTreeNode>().Single(n => n.Tag == node);
			Views.Call(pane, "treeListView_DoubleClick", list, EventArgs.Empty);
			Assert.True(Views.WaitFor(() => !Common.SearchManager.BackSearchInProgress));
			Application.DoEvents();
		}

		[Fact]
		public void TextSearchListsHitsAndChoosingOneHighlightsIt()
		{
			MainWindow.Run(delegate
			{
				Views.Case c = Views.NewCase();
				SearchTabPage pane = Views.Pane<SearchTabPage>("searchTabPage");
				// Edit > Find shows the results pane beside the bookmarks.
				pane.Show(Views.Pane<BookmarkTabPage>("bookmarkTabPage").Pane, null);

				FindResult result = Find(dialog =>
				{
					Check(dialog, "radioButtonSearchText");
					Type(dialog, "textBoxSearchText", "falcon");
				});

				// (Nodes are compared by reference: a tree item is also a collection of its children.)
				Assert.Equal(2, result.Nodes.Count);
				Assert.Contains(result.Nodes, n => n == c.Table);
				Assert.Contains(result.Nodes, n => n == c.Text);

				// A hit in a binary: the node is selected and the first hit is selected in the text
				// view; Find next (F7) moves to the next one.
				StreamTextViewTabPage text = Views.Pane<StreamTextViewTabPage>("streamTextViewTabPage");
				Choose(pane, result, c.Text);
				Assert.Same(c.Text, Common.Manager.SelectedNode);
				int first = Views.Sms.IndexOf("falcon");
				Assert.Equal(first, text.StreamTextView.FirstSelectedByte);
				Views.Call(text, "menuItemSearchNext_Click", null, EventArgs.Empty);
				Assert.Equal(Views.Sms.IndexOf("falcon", first + 1), text.StreamTextView.FirstSelectedByte);

				// A hit in a table: the grid focuses the cell.
				GridTabPage grid = Views.Pane<GridTabPage>("gridTabPage");
				Choose(pane, result, c.Table);
				Assert.Same(c.Table, Common.Manager.SelectedNode);
				Assert.Equal("Falcon Ltd", grid.dataGrid.FocusedCell.DataValue.ToString());

				// A hit in an RTF cell: the RTF view selects it.
				FindResult rtf = Find(dialog =>
				{
					Check(dialog, "radioButtonSearchText");
					Type(dialog, "textBoxSearchText", "lunch");
				});
				Choose(pane, rtf, c.Notes);
				RichTextBox box = (RichTextBox)Views.Get(Views.Pane<RTFViewTabPage>("rtfViewTabPage"), "richTextBox");
				Assert.Equal("lunch", box.SelectedText);
				// Also in the table's first row, where the grid's focus does not move.
				Choose(pane, Find(dialog =>
				{
					Check(dialog, "radioButtonSearchText");
					Type(dialog, "textBoxSearchText", "noon");
				}), c.Notes);
				Assert.Equal("noon", box.SelectedText);
			});
		}

		[Fact]
		public void HexAndFileMaskSearchesFindTheirNodes()
		{
			MainWindow.Run(delegate
			{
				Views.Case c = Views.NewCase();

				// "secret" as bytes.
				FindResult hex = Find(dialog =>
				{
					Check(dialog, "radioButtonSearchHex");
					Type(dialog, "textBoxSearchHex", "73 65 63 72 65 74");
				});
				Assert.Same(c.Text, Assert.Single(hex.Nodes));

				FindResult mask = Find(dialog =>
				{
					Check(dialog, "radioButtonSearchFiles");
					Check(dialog, "radioButtonFileMask");
					Type(dialog, "textBoxFileMask", "*.png");
				});
				Assert.Same(c.Image, Assert.Single(mask.Nodes));
			});
		}

		[Fact]
		public void TheDialogRefusesAnInvalidExpression()
		{
			MainWindow.Run(delegate
			{
				Views.Case c = Views.NewCase();
				using (SearchDialog dialog = new SearchDialog(false))
				{
					dialog.Show();
					Check(dialog, "radioButtonSearchText");
					var box = (RennoVia.Controls.Search.BooleanSearchTextBox)Views.Get(dialog, "textBoxSearchText");
					box.Text = "falcon AND (phone";
					Assert.False(box.IsExpressionValid);
					box.Text = "falcon AND (phone OR \"secret word\")";
					Assert.True(box.IsExpressionValid);

					// Start with a refused expression: the refusal shows and no search starts.
					box.Text = "falcon AND";
					var texts = new System.Collections.Generic.List<string>();
					using (PluginJobs.AnswerMessageBoxes(DialogResult.OK, texts))
					{
						Views.Call(dialog, "buttonStart_Click", null, EventArgs.Empty);
					}
					Assert.Equal(new[] { Common.ResourceManager.GetString("SearchDialog.InvalidExpression.Message.Text") }, texts);
					Assert.False(Common.SearchManager.SearchInProgress);
					Assert.False(((Button)Views.Get(dialog, "buttonPause")).Enabled);
					dialog.Close();
				}
			});
		}

		/// <summary>
		/// Presses the dialog's code-page button ("..."); a UI timer answers the options window it
		/// opens: ticks the encoding on the page shown and presses OK. Returns that page's name.
		/// </summary>
		private static string AddCodePage(SearchDialog dialog, string encoding)
		{
			string page = null;
			using (Timer timer = new Timer { Interval = 100 })
			{
				timer.Tick += delegate
				{
					OptionForm options = Application.OpenForms.OfType<OptionForm>().FirstOrDefault(f => f.Visible);
					if (options != null && page == null)
					{
						page = ((TabControl)Views.Get(options, "tabcontrolOptions")).SelectedTab.Name;
						CheckedListBox list = (CheckedListBox)Views.Get(options, "checkedLBEncodings");
						list.SetItemChecked(list.Items.IndexOf(encoding), true);
						((Button)Views.Get(options, "buttonOk")).PerformClick();
					}
				};
				timer.Start();
				((Button)Views.Get(dialog, "buttonCodePage")).PerformClick();
			}
			return page;
		}

		[Fact]
		public void CodePageButtonOpensTheOptionsOnTheEncodingsAndTheDialogOffersTheOnesTicked()
		{
			MainWindow.Run(delegate
			{
				Views.NewCase();
				string[] before = Common.Settings.EncodingsNames;
				using (SearchDialog dialog = new SearchDialog(false))
				{
					dialog.Show();
					Check(dialog, "radioButtonSearchText");
					Assert.Equal("tabPageEncodings", AddCodePage(dialog, "UTF-16"));
					Assert.Contains("UTF-16", ((ComboBox)Views.Get(dialog, "comboBoxCodePage")).Items.Cast<string>());
					dialog.Close();
				}
				Common.Settings.EncodingsNames = before;
			});
		}

		/// <summary>
		/// With Match case off a term is a hit only where it is written in the chosen code page,
		/// and a hit is as long as the term in it: "Falcon" in UTF-16 is 12 bytes.
		/// </summary>
		[Fact]
		public void TextIsFoundOnlyInTheChosenCodePageAndItsHitIsTheTermsBytes()
		{
			MainWindow.Run(delegate
			{
				Views.Case c = Views.NewCase();
				Binary utf16 = (Binary)Common.Model.Factory.CreateTreeNode(c.Folder, "note16.txt", Meaning.Binary);
				using (Stream stream = Common.Model.Factory.CreateBinaryWriteStream(utf16))
				{
					byte[] data = Encoding.Unicode.GetBytes("Falcon seen at the gate");
					stream.Write(data, 0, data.Length);
				}
				Common.MainLogic.FileCommands.Save();
				SearchTabPage pane = Views.Pane<SearchTabPage>("searchTabPage");
				pane.Show(Views.Pane<BookmarkTabPage>("bookmarkTabPage").Pane, null);
				string[] before = Common.Settings.EncodingsNames;

				FindResult unicode = Find(dialog =>
				{
					Check(dialog, "radioButtonSearchText");
					AddCodePage(dialog, "UTF-16");
					Type(dialog, "textBoxSearchText", "falcon");
					((ComboBox)Views.Get(dialog, "comboBoxCodePage")).SelectedItem = "UTF-16";
				});
				Assert.Contains(unicode.Nodes, n => n == utf16);
				Assert.DoesNotContain(unicode.Nodes, n => n == c.Text);
				Choose(pane, unicode, utf16);
				StreamHexViewTabPage hex = Views.Pane<StreamHexViewTabPage>("streamHexViewTabPage");
				Assert.Equal(0, hex.StreamHexView.FirstSelectedByte);
				Assert.Equal(11, hex.StreamHexView.LastSelectedByte);
				Assert.Equal(11, Views.Pane<StreamTextViewTabPage>("streamTextViewTabPage").StreamTextView.LastSelectedByte);

				FindResult utf8 = Find(dialog =>
				{
					Check(dialog, "radioButtonSearchText");
					Type(dialog, "textBoxSearchText", "falcon");
					((ComboBox)Views.Get(dialog, "comboBoxCodePage")).SelectedItem = "UTF-8";
				});
				Assert.DoesNotContain(utf8.Nodes, n => n == utf16);
				Assert.Contains(utf8.Nodes, n => n == c.Text);

				Common.Settings.EncodingsNames = before;
			});
		}
	}
}
