using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Model.Data;
using Model.Data.Utils;
using GALRALIX.GUI.MWF;
using GALRALIX.OptionsComponents;
using SearchSettings = GALRALIX.DatabaseModel.Database.SearchSettings;

namespace GALRALIX.Search
{
	/// <summary>
	/// Searches the open case with the settings in Common.View.SearchSettings: by file mask (the
	/// names of binaries), by a boolean text expression (table cells, properties and the text of
	/// binaries in the chosen code page) or by hex bytes (binaries and binary cells).
	/// RunGlobalSearch walks the tree on a worker thread, raising FoundInNode per hit; the run
	/// becomes CurrentFindResult and, with history on, is kept in Common.View.FindResults.
	/// RunFullSearchInNode searches one item again and hands the hits to its viewer through the
	/// FoundIn* events.
	/// </summary>
	public class SearchManager
	{
		public delegate void SearchEventHandler();
		public delegate void ProgressChangedEventHandler(int value);
		public delegate void FoundInNodeEventHandler(TreeItem node);
		public delegate void FoundInGridEventHandler(List<Cell> values);
		public delegate void FoundInPropertiesEventHandler(List<Cell> values);
		public delegate void FoundInBinaryTextEventHandler(Location[] locations);
		public delegate void FoundInBinaryHexEventHandler(HexLocation[] locations, int length);
		public delegate void FoundInBookmarksEventHandler(List<Bookmark> bookmarks);
		public delegate void HideSearchResultsChangedEventHandler();

		public event SearchEventHandler SearchStarted;
		public event SearchEventHandler SearchFinished;
		public event ProgressChangedEventHandler ProgressChanged;
		public event FoundInNodeEventHandler FoundInNode;
		public event FoundInGridEventHandler FoundInGrid;
		public event FoundInPropertiesEventHandler FoundInProperties;
		public event FoundInBinaryTextEventHandler FoundInBinaryText;
		public event FoundInBinaryHexEventHandler FoundInBinaryHex;
		public event SearchEventHandler FoundInRTF;
		public event FoundInBookmarksEventHandler FoundInBookmarks;
		public event HideSearchResultsChangedEventHandler HideSearchResultsChanged;

		private Thread searchThread_;
		private Thread backThread_;
		private volatile bool stop_;
		private volatile bool backStop_;
		private readonly ManualResetEvent resume_ = new ManualResetEvent(true);
		private FindResult currentFindResult_;
		private int progress_;

		#region Properties

		public FindResult CurrentFindResult
		{
			get { return currentFindResult_; }
		}

		public bool SearchInProgress
		{
			get { return searchThread_ != null && searchThread_.IsAlive; }
		}

		public bool BackSearchInProgress
		{
			get { return backThread_ != null && backThread_.IsAlive; }
		}

		#endregion

		#region Dialogs

		public void ShowSearchDialog(Control parent)
		{
			ShowSearchDialog(parent, false);
		}

		/// <summary>
		/// Opens the search dialog; with isSearchInSelectedNode the search covers the selected
		/// tree node instead of the whole case.
		/// </summary>
		public void ShowSearchDialog(Control parent, bool isSearchInSelectedNode)
		{
			if (Common.Model == null || Common.Model.Root == null)
			{
				return;
			}
			using (SearchDialog dialog = new SearchDialog(isSearchInSelectedNode))
			{
				dialog.ShowDialog(parent);
			}
		}

		public void ShowSearchEncodings(SearchDialog dialog)
		{
			ShowOptions(dialog, "tabPageEncodings");
		}

		public void ShowSearchLocales(SearchDialog dialog)
		{
			ShowOptions(dialog, "tabPageLocales");
		}

		/// <summary>
		/// Opens the options on the given page and refreshes the dialog's lists afterwards.
		/// </summary>
		private void ShowOptions(SearchDialog dialog, string pageName)
		{
			using (OptionForm options = Manager.GUIFactory.CreateOptionsForm() as OptionForm)
			{
				Control[] pages = options.Controls.Find(pageName, true);
				if (pages.Length > 0 && pages[0].Parent is TabControl)
				{
					((TabControl)pages[0].Parent).SelectedTab = pages[0] as TabPage;
				}
				options.ShowDialog(dialog);
			}
			dialog.UpdateSettings();
		}

		#endregion

		#region Global search

