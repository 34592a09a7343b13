/*
 * Shows search results as a dockable two-level tree: each top-level row stands for one FindResult
 * (creation time, result count, search parameter), and its child rows are the tree items or
 * bookmarks that result holds. The tree is cleared when a search starts or a database closes, and
 * rebuilt by Repopulate when a search finishes or a database is opened or created. Model events
 * are subscribed only after Common.ModelPool raises ModelSwitched, while search-manager events are
 * subscribed in the constructor. Double-clicking a child row reruns a search in that item or hands
 * on bookmarks, first stopping any background search asynchronously. Handlers for model and search
 * events do their UI work through CrossThreadOperation.Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using Model.Data;
using GlacialComponents.Controls.GlacialTreeList;
using GlacialComponents.Controls.GTLCommon;
using Model.Data.Storage;
using WeifenLuo.WinFormsUI.Docking;
using SearchSettings = GALRALIX.DatabaseModel.Database.SearchSettings;

namespace GALRALIX {
  public class SearchTabPage : DockContent {

    /// <summary>
    /// Column indices into subitem arrays; they must follow the order in which InitializeComponent
    /// adds the four columns.
    /// </summary>
    private const byte COLUMN_HISTORY = 0;
    private const byte COLUMN_COUNT_INDEX = 1;
    private const byte COLUMN_SEARCH_PARAM = 2;
    private const byte COLUMN_PATH_INDEX = 3;

    private const byte COLUMNS_COUNT = 4;

    /// <summary>
    /// Indices into contextMenu.Items in AddRange order; the search-condition item at index 2 gets
    /// no localized caption in InitCaptions.
    /// </summary>
    private const byte ITEM_DELETE = 0;
    private const byte ITEM_CLEAR = 1;
    
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ContextMenuStrip contextMenu;
    private System.Windows.Forms.ToolStripMenuItem menuItemClear;
    private System.Windows.Forms.ToolStripMenuItem menuItemDelete;
    private System.Windows.Forms.ToolStripMenuItem menuItemSearchCondition;
    private GlacialComponents.Controls.GlacialTreeList.GlacialTreeList treeListView;
   
    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Designer generated code
    
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      GlacialComponents.Controls.GlacialTreeList.GTLColumn columnHistory = new GlacialComponents.Controls.GlacialTreeList.GTLColumn();
      GlacialComponents.Controls.GlacialTreeList.GTLColumn columnCountRes = new GlacialComponents.Controls.GlacialTreeList.GTLColumn();
      GlacialComponents.Controls.GlacialTreeList.GTLColumn columnSearchParam = new GlacialComponents.Controls.GlacialTreeList.GTLColumn();
      GlacialComponents.Controls.GlacialTreeList.GTLColumn columnFilePath = new GlacialComponents.Controls.GlacialTreeList.GTLColumn();
      this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.menuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.menuItemClear = new System.Windows.Forms.ToolStripMenuItem();
      this.menuItemSearchCondition = new System.Windows.Forms.ToolStripMenuItem();
      this.treeListView = new GlacialComponents.Controls.GlacialTreeList.GlacialTreeList();
      this.contextMenu.SuspendLayout();
      this.SuspendLayout();
      // 
      // contextMenu
      // 
      this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemDelete,
            this.menuItemClear,
            this.menuItemSearchCondition});
      this.contextMenu.Name = "contextMenu";
      this.contextMenu.Size = new System.Drawing.Size(139, 48);
      this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
      // 
      // menuItemDelete
      // 
      this.menuItemDelete.Name = "menuItemDelete";
      this.menuItemDelete.ShortcutKeys = System.Windows.Forms.Keys.Delete;
      this.menuItemDelete.Size = new System.Drawing.Size(138, 22);
      this.menuItemDelete.Text = "Remove";
      this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
      // 
      // menuItemClear
      // 
      this.menuItemClear.Name = "menuItemClear";
      this.menuItemClear.Size = new System.Drawing.Size(138, 22);
      this.menuItemClear.Text = "Clear All";
      this.menuItemClear.Click += new System.EventHandler(this.menuItemClear_Click);
      // 
      // menuItemSearchCondition
      // 
      this.menuItemSearchCondition.Name = "menuItemSearchCondition";
      this.menuItemSearchCondition.Size = new System.Drawing.Size(138, 22);
      this.menuItemSearchCondition.Text = "Search condition";
      this.menuItemSearchCondition.Click += new System.EventHandler(this.menuItemSearchCondition_Click);
      // 
      // treeListView
      // 
      this.treeListView.AlternateBackground = System.Drawing.Color.White;
      this.treeListView.AlternatingColors = true;
      this.treeListView.BackColor = System.Drawing.Color.WhiteSmoke;
      columnHistory.ImageIndex = -1;
      columnHistory.Name = "columnHistory";
      columnHistory.Text = "History";
      columnHistory.Width = 150;
      columnCountRes.ImageIndex = -1;
      columnCountRes.ItemComparerType = GlacialComponents.Controls.GTLCommon.ItemComparerTypes.NumberString;
      columnCountRes.Name = "columnCountRes";
      columnCountRes.Text = "Count";
      columnCountRes.Width = 45;
      columnSearchParam.ImageIndex = -1;
      columnSearchParam.Name = "columnSearchParam";
      columnSearchParam.Text = "SearchParam";
      columnFilePath.ImageIndex = -1;
      columnFilePath.Name = "columnFilePath";
      columnFilePath.Text = "FilePath";
      columnFilePath.Width = 558;
      this.treeListView.Columns.AddRange(new GlacialComponents.Controls.GlacialTreeList.GTLColumn[] {
            columnHistory,
            columnCountRes,
            columnSearchParam,
            columnFilePath});
      this.treeListView.ContextMenuStrip = this.contextMenu;
      this.treeListView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.treeListView.FastFind = true;
      this.treeListView.GridLineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
      this.treeListView.HotTrackingColor = System.Drawing.SystemColors.HotTrack;
      this.treeListView.ItemHeight = 16;
      this.treeListView.Location = new System.Drawing.Point(0, 0);
      this.treeListView.MultiSelect = true;
      this.treeListView.Name = "treeListView";
      this.treeListView.OptimizeForHighNodeCount = true;
      this.treeListView.SelectedTextColor = System.Drawing.SystemColors.HighlightText;
      this.treeListView.SelectionColor = System.Drawing.SystemColors.Highlight;
      this.treeListView.ShadedColumnMode = GlacialComponents.Controls.GlacialTreeList.GTLShadedColumnModes.ShadeAllColumns;
      this.treeListView.Size = new System.Drawing.Size(865, 262);
      this.treeListView.SnapLastColumn = true;
      this.treeListView.TabIndex = 7;
      this.treeListView.Text = "glacialTreeList1";
      this.treeListView.UnfocusedSelectionColor = System.Drawing.SystemColors.InactiveCaptionText;
      this.treeListView.UnfocusedSelectionTextColor = System.Drawing.SystemColors.HighlightText;
      this.treeListView.VerticalGridLineSize = 2;
      this.treeListView.Resize += new System.EventHandler(this.treeListView_Resize);
      this.treeListView.ColumnClicked += new GlacialComponents.Controls.GlacialTreeList.GTLEventHandler(this.treeListView_ColumnClicked);
      // 
      // SearchTabPage
      // 
      this.ClientSize = new System.Drawing.Size(865, 262);
      this.Controls.Add(this.treeListView);
      this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight)
                  | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop)
                  | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
      this.HideOnClose = true;
      this.Name = "SearchTabPage";
      this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockBottom;
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SearchTabPage_KeyDown);
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SearchTabPage_FormClosed);
      this.VisibleChanged += new System.EventHandler(this.SearchTabPage_VisibleChanged);
      this.contextMenu.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// InitializeComponent must run before Init, because Init indexes Columns[0..3] and the context
    /// menu items that it creates.
    /// </summary>
    public SearchTabPage() { 
      InitializeComponent();
      Init(); 
    }

    /// <summary>
    /// Subscribes to the current Common.Model; it runs from the ModelSwitched handler set up in
    /// Init, so the database handlers below fire only after a model switch.
    /// </summary>
    private void HookToModel() {
      Common.Model.DatabaseOpened += Model_DatabaseOpened;
      Common.Model.DatabaseCreated += Model_DatabaseCreated;
      Common.Model.DatabaseClosed += Model_DatabaseClosed;
    }

    private void UnhookFromModel() {
      Common.Model.DatabaseOpened -= Model_DatabaseOpened;
      Common.Model.DatabaseCreated -= Model_DatabaseCreated;
      Common.Model.DatabaseClosed -= Model_DatabaseClosed;
    }

    private void HookToSearchManager() {
      Common.SearchManager.FoundInNode += SearchManager_FoundInNode;
      Common.SearchManager.SearchStarted += SearchManager_SearchStarted;
      Common.SearchManager.SearchFinished += SearchManager_SearchFinished;
    }

    /// <summary>
    /// Minimum widths per column index, enforced by SearchTabPage_ChangedEvent; for example,
    /// dragging the Count column to 30 resets it to Math.Max(30, 50) = 50.
    /// </summary>
    private byte[] ColumnsSizes = new byte[] { 100, 50, 100, 100 };

    private void Init() {
      Common.Manager.SettingsChanged += Manager_SettingsChanged;

      InitCaptions();
      treeListView.ImageList = Common.Manager.StateImageList;
      treeListView.DoubleClick += treeListView_DoubleClick;

      // All four columns share one handler, which keeps each width at or above its ColumnsSizes
      // entry.
      treeListView.Columns[0].ChangedEvent += SearchTabPage_ChangedEvent;
      treeListView.Columns[1].ChangedEvent += SearchTabPage_ChangedEvent;
      treeListView.Columns[2].ChangedEvent += SearchTabPage_ChangedEvent;
      treeListView.Columns[3].ChangedEvent += SearchTabPage_ChangedEvent;

      HookToSearchManager();
      Common.ModelPool.ModelSwitched += delegate (IStorageModel model) { HookToModel(); };
    }

    private void InitCaptions() {
      treeListView.Columns[0].Text = Common.ResourceManager.GetString("TabPage.SearchResult.ColumnHistory");
      treeListView.Columns[1].Text = Common.ResourceManager.GetString("TabPage.SearchResult.ColumnCountRes");
      treeListView.Columns[2].Text = Common.ResourceManager.GetString("TabPage.SearchResult.ColumnSearchParam");
      treeListView.Columns[3].Text = Common.ResourceManager.GetString("TabPage.SearchResult.ColumnFilePath");
      contextMenu.Items[ITEM_DELETE].Text = Common.ResourceManager.GetString("TabPage.SearchResult.MenuItem.Delete");
      contextMenu.Items[ITEM_CLEAR].Text = Common.ResourceManager.GetString("TabPage.SearchResult.MenuItem.Clear");
    }

    /// <summary>
    /// Collapses runs of spaces to single spaces unless the expression is wrapped in double quotes.
    /// For example, "  foo   bar " splits into "", "", "foo", "", "", "bar", "", and the non-empty
    /// parts join as "foo bar"; "\"a  b\"" is returned unchanged.
    /// </summary>
    private string RemoveSpaces(string strExpression) {
      if (strExpression == string.Empty) {
        return string.Empty;
      }
      if ((strExpression[0] == '"') && (strExpression[strExpression.Length - 1] == '"')) {
        return strExpression;
      }
      string result = "";
      string[] arr = strExpression.Split(' ');
      for (int i = 0; i < arr.Length; ++i) {
        arr[i] = arr[i].Replace(" ", "");
      }
      // Non-empty words are packed at the front, and i_res counts them, so Join uses only the
      // first i_res entries and skips the trailing nulls.
      string[] resultArr = new string[arr.Length];
      int i_res = 0;
      for (int i = 0; i < resultArr.Length; ++i) {
        if (arr[i] != string.Empty) {
          resultArr[i_res++] = arr[i];
        }
      }
      result = string.Join(" ", resultArr, 0, i_res);
      return result;
    }

    /// <summary>
    /// With SaveHistory on, every stored result is shown; otherwise only the search manager's
    /// current result, which ShowFindResult ignores when it is null.
    /// </summary>
    private void Repopulate() {
      treeListView.Nodes.Clear();
      if (Common.View.SearchSettings.SaveHistory) {
        ShowAllFindResults(Common.View.FindResults);
      } else {
        ShowFindResult(Common.SearchManager.CurrentFindResult);
      }
    }

    private void ShowAllFindResults(List<FindResult> findResults) {
      if (findResults == null) {
        return;
      }
      foreach (var item in findResults) {
        ShowFindResult(item);
      }
    }

    /// <summary>
    /// Builds one top-level row. The parameter column shows the text expression if SearchText is
    /// set, else the hex expression if SearchHex is set, else the file mask. Tag holds the
    /// FindResult, which the menu and double-click handlers use to tell top-level rows from child
    /// rows; the row is collapsed after its children are added.
    /// </summary>
    private void ShowFindResult(FindResult searchRes) {
      if((object)searchRes == null) {
        return;
      }
      var subItems = new GlacialComponents.Controls.GlacialTreeList.GTLSubItem[4];
      subItems[COLUMN_HISTORY] = new GlacialComponents.Controls.GlacialTreeList.GTLSubItem(searchRes.CreationTime);
      subItems[COLUMN_COUNT_INDEX] = new GlacialComponents.Controls.GlacialTreeList.GTLSubItem(searchRes.CountResults.ToString());
      if (searchRes.SearchSettings.SearchText) {
        string res = RemoveSpaces(searchRes.SearchSettings.SearchTextExpression);
        subItems[COLUMN_SEARCH_PARAM] = new GlacialComponents.Controls.GlacialTreeList.GTLSubItem(res);
      } else if (searchRes.SearchSettings.SearchHex) {
        subItems[COLUMN_SEARCH_PARAM] = new GlacialComponents.Controls.GlacialTreeList.GTLSubItem(searchRes.SearchSettings.SearchHexExpressionAsString);
      } else {
        subItems[COLUMN_SEARCH_PARAM] = new GlacialComponents.Controls.GlacialTreeList.GTLSubItem(searchRes.SearchSettings.FileMask);
      }
      subItems[COLUMN_PATH_INDEX] = new GlacialComponents.Controls.GlacialTreeList.GTLSubItem("");
      var treeNode = new GlacialComponents.Controls.GlacialTreeList.GTLTreeNode(subItems);
      treeNode.Tag = searchRes;
      treeListView.Nodes.Add(treeNode);
      FillNodeWithResult(treeNode, searchRes);
      treeNode.Collapse();
    }

    private void ClearTreeListView() {
      treeListView.Nodes.Clear();
    }

    /// <summary>
    /// Rebuilds the children of parentNode from searchRes.Nodes. A TreeItem shows its full base
    /// name and icon; a Bookmark shows its title, keeps ID -1 and the default icon, and uses its
    /// node's full base name as the path.
    /// </summary>
    private void FillNodeWithResult(GlacialComponents.Controls.GlacialTreeList.GTLTreeNode parentNode, FindResult searchRes) {
      if (((object)searchRes == null) || ((object)parentNode == null)) {
        return;
      }
      parentNode.Nodes.Clear();
      foreach (var item in searchRes.Nodes) {
        var nodeStr = string.Empty;
        var nodeTag = string.Empty;
        AbstractItemModel resNode = null;
        var iconType = IconType.All;
        int ID = -1;
        if (item is TreeItem) {
          var resTreeItem = item as TreeItem;
          nodeStr = resTreeItem.GetPath().FullBaseName;
          ID = resTreeItem.ID;
          iconType = resTreeItem.Icon;
        } else if (item is Bookmark) {
          nodeStr = (item as Bookmark).Title;
          if ((object)(item as Bookmark).Node != null) {
            nodeTag = (item as Bookmark).Node.GetPath().FullBaseName;
          } 
        }
        var subItems = new GlacialComponents.Controls.GlacialTreeList.GTLSubItem[]
            {
              new GlacialComponents.Controls.GlacialTreeList.GTLSubItem(nodeStr),
              new GlacialComponents.Controls.GlacialTreeList.GTLSubItem(""),
              new GlacialComponents.Controls.GlacialTreeList.GTLSubItem(""),
              new GlacialComponents.Controls.GlacialTreeList.GTLSubItem("")
            };
        GlacialComponents.Controls.GlacialTreeList.GTLTreeNode listNode = new GlacialComponents.Controls.GlacialTreeList.GTLTreeNode(subItems);
        // The ID is looked up in the current model's root. If that returns an item, its path fills
        // the path column and it becomes the Tag; if it returns null, the Tag is the item stored
        // in the result.
        var res = Common.Model.Algorithms.SearchItemByIdAlgorithm.Search(Common.Model.Root, ID);
        if ((object)res != null) {
          nodeTag = res.GetPath().ToString();
          resNode = res;
        } else {
          resNode = item;
        }
        subItems[(int)COLUMN_PATH_INDEX].Text = nodeTag;
        listNode.Tag = resNode;
        listNode.ImageIndex = (int)iconType;
        parentNode.Nodes.Add(listNode);
        // Set after the node is added; the name cell spans three columns, across the count and
        // parameter cells that child rows leave empty.
        listNode.SubItems[0].Span = 3;
      }
    }

    /// <summary>
    /// On a top-level row, copies a clone of its settings into Common.View and opens the search
    /// dialog. On a child row, takes the settings from the parent result, sets the encoding from
    /// ActiveCodePage, selects the item, reruns a full search in it and refreshes the text view.
    /// </summary>
    private void ShowSearchDialog() {
      if (treeListView.FocusedNode != null) {
        var findResult = treeListView.FocusedNode.Tag as FindResult;
        if(findResult == null) {
          var treeItem = treeListView.FocusedNode.Tag as TreeItem;

          if(treeListView.FocusedNode.ParentNode != null) {
            findResult = treeListView.FocusedNode.ParentNode.Tag as FindResult;
            Common.View.SearchSettings = findResult.SearchSettings.Clone() as SearchSettings;
          }
          Common.Manager.CurrentEncoding = new SessionsWrapper.Encoding(Common.View.SearchSettings.ActiveCodePage).EncodingName;
          Common.Manager.SelectedNode = treeItem;
          Common.SearchManager.RunFullSearchInNode(treeItem);
          Common.HexTextViewManager.TextView.RefreshView();
        } else {
          findResult = treeListView.FocusedNode.Tag as FindResult;
          Common.View.SearchSettings = findResult.SearchSettings.Clone() as SearchSettings;
          Common.SearchManager.ShowSearchDialog(this);
        }
      }
    }

    private void Manager_SettingsChanged(object sender, EventArgs e) {
      CrossThreadOperation.Invoke(this, () => {
        treeListView.Select();
      });
    }

    /// <summary>
    /// With no rows, all three items are disabled. Otherwise Delete depends on having a selection,
    /// and the search-condition item is shown only when the focused row is a FindResult; with no
    /// focused row its visibility stays as it was last time.
    /// </summary>
    private void contextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
      if (treeListView.Nodes.Count == 0) {
        menuItemClear.Enabled = false;
        menuItemDelete.Enabled = false;
        menuItemSearchCondition.Enabled = false;
        return;
      }
      menuItemClear.Enabled = true;
      menuItemSearchCondition.Enabled = true;
      if (treeListView.SelectedNodes.Count != 0) {
        menuItemDelete.Enabled = true;
      }
      else {
        menuItemDelete.Enabled = false;
      }
      if (treeListView.FocusedNode != null) {
        var findRes = treeListView.FocusedNode.Tag as FindResult;
        if(findRes == null) {
          menuItemSearchCondition.Visible = false;
          return;
        }
        menuItemSearchCondition.Visible = true;
      }
    }

    /// <summary>
    /// Asks for confirmation, with No as the default, then removes each selected row. For a child
    /// row the cast gives null, so List.Remove finds nothing and only the row leaves the tree.
    /// </summary>
    private void menuItemDelete_Click(object sender, System.EventArgs e) {
      if (treeListView.SelectedNodes.Count > 0) {
        DialogResult dr = MessageBox.Show(
          Common.ResourceManager.GetString("SearchTabPage.DeleteItem.MessageBox.Text"), 
          Common.ResourceManager.GetString("SearchTabPage.DeleteItem.MessageBox.Caption"), 
          MessageBoxButtons.YesNo, 
          MessageBoxIcon.Question,
          MessageBoxDefaultButton.Button2);
        if (dr == DialogResult.Yes) {
          foreach (GlacialComponents.Controls.GlacialTreeList.GTLTreeNode node in treeListView.SelectedNodes) {
            Common.View.FindResults.Remove(node.Tag as FindResult);
            node.Remove();
          }
        }
      }
    }

    /// <summary>
    /// Clears both the tree and the stored history in Common.View.FindResults, so a later
    /// Repopulate shows nothing from before.
    /// </summary>
    private void menuItemClear_Click(object sender, System.EventArgs e) {
      DialogResult dr = MessageBox.Show(
        Common.ResourceManager.GetString("SearchTabPage.Clearing.MessageBox.Text"),
        Common.ResourceManager.GetString("SearchTabPage.Clearing.MessageBox.Caption"),
        MessageBoxButtons.YesNo,
        MessageBoxIcon.Question,
        MessageBoxDefaultButton.Button2);
      if (dr == DialogResult.Yes) {
        ClearTreeListView();
        Common.View.FindResults.Clear();
      }
    }

    private void menuItemSearchCondition_Click(object sender, EventArgs e) {
      ShowSearchDialog();
    }

    /// <summary>
    /// A top-level row only toggles expand or collapse. For a child row, a running background
    /// search is stopped first: the panel is disabled, and the callback runs the same action once
    /// the stop completes.
    /// </summary>
    private void treeListView_DoubleClick(object sender, System.EventArgs e) {

      lock(this) {

        if (treeListView.FocusedNode != null) {
          if (treeListView.FocusedNode.ParentNode == null) {
            if (treeListView.FocusedNode.IsExpanded) {
              treeListView.FocusedNode.Collapse();
            } else {
              treeListView.FocusedNode.Expand();
            }
            return;
          }
        }

        if (Common.SearchManager.BackSearchInProgress) {
          Enabled = false;
          Common.SearchManager.StopBackgroundSearchAsync(SearchManager_BackSearchStoppedAsync);
        } else {
          CrossThreadOperation.Invoke(this, () => {
            treeListView_DoubleClickInvoke();
          });
        }
      }//end lock
    }

    /// <summary>
    /// Completes the asynchronous stop with EndInvoke on the delegate that started it, which must
    /// be a MethodInvoker for this cast, and then runs the double-click action on the panel's
    /// thread.
    /// </summary>
    private void SearchManager_BackSearchStoppedAsync(IAsyncResult asyncResult) {
      if (asyncResult != null) {
        AsyncResult res = asyncResult as AsyncResult;
        MethodInvoker caller = res.AsyncDelegate as MethodInvoker;
        caller.EndInvoke(asyncResult);
      }
      CrossThreadOperation.Invoke(this, () => {
        treeListView_DoubleClickInvoke();
      });
    }

    private void treeListView_DoubleClickInvoke() {
      // Re-enables the panel that treeListView_DoubleClick disabled while waiting for the
      // background search to stop.
      Enabled = true;
      if (treeListView.FocusedNode != null) {
        FindResult findResult = treeListView.FocusedNode.Tag as FindResult;
        // Only child rows get past here; for them, the parent's settings and encoding are applied
        // before the item or bookmarks are handed on.
        if (findResult == null) {
          if (treeListView.FocusedNode.ParentNode != null) {
            findResult = treeListView.FocusedNode.ParentNode.Tag as FindResult;
            Common.View.SearchSettings = findResult.SearchSettings.Clone() as SearchSettings;
          }
          Common.Manager.CurrentEncoding = new SessionsWrapper.Encoding(Common.View.SearchSettings.ActiveCodePage).EncodingName;
          var abstractItem = treeListView.FocusedNode.Tag as AbstractItemModel;
          if (abstractItem is TreeItem) {
            Common.Manager.SelectedNode = abstractItem as TreeItem;
            Common.SearchManager.RunFullSearchInNode(abstractItem as TreeItem);
          } else if (abstractItem is Bookmark) {
              List<Bookmark> res = new List<Bookmark>();
              // The bookmark list comes from the clicked row's parent search result, and all of its
              // bookmarks are passed on, not only the clicked one.
              foreach (var nodeRes in findResult.Nodes) {
                if (nodeRes is Bookmark) {
                  res.Add(nodeRes as Bookmark);
                }
              }
              Common.SearchManager.OnFoundInBookmarks(res);
              Common.Manager.SelectedBookmark = abstractItem as Bookmark;
            }
          // Refreshes the text view after either branch so it reflects the new search or the
          // selected bookmark.
          Common.HexTextViewManager.TextView.RefreshView();

        }
      }
    }

    /// <summary>
    /// Clicks are allowed through only on the History column (index 0); clicks on the other columns
    /// are cancelled.
    /// </summary>
    private void treeListView_ColumnClicked(object source, GlacialComponents.Controls.GlacialTreeList.GTLEventArgs args) {
      int index = args.Column;
      if (index != 0) {
        args.Cancel = true;
      }
    }

    private void treeListView_Resize(object sender, System.EventArgs e) {
    }
      
    private void SearchTabPage_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
    }

    /// <summary>
    /// Only width changes are handled; the column keeps its new width or its ColumnsSizes minimum,
    /// whichever is larger.
    /// </summary>
    private void SearchTabPage_ChangedEvent(object source, GlacialComponents.Controls.GlacialTreeList.GTChangedEventArgs e) {
      if (e.ChangedType == GlacialComponents.Controls.GlacialTreeList.GTChangedTypes.ColumnWidth) {
        treeListView.Columns[e.ColumnIndex].Width = Math.Max(
          treeListView.Columns[e.ColumnIndex].Width,
          ColumnsSizes[(int)e.ColumnIndex]);
      }
    }

    /// <summary>
    /// HideOnClose is set, so closing usually hides the panel, and that path goes through
    /// VisibleChanged below.
    /// </summary>
    private void SearchTabPage_FormClosed(object source, FormClosedEventArgs e) {
      Common.SearchManager.HideSearchResults();
    }

    private void SearchTabPage_VisibleChanged(object source, EventArgs e) {
      if (IsHidden) {
        Common.SearchManager.HideSearchResults();
      }
    }

    #region DatabaseModel

    /// <summary>
    /// Opening or creating a database rebuilds the list from the stored or current results.
    /// </summary>
    private void Model_DatabaseOpened(string filename) {
      CrossThreadOperation.Invoke(this, () => {
        Repopulate();
      });
    }

    private void Model_DatabaseCreated(string filename) {
      CrossThreadOperation.Invoke(this, () => {
        Repopulate();
      });
    }

    /// <summary>
    /// Closing a database empties the tree but leaves Common.View.FindResults untouched.
    /// </summary>
    private void Model_DatabaseClosed() {
      CrossThreadOperation.Invoke(this, () => {
        ClearTreeListView();
      });
    }

    #endregion

    /// <summary>
    /// Adds a top-level row with the item's path in subitem 1 while a search is running. Its Tag is
    /// a TreeItem, not a FindResult, and the SearchFinished handler replaces these rows when it
    /// repopulates. Only the Nodes.Add and Update calls run inside CrossThreadOperation.Invoke.
    /// </summary>
    private void SearchManager_FoundInNode(TreeItem node) {
      var treeNode = new SearchTreeListNode(node);
      treeNode.SubItems[1].Font = new Font("Microsoft Sans Serif", 8.25f);
      var listViewItem = new System.Windows.Forms.ListViewItem(node.GetPath().FullBaseName);
      listViewItem.SubItems.Add(node.GetPath().ToString());
      treeNode.SubItems[1].Text = node.GetPath().ToString();
      listViewItem.Tag = node;
      treeNode.Tag = node;
      listViewItem.ImageIndex = (int)node.Icon;
      treeNode.ImageIndex = (int)node.Icon;
      CrossThreadOperation.Invoke(this, () => {
        treeListView.Nodes.Add(treeNode);
        treeListView.Update();
      });
    }

    /// <summary>
    /// Clearing here means the rows added by FoundInNode belong to the current search only.
    /// </summary>
    private void SearchManager_SearchStarted() {
      CrossThreadOperation.Invoke(this, () => {
        treeListView.Nodes.Clear();
      });
    }

    /// <summary>
    /// Replaces the rows added during the search with the grouped view built from the finished
    /// results.
    /// </summary>
    private void SearchManager_SearchFinished() {
      CrossThreadOperation.Invoke(this, () => {
        Repopulate();
      });
    }
  }
}