		/// <summary>
		/// The number of items the progress of a search over this scope counts up to.
		/// </summary>
		public int GetItemsCount(bool isSearchInSelectedNode)
		{
			TreeItem root = GetSearchRoot(isSearchInSelectedNode);
			if (root == null)
			{
				return 0;
			}
			return CountItems(root);
		}

		/// <summary>
		/// Starts a search over the case (or the selected node) on a worker thread; with
		/// checkedOnly only checked items are searched.
		/// </summary>
		public void RunGlobalSearch(bool isSearchInSelectedNode, bool checkedOnly)
		{
			if (SearchInProgress)
			{
				return;
			}
			TreeItem root = GetSearchRoot(isSearchInSelectedNode);
			if (root == null)
			{
				return;
			}
			SearchSettings settings = Common.View.SearchSettings.Clone() as SearchSettings;
			HideSearchResults();
			stop_ = false;
			resume_.Set();
			searchThread_ = new Thread(delegate () { GlobalSearch(root, settings, checkedOnly); });
			searchThread_.IsBackground = true;
			searchThread_.Name = "Search";
			searchThread_.Start();
		}

		public void PauseGlobalSearch()
		{
			resume_.Reset();
		}

		public void ResumeSearch()
		{
			resume_.Set();
		}

		/// <summary>
		/// Stops the search and waits for its thread; the results found so far are kept.
		/// </summary>
		public void StopGlobalSearch()
		{
			stop_ = true;
			resume_.Set();
			Thread thread = searchThread_;
			if (thread != null && thread != Thread.CurrentThread)
			{
				thread.Join();
			}
		}

		/// <summary>
		/// Stops the search through a MethodInvoker's BeginInvoke; callback gets its IAsyncResult.
		/// </summary>
		public void StopGlobalSearchAsync(AsyncCallback callback)
		{
			MethodInvoker invoker = new MethodInvoker(StopGlobalSearch);
			invoker.BeginInvoke(callback, null);
		}

		private TreeItem GetSearchRoot(bool isSearchInSelectedNode)
		{
			if (Common.Model == null)
			{
				return null;
			}
			if (isSearchInSelectedNode && Common.Manager.SelectedNode != null)
			{
				return Common.Manager.SelectedNode;
			}
			return Common.Model.Root;
		}

		private int CountItems(TreeItem node)
		{
			int count = 1;
			if (!(node is Binary) && !(node is Table))
			{
				foreach (AbstractItemModel child in node)
				{
					TreeItem item = child as TreeItem;
					if (item != null)
					{
						count += CountItems(item);
					}
				}
			}
			return count;
		}

		private void GlobalSearch(TreeItem root, SearchSettings settings, bool checkedOnly)
		{
			FindResult result = new FindResult(settings);
			try
			{
				progress_ = 0;
				OnSearchStarted();
				SearchMatcher matcher = new SearchMatcher(settings);
				SearchTree(root, matcher, checkedOnly, result);
				if (settings.SearchText && !stop_ && root == Common.Model.Root)
				{
					foreach (Bookmark bookmark in Common.Model.Components.Bookmarks)
					{
						if (matcher.MatchesBookmark(bookmark))
						{
							result.Nodes.Add(bookmark);
						}
					}
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message, "Exception in search");
			}
			finally
			{
				currentFindResult_ = result;
				if (settings.SaveHistory)
				{
					Common.View.FindResults.Add(result);
				}
				OnSearchFinished();
			}
		}

		private void SearchTree(TreeItem node, SearchMatcher matcher, bool checkedOnly, FindResult result)
		{
			if (stop_)
			{
				return;
			}
			resume_.WaitOne();
			OnProgressChanged(++progress_);
			bool isLeaf = node is Binary || node is Table;
			if (!checkedOnly || node.CheckState != Model.Data.CheckState.Unchecked)
			{
				if ((isLeaf || node.Parent != null) && matcher.Matches(node))
				{
					result.Nodes.Add(node);
					OnFoundInNode(node);
				}
			}
			if (isLeaf)
			{
				return;
			}
			foreach (AbstractItemModel child in node)
			{
				TreeItem item = child as TreeItem;
				if (item != null)
				{
					SearchTree(item, matcher, checkedOnly, result);
				}
				if (stop_)
				{
					return;
				}
			}
		}

		#endregion

		#region Search in one node

		/// <summary>
		/// Searches the item again with the current settings and shows the hits in its viewer:
		/// cells of a table in the grid, properties in the properties pane, text or bytes of a
		/// binary in the text and hex views.
		/// </summary>
		public void RunFullSearchInNode(TreeItem node)
		{
			if (node == null)
			{
				return;
			}
			StopBackgroundSearch();
			SearchSettings settings = Common.View.SearchSettings.Clone() as SearchSettings;
			backStop_ = false;
			backThread_ = new Thread(delegate () { FullSearchInNode(node, settings); });
			backThread_.IsBackground = true;
			backThread_.Name = "Search in node";
			backThread_.Start();
		}

		public void StopBackgroundSearch()
		{
			backStop_ = true;
			Thread thread = backThread_;
			if (thread != null && thread != Thread.CurrentThread)
			{
				thread.Join();
			}
		}

		public void StopBackgroundSearchAsync(AsyncCallback callback)
		{
			MethodInvoker invoker = new MethodInvoker(StopBackgroundSearch);
			invoker.BeginInvoke(callback, null);
		}

		private void FullSearchInNode(TreeItem node, SearchSettings settings)
		{
			try
			{
				SearchMatcher matcher = new SearchMatcher(settings);
				OnHideSearchResults();
				List<Cell> properties = matcher.MatchingCells(node.Properties);
				if (properties.Count > 0)
				{
					OnFoundInProperties(properties);
				}
				if (backStop_)
				{
					return;
				}
				if (node is Table)
				{
					List<Cell> cells = matcher.MatchingCells(node as Table);
					if (cells.Count > 0)
					{
						OnFoundInGrid(cells);
					}
				}
				else if (node is Binary)
				{
					Stream stream = (node as Binary).ToStream();
					try
					{
						ShowInBinary(matcher, stream);
					}
					finally
					{
						stream.Close();
					}
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message, "Exception in search in node");
			}
		}

		/// <summary>
		/// Shows the hits of the current settings in a binary cell of the grid.
		/// </summary>
		public void DisplaySearchResInBinary(Cell cell)
		{
			if (cell == null)
			{
				return;
			}
			SearchMatcher matcher = new SearchMatcher(Common.View.SearchSettings);
			ShowInBinary(matcher, new MemoryStream(cell.ToArray(), false));
		}

		private void ShowInBinary(SearchMatcher matcher, Stream stream)
		{
			byte[] data = SearchMatcher.ReadAll(stream);
			if (matcher.Settings.SearchHex)
			{
				HexLocation[] hex = matcher.FindHex(data);
				if (hex.Length > 0)
				{
					OnFoundInBinaryHex(hex, matcher.Settings.SearchHexExpression.Length);
				}
			}
			else if (matcher.Settings.SearchText)
			{
				Location[] text = matcher.FindText(data);
				if (text.Length > 0)
				{
					OnFoundInBinaryText(text);
				}
			}
		}

		#endregion

		#region Raisers

		public void HideSearchResults()
		{
			OnHideSearchResults();
		}

		public void OnFoundInRTF()
		{
			if (FoundInRTF != null)
			{
				FoundInRTF();
			}
		}

		public void OnFoundInBookmarks(List<Bookmark> bookmarks)
		{
			if (FoundInBookmarks != null)
			{
				FoundInBookmarks(bookmarks);
			}
		}

		protected void OnHideSearchResults()
		{
			if (HideSearchResultsChanged != null)
			{
				HideSearchResultsChanged();
			}
		}

		protected void OnSearchStarted()
		{
			if (SearchStarted != null)
			{
				SearchStarted();
			}
		}

		protected void OnSearchFinished()
		{
			if (SearchFinished != null)
			{
				SearchFinished();
			}
		}

		protected void OnProgressChanged(int value)
		{
			if (ProgressChanged != null)
			{
				ProgressChanged(value);
			}
		}

		protected void OnFoundInNode(TreeItem node)
		{
			if (FoundInNode != null)
			{
				FoundInNode(node);
			}
		}

		protected void OnFoundInGrid(List<Cell> cells)
		{
			if (FoundInGrid != null)
			{
				FoundInGrid(cells);
			}
		}

		protected void OnFoundInProperties(List<Cell> cells)
		{
			if (FoundInProperties != null)
			{
				FoundInProperties(cells);
			}
		}

		protected void OnFoundInBinaryText(Location[] locations)
		{
			if (FoundInBinaryText != null)
			{
				FoundInBinaryText(locations);
			}
		}

		protected void OnFoundInBinaryHex(HexLocation[] locations, int length)
		{
			if (FoundInBinaryHex != null)
			{
				FoundInBinaryHex(locations, length);
			}
		}

		#endregion
	}
}
