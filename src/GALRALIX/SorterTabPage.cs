/*
 * A dockable panel that lists the sorter's categories as a tree and shows the progress of a
 * sorting run. The constructor subscribes to model switches, the global manager and the sorter
 * manager. Database open, create and close events are attached to Common.Model only when a model
 * switch arrives. Node-deleted and saved events are attached once a database is opened or created,
 * and removed again when it closes. The tree is built in two passes: FillCategories adds one
 * top-level row per category, then Repopulate finds each row by category type and adds its node
 * links and their sub-links. Selections in the tree are passed back to SorterManager and the
 * global Manager.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using GlacialComponents.Controls.GlacialTreeList;
using GlacialComponents.Controls.GTLCommon;

using WeifenLuo.WinFormsUI.Docking;

using GALRALIX.MagicSorter;

using Model.Data;
using Model.Data.Components;
using Model.Data.Sorter;

using Utils;

using Common = GALRALIX.Common;

#pragma warning disable 618

namespace GALRALIX
{
	/// <summary>
	/// Dockable content that can dock on any side and starts docked at the bottom; HideOnClose
	/// makes closing hide the page instead of disposing it.
	/// </summary>
	public class SorterTabPage : DockContent
	{
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds up to three levels of rows: categories at the top, their node links below, and the
        /// sub-links of links that have children below those.
        /// </summary>
        private SorterTreeList magicTreeView_;
        private ToolStrip toolStrip;
        private ToolStripLabel toolStripLabel;
        private ToolStripProgressBar toolStripProgressBar;
        private ToolStripContainer toolStripContainer;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem menuItemExpandAll;
        /// <summary>
        /// Shows progress as "value of maximum" while a sort runs.
        /// </summary>
        private ToolStripLabel labelItemsCount;
        private ToolStripMenuItem menuItemCollapseAll;

		public SorterTabPage()
		{
			InitializeComponent();

            // When the service is Remote, none of the model, manager or sorter events are
            // subscribed, so the handlers fed by them never run for this page.
            if (Common.Service != ServiceEnum.Remote)
            {
                // Hook to global events
                Common.ModelPool.ModelSwitched += new ModelPool.ModelSwitchedEventHandler(Common_ModelSwitched);

                // HookToModel is not called here, so database lifecycle events reach this page
                // only after the first ModelSwitched.
                HookToManager();
                HookToSorterManager();
            }

			// Replaces the icon that InitializeComponent loads from the form's resources.
			this.Icon = Common.ResourceManager.GetIcon(@"DockablePanels.sorter.ico");
            HookToPageEvents();
		}

        /// <summary>
        /// Removing before adding keeps at most one subscription on Common.Model, because removing
        /// a delegate that was never attached does nothing; the model argument itself is not used.
        /// </summary>
        private void Common_ModelSwitched(Model.Data.Storage.IStorageModel model)
        {
            UnhookFromModel();
            HookToModel();
        }

		/// <summary>
		/// Removes the same subscriptions the constructor and the model hooks added, under the same
		/// Remote check.
		/// </summary>
		~SorterTabPage()
		{
            if (Common.Service != ServiceEnum.Remote)
            {
                // Unhook from global events
                UnhookFromModel();

                UnhookFromManager();
                UnhookFromSorterManager();
            }

            UnhookFromPageEvents();
		}

        /// <summary>
        /// Hooks to the page's events
        /// </summary>
        private void HookToPageEvents()
        {
            // Both the page and the tree forward KeyDown to one handler, so Ctrl+Tab works
            // whichever of them has focus.
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SorterTabPage_KeyDown);
            magicTreeView_.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SorterTabPage_KeyDown);
            magicTreeView_.AfterSelect += new GlacialComponents.Controls.GlacialTreeList.GTSelectionChangedEventHandler(this.magicTreeView__AfterSelect);
            this.Resize += new EventHandler(SorterTabPage_Resize);
        }

        /// <summary>
        /// Hooks to the model's events
        /// </summary>
        private void HookToModel()
        {
            // Only lifecycle events are hooked here; the events for individual nodes and saves are
            // added by HookToModelChanges once a database exists.
            Common.Model.DatabaseOpened += new Model.Data.Storage.IStorageModel.DatabaseOpenEventHandler(Model_DatabaseOpened);
            Common.Model.DatabaseCreated += new Model.Data.Storage.IStorageModel.DatabaseCreateEventHandler(Model_DatabaseCreated);
            Common.Model.DatabaseClosing += new Model.Data.Storage.IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosing);
        }

        /// <summary>
        /// Hooks to the model's changes
        /// </summary>
        private void HookToModelChanges()
        {
            // The handler named Data_NodeDeleting is bound to NodeDeleted; it is attached on open
            // or create and detached on closing.
            Common.Model.NodeDeleted += new Model.Data.Storage.IStorageModel.NodeDeletedEventHandler(Data_NodeDeleting);
            
            Common.Model.DatabaseSaved += new Model.Data.Storage.IStorageModel.DatabaseSaveEventHandler(Model_DatabaseSaved);
        }

        /// <summary>
        /// Hooks to the global manager's events
        /// </summary>
        private void HookToManager()
        {
            Common.Manager.FillSorter += new GuiEventHandler(Manager_FillSorter);
        }

        /// <summary>
        /// Hooks to the sorter manager's events
        /// </summary>
        private void HookToSorterManager()
        {
            // The run handlers (Started, Detected, ProgressChanged, Completed, Failed) do their
            // control updates inside CrossThreadOperation.Invoke.
            Common.SorterManager.Started += new SorterManager.StartedEventHandler(SorterManager_Started);
            Common.SorterManager.Detected += new SorterManager.DetectedEventHandler(SorterManager_Detected);
            Common.SorterManager.ProgressChanged += new SorterManager.ProgressChangedEventHandler(SorterManager_ProgressChanged);
            Common.SorterManager.Completed += new SorterManager.CompletedEventHandler(SorterManager_Completed);
            Common.SorterManager.Failed += new SorterManager.FailedEventHandler(SorterManager_Failed);
            Common.SorterManager.SelectedSortedNodeChanged += new SorterManager.SelectedSortedChangedEventHandler(SorterManager_SelectedSortedNodeChanged);
        }


        /// <summary>
        /// Ends the way Completed does: the progress bar is hidden, the tree is repopulated and
        /// collapsed, and the label reads "Sorted. ". Unlike Completed, it announces no category
        /// selection.
        /// </summary>
        private void SorterManager_Failed(string status)
        {
            CrossThreadOperation.Invoke(this, () =>
            {
                toolStripLabel.Text = "Sorted. ";
                toolStripProgressBar.Visible = false;

                Repopulate();
                magicTreeView_.CollapseAll();

            });
        }
        /// <summary>
        /// Unhooks the page's events
        /// </summary>
        private void UnhookFromPageEvents()
        {
            // Removal with new delegate instances works because delegates compare equal when they
            // have the same target and method.
            this.KeyDown -= new System.Windows.Forms.KeyEventHandler(this.SorterTabPage_KeyDown);
            magicTreeView_.KeyDown -= new System.Windows.Forms.KeyEventHandler(this.SorterTabPage_KeyDown);
            magicTreeView_.AfterSelect -= new GlacialComponents.Controls.GlacialTreeList.GTSelectionChangedEventHandler(this.magicTreeView__AfterSelect);
            this.Resize -= new EventHandler(SorterTabPage_Resize);
        }

        /// <summary>
        /// Unhooks the model's changes
        /// </summary>
        private void UnhookFromModelChanges()
        {
            Common.Model.NodeDeleted -= new Model.Data.Storage.IStorageModel.NodeDeletedEventHandler(Data_NodeDeleting);
            Common.Model.DatabaseSaved -= new Model.Data.Storage.IStorageModel.DatabaseSaveEventHandler(Model_DatabaseSaved);
        }

        /// <summary>
        /// Unhooks the model's events
        /// </summary>
        private void UnhookFromModel()
        {
            Common.Model.DatabaseOpened -= new Model.Data.Storage.IStorageModel.DatabaseOpenEventHandler(Model_DatabaseOpened);
            Common.Model.DatabaseCreated -= new Model.Data.Storage.IStorageModel.DatabaseCreateEventHandler(Model_DatabaseCreated);
            Common.Model.DatabaseClosing -= new Model.Data.Storage.IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosing);
        }

        /// <summary>
        /// Unhooks the sorter manager's events
        /// </summary>
        private void UnhookFromSorterManager()
        {
            Common.SorterManager.Started -= new SorterManager.StartedEventHandler(SorterManager_Started);
            Common.SorterManager.Detected -= new SorterManager.DetectedEventHandler(SorterManager_Detected);
            Common.SorterManager.ProgressChanged -= new SorterManager.ProgressChangedEventHandler(SorterManager_ProgressChanged);
            Common.SorterManager.Completed -= new SorterManager.CompletedEventHandler(SorterManager_Completed);
            Common.SorterManager.Failed -= new SorterManager.FailedEventHandler(SorterManager_Failed);
            Common.SorterManager.SelectedSortedNodeChanged -= new SorterManager.SelectedSortedChangedEventHandler(SorterManager_SelectedSortedNodeChanged);
        }
        /// <summary>
        /// Unhooks the global manager's events
        /// </summary>
        private void UnhookFromManager()
        {
            Common.Manager.FillSorter -= new GuiEventHandler(Manager_FillSorter);
        }

        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {

        }

        private void menuItemExpandAll_Click(object sender, EventArgs e)
        {
            magicTreeView_.ExpandAll();
        }

        private void menuItemCollapseAll_Click(object sender, EventArgs e)
        {
            magicTreeView_.CollapseAll();
        }

        /// <summary>
        /// Invoked when the model gets opened
        /// </summary>
        /// <param name="fileName">The file to be opened</param>
        private void Model_DatabaseOpened(string fileName)
        {
            // Any running sort is aborted before the panel is cleared and rebuilt from the newly
            // opened model.
            Common.SorterManager.Abort();
            ClearSorterPanel();

            HookToModelChanges();

            // Categories must be filled before Repopulate, which only adds children under category
            // rows that GetCategoryNodeByID can find.
            CrossThreadOperation.Invoke(this, () =>
            {
                FillCategories();
                Repopulate();
                magicTreeView_.CollapseAll();
            });
        }

        /// <summary>
        /// Invoked when the model gets saved
        /// </summary>
        /// <param name="fileName">The file to be saved</param>
        private void Model_DatabaseSaved(string fileName)
        {
        }

        /// <summary>
        /// Invoked when the model gets created
        /// </summary>
        /// <param name="fileName">The created model's file name</param>
        private void Model_DatabaseCreated(string fileName)
        {
            // Unlike Model_DatabaseOpened, this leaves the tree empty; category rows appear only
            // when a sort starts.
            HookToModelChanges();

            Common.SorterManager.Abort();
            ClearSorterPanel();
        }

        /// <summary>
        /// Invoked when the model is about to close
        /// </summary>
        private void Model_DatabaseClosing()
        {
            // The whole teardown runs on the UI thread, including the abort and the unhooking of
            // node events.
            CrossThreadOperation.Invoke(this, () =>
            {
                Common.SorterManager.Abort();
                UnhookFromModelChanges();
                ClearSorterPanel();                
            });
        }

        /// <summary>
        /// Invoked when the user deletes an element from the model.
        /// If the node belongs to a category this will remove it from that category
        /// and recalculate the new statistics
        /// </summary>
        /// <param name="node"></param>
        private void Data_NodeDeleting(TreeItem node)
        {
            DeleteNode(node.ID);
        }

        /// <summary>
        /// Delete a node
        /// </summary>
        /// <param name="nodeID">The id of the node to delete</param>
        private void DeleteNode(int nodeID)
        {
            // Any running sort is stopped before the node is removed from the sorter's data. The
            // tree is then rebuilt from scratch instead of patched, so the category counts reflect
            // the deletion.
            Common.SorterManager.Abort();
            Common.SorterManager.DeleteNode(nodeID);

            CrossThreadOperation.Invoke(this, () =>
            {
                magicTreeView_.Nodes.Clear();

                FillCategories();
                Repopulate();
                magicTreeView_.CollapseAll();
            });
        }

        /// <summary>
        /// Invoked when the sorter manager starts
        /// Makes the toolstrip progress bar displayed
        /// and fill the categories on the tree list
        /// just to be sure that they are all in place
        /// altugh they should
        /// </summary>
        private void SorterManager_Started()
        {
            // Starting a sort marks the model dirty, so the sort results count as unsaved changes.
            Common.Model.IsDirty = true;
         
            CrossThreadOperation.Invoke(this, () =>
            {
                toolStripContainer.BottomToolStripPanel.Visible = true;
                toolStripProgressBar.Visible = true;
                toolStripLabel.Text = "Sorting... ";

                // The maximum is the number of sub nodes under the root. Progress values are shown
                // against it; for example, 1200 sub nodes and a value of 300 give "300 of 1200".
                toolStripProgressBar.Maximum = Common.Model.Algorithms.SubNodesCountAlgorithm.Execute(Common.Model.Root);
            }
            );

            // Called outside the invoke because FillCategories marshals itself. It clears earlier
            // results, so each category row starts the run with no children. The selected category
            // is then reset to None.
            FillCategories();
            Common.SorterManager.OnSelectedCategoryChanged(CategoryType.None);
        }

        /// <summary>
        /// Invoked when the sorter thread detected a node to be inserted into a category
        /// </summary>
        /// <param name="nodeLink">The node to be inserted in a given category</param>
        private void SorterManager_Detected(NodeLink nodeLink)
        {
            // During a run only the count in the category label changes, for example "Name [4]";
            // rows for the detected links are added by Repopulate when the run ends.
            CrossThreadOperation.Invoke(this, () =>
            {
                // If no row exists for the category, or the sorter has no such category, the
                // update is skipped.
                SorterTreeNode nodeCategory = GetCategoryNodeByID(nodeLink.CategoryID);
                if (nodeCategory != null)
                {
                    Model.Data.Sorter.Category cat = Common.Model.Components.Sorter.GetCategory(nodeLink.CategoryID);
                    if (cat != null)
                    {
                        nodeCategory.Text = cat.Name + " [" + cat.CountNodes.ToString() + "]";
                    }
                }
            });
        }

        /// <summary>
        /// Invoked when the sorter thread completed
        /// </summary>
        private void SorterManager_Completed()
        {
            // After a completed run the tree is rebuilt and collapsed, and category All is
            // announced as the selected one.
            CrossThreadOperation.Invoke(this, () =>
            {
                toolStripLabel.Text = "Sorted. ";
                toolStripProgressBar.Visible = false;

                Repopulate();
                magicTreeView_.CollapseAll();

                Common.SorterManager.OnSelectedCategoryChanged(CategoryType.All);
            }
            );
        }

        /// <summary>
        /// Invoked when the sorter thread has progressed
        /// </summary>
        /// <param name="value">The progress</param>
        private void SorterManager_ProgressChanged(int value)
        {
            CrossThreadOperation.Invoke(this, () =>
            {
                // The value must lie between the bar's minimum and the Maximum set in
                // SorterManager_Started, or the progress bar setter throws.
                toolStripProgressBar.Value = value;
                labelItemsCount.Text = value.ToString() + " of " + toolStripProgressBar.Maximum.ToString();
            });
        }

        private void SorterTabPage_KeyDown(object sender, KeyEventArgs e)
        {
            // go to next dock panel with Ctrl+TAB
            if (e.Control == true && e.KeyCode == System.Windows.Forms.Keys.Tab)
            {
                // A fixed index is handed to the global manager, which picks the dock panel to
                // switch to.
                int panelTypeIndex = 5;
                Common.Manager.OnDockPanelTabChanged(panelTypeIndex);
            }
        }

        /// <summary>
        /// Invoked when the selected sorted node changed
        /// </summary>
        /// <param name="nodeLink"></param>
        private void SorterManager_SelectedSortedNodeChanged(NodeLink nodeLink)
        {
            // Matches by ThumbnailName, and the first match wins. A link with children is never
            // matched itself; only its sub-links are compared. A link without children is compared
            // directly. If nothing matches, the focus is left unchanged.
            bool found = false;

            foreach (SorterTreeNode nodeCategory in this.magicTreeView_.Nodes)
            {
                foreach (SorterTreeNode subNode in nodeCategory.Nodes)
                {
                    if (subNode.NodeLink.HasChildren)
                    {
                        foreach (SorterTreeNode subNode1 in subNode.Nodes)
                        {
                            if (subNode1.NodeLink.ThumbnailName == nodeLink.ThumbnailName)
                            {
                                magicTreeView_.FocusedNode = subNode1;
                                magicTreeView_.FocusedNode.Selected = true;
                                found = true;
                                // This break leaves only the innermost loop; the found flag
                                // carries the exit out through the two outer loops.
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (subNode.NodeLink.ThumbnailName == nodeLink.ThumbnailName)
                        {
                            magicTreeView_.FocusedNode = subNode;
                            magicTreeView_.FocusedNode.Selected = true;
                            found = true;
                            break;
                        }
                    }
                    
                    if (found)
                    {
                        break;
                    }
                }
                if (found)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Invoked when the user selects a node from the tree list
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void magicTreeView__AfterSelect(object source, GlacialComponents.Controls.GlacialTreeList.GTSelectionChangedEventArgs e)
        {
            // Focus returns to the tree after the selection has been passed on to the managers.
            OnSelectSorterNode();            
            magicTreeView_.Focus();
        }

        private void SorterTabPage_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Invoked when the global manager requests a sorter panel to be filled with categories
        /// </summary>
        private void Manager_FillSorter()
        {
        }

        private void SorterTabPage_Activated(object sender, System.EventArgs e)
		{
			magicTreeView_.Focus();
		}

        /// <summary>
        /// Gets or sets the value
        /// </summary>
        public object Value
        {
            // The value is stored in Control.Tag, so any other code that writes Tag changes it
            // too.
            get
            {
                return Tag;
            }
            set
            {
                Tag = value;
            }
        }


        /// <summary>
        /// Fill initial categories on the tree
        /// </summary>
        private void FillCategories()
        {
            // Marshalled so the sorter's Started handler can call it from another thread; clearing
            // drops every row, including earlier results.
            CrossThreadOperation.Invoke(this, () =>
            {
                magicTreeView_.Nodes.Clear();
                FillCategories(magicTreeView_.Nodes);
            });
        }


        /// <summary>
        /// Fill the categories recursively
        /// </summary>
        /// <param name="treeNodes"></param>
        private void FillCategories(GTLTreeNodeCollection treeNodes)
        {
            SorterComponent sorterComponent = Common.Model.Components.Sorter;

            // Without a sorter component the tree stays empty, because it was cleared just before.
            if (sorterComponent == null)
            {
                return;
            }

            int iBackColor = 0;

            foreach (Category category in sorterComponent)
            {
                // A null entry ends the filling: later categories get no row, and Repopulate and
                // Detected then skip them because no row matches.
                if (category == null)
                {
                    return;
                }

                // The category row gets a NodeLink that carries the category's name and a
                // DetectInfo with its CategoryType, so the row can be recognised by type later.
                DetectInfo rItem = new DetectInfo(0, category.CategoryType, 0, 0);
                NodeLink rNode = new NodeLink(-1, null, null, category.Name, rItem, string.Empty, Common.Model.Components.Sorter);

                SorterTreeNode node = new SorterTreeNode(rNode);
                // The counter starts at 0, so the first row is LightGray, the second MintCream,
                // the third LightGray, and so on.
                if (iBackColor++%2==0)
                    node.BackColor = Color.LightGray;
                else
                    node.BackColor = Color.MintCream;
                // The image is chosen by the numeric value of the category type, so the tree's
                // image list order must follow that enum.
                node.ImageIndex = (int)category.CategoryType;
                treeNodes.Add(node);

            }
        }

        /// <summary>
        /// Invoked when the user selects a node from the tree on the main CaseSee window
        /// </summary>
        private void OnSelectSorterNode()
        {
            // At least one node must be selected. The selected link is stored in the sorter
            // manager before the checks below.
            SorterTreeNode selectedNode = magicTreeView_.SelectedNodes[0] as SorterTreeNode;
            Common.SorterManager.SelectedSorterNode = selectedNode.NodeLink;

            if (selectedNode == null)
            {
                Common.SorterManager.OnSelectedCategoryChanged(CategoryType.None);
                return;
            }

            if (selectedNode.NodeLink == null)
            {
                Common.SorterManager.OnSelectedCategoryChanged(CategoryType.None);
                return;
            }

            //select from category manager the node (pause sorter, etc)
            if (magicTreeView_.SelectedNodes[0].ParentNode == null)
            {
                if (selectedNode.NodeLink.DetectInfo != null)
                {
                    Common.Manager.SelectedNode = null;
                    Common.SorterManager.OnSelectedCategoryChanged(selectedNode.NodeLink.DetectInfo.CategoryID);
                }
            }
            else
            {
                // Any deeper row resets the category to None before choosing what to show.
                Common.SorterManager.OnSelectedCategoryChanged(CategoryType.None);
                //raise the selected sorted node from prevContainer
                if (!selectedNode.NodeLink.HasChildren)
                {
                    if (selectedNode.ParentNode.ParentNode != null)
                    {
                        ShowSorterNodeWithChildren(selectedNode);
                    }
                    else
                    {
                        Common.Manager.SelectedNode = selectedNode.NodeLink.TreeNode;
                    }
                }
                else
                {
                    Common.Manager.SelectedNode = selectedNode.NodeLink.TreeNode;
                    Common.SorterManager.OnSelectedCategoriredNodeChanged(selectedNode.NodeLink);
                }
               
            }
        }

        /// <summary>
        /// Show a sorter node that has children
        /// </summary>
        /// <param name="sorterTreeNode">The sorter node</param>
        private void ShowSorterNodeWithChildren(SorterTreeNode sorterTreeNode)
        {
            // The detection's stream location gives the offset and length passed to the copy from
            // the tree item's stream.
            TreeItem node = sorterTreeNode.NodeLink.TreeNode;
            Binary binary = node as Binary;
            long offset = sorterTreeNode.NodeLink.DetectInfo.StreamLocation.offset;
            long len = sorterTreeNode.NodeLink.DetectInfo.StreamLocation.length;

            MemoryStream ms = new MemoryStream();
            Stream stream = null;
            try
            {
                // If the tree item is not a Binary, or the copy throws, the memory stream may hold
                // fewer bytes or none. The VirtualBinary is still built and the selection still
                // goes ahead.
                if (binary != null)
                {
                    stream = binary.ToStream();
                    Utils.Utils.Copy(stream, offset, ms, len);
                }
            }
            catch (Exception exc)
            {
                System.Diagnostics.Trace.WriteLine(exc.Message, "Exception in OnSelectSorterNode");
            }
            finally
            {
                // Only the source stream is closed; the memory stream is kept open because the
                // VirtualBinary is built on it.
                if (stream != null)
                {
                    stream.Close();
                }
            }

            VirtualBinary temp = new VirtualBinary(ms, binary, DataType.Unknown);
            Common.Manager.SelectedNode = node;
            Common.Manager.SelectedValue = temp;
            // Only sub-links detected under category All are also opened in the file view.
            if (sorterTreeNode.NodeLink.DetectInfo.CategoryID == CategoryType.All)
            {
                Common.ViewFileController.OnViewFile(temp, CategoryType.All);
            }
        }

        /// <summary>
        /// Repopulate the nodes on the categories (at the end of the sorter thread)
        /// </summary>
        private void Repopulate()
        {
            // Children are appended, never replaced, so each call must follow a FillCategories
            // that left the category rows empty.
            SorterComponent sorterComponent = Common.Model.Components.Sorter;

            if (sorterComponent == null)
            {
                return;
            }

            foreach (Category category in sorterComponent)
            {
                if (category != null)
                {
                    SorterTreeNode node = GetCategoryNodeByID(category.CategoryType);
                    if (node != null)
                    {
                        foreach (NodeLink nodeLink in category.Nodes)
                        {
                            if (nodeLink != null)
                            {
                                SorterTreeNode treeItem = new SorterTreeNode(nodeLink);
                                // Only one level of sub-links is added under each link.
                                if (nodeLink.HasChildren)
                                {
                                    foreach (NodeLink subNodeLink in nodeLink.SubNodes)
                                    {
                                        treeItem.Nodes.Add(new SorterTreeNode(subNodeLink));
                                    }
                                }
                                node.Nodes.Add(treeItem);
                            }
                        }

                        // The label uses the category's CountNodes, not the number of rows added;
                        // for example, "Name" with CountNodes 7 gives "Name [7]".
                        node.Text = category.Name + " [" + category.CountNodes.ToString() + "]";
                    }
                }
            }
        }

        /// <summary>
        /// Gets the category node by its id in the MagicTreeView
        /// </summary>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        private SorterTreeNode GetCategoryNodeByID(CategoryType categoryID)
        {
            // Only top-level rows are scanned, in order, and the first row with the matching
            // category wins; each row's NodeLink is read without a null check.
            foreach (SorterTreeNode node in magicTreeView_.Nodes)
            {
                if (node != null)
                {
                    if (node.NodeLink.CategoryID == categoryID)
                    {
                        return node;
                    }
                }
            }
            return null;
        }

        private void ClearSorterPanel()
        {
            // Returns the panel to its idle look: the bottom tool strip stays hidden until the
            // next sort starts.
            CrossThreadOperation.Invoke(this, () =>
            {
                magicTreeView_.Nodes.Clear();
                toolStripContainer.BottomToolStripPanel.Visible = false;
                toolStripLabel.Text = "Not Sorted.";
                toolStripProgressBar.Visible = false;
            }
            );
        }

		/// <summary>
		/// Builds the layout: the tree fills the content panel of a ToolStripContainer. Only the
		/// bottom tool strip panel is used; it holds the progress bar and two labels and starts
		/// hidden. The tree's context menu offers Expand All and Collapse All, and there is a
		/// single Categories column.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            GlacialComponents.Controls.GlacialTreeList.GTLColumn gtlColumn1 = new GlacialComponents.Controls.GlacialTreeList.GTLColumn();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SorterTabPage));
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.labelItemsCount = new System.Windows.Forms.ToolStripLabel();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemExpandAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCollapseAll = new System.Windows.Forms.ToolStripMenuItem();
            this.magicTreeView_ = new GALRALIX.MagicSorter.SorterTreeList();
            this.toolStripContainer.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer
            // 
            // 
            // toolStripContainer.BottomToolStripPanel
            // 
            this.toolStripContainer.BottomToolStripPanel.Controls.Add(this.toolStrip);
            this.toolStripContainer.BottomToolStripPanelVisible = false;
            // 
            // toolStripContainer.ContentPanel
            // 
            this.toolStripContainer.ContentPanel.Controls.Add(this.magicTreeView_);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(369, 455);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.LeftToolStripPanelVisible = false;
            this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.RightToolStripPanelVisible = false;
            this.toolStripContainer.Size = new System.Drawing.Size(369, 455);
            this.toolStripContainer.TabIndex = 0;
            this.toolStripContainer.Text = "toolStripContainer";
            this.toolStripContainer.TopToolStripPanelVisible = false;
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar,
            this.toolStripLabel,
            this.labelItemsCount});
            this.toolStrip.Location = new System.Drawing.Point(3, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(62, 25);
            this.toolStrip.TabIndex = 0;
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(150, 22);
            this.toolStripProgressBar.Visible = false;
            // 
            // toolStripLabel
            // 
            this.toolStripLabel.Name = "toolStripLabel";
            this.toolStripLabel.Size = new System.Drawing.Size(59, 22);
            this.toolStripLabel.Text = "Not Sorted";
            // 
            // labelItemsCount
            // 
            this.labelItemsCount.Name = "labelItemsCount";
            this.labelItemsCount.Size = new System.Drawing.Size(0, 22);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemExpandAll,
            this.menuItemCollapseAll});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(140, 48);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
            // 
            // menuItemExpandAll
            // 
            this.menuItemExpandAll.Name = "menuItemExpandAll";
            this.menuItemExpandAll.Size = new System.Drawing.Size(139, 22);
            this.menuItemExpandAll.Text = "Expand All";
            this.menuItemExpandAll.Click += new System.EventHandler(this.menuItemExpandAll_Click);
            // 
            // menuItemCollapseAll
            // 
            this.menuItemCollapseAll.Name = "menuItemCollapseAll";
            this.menuItemCollapseAll.Size = new System.Drawing.Size(139, 22);
            this.menuItemCollapseAll.Text = "Collapse All";
            this.menuItemCollapseAll.Click += new System.EventHandler(this.menuItemCollapseAll_Click);
            // 
            // magicTreeView_
            // 
            this.magicTreeView_.AlternateBackground = System.Drawing.Color.White;
            this.magicTreeView_.AlternatingColors = true;
            this.magicTreeView_.BackColor = System.Drawing.Color.WhiteSmoke;
            gtlColumn1.EmbeddedControlType = GlacialComponents.Controls.GTLCommon.GEmbeddedControlTypes.TextBox;
            gtlColumn1.ImageIndex = -1;
            gtlColumn1.Name = "CategoriesColumn";
            gtlColumn1.SortType = GlacialComponents.Controls.GTLCommon.SortTypes.String;
            gtlColumn1.Text = "Categories";
            gtlColumn1.Width = 364;
            this.magicTreeView_.Columns.AddRange(new GlacialComponents.Controls.GlacialTreeList.GTLColumn[] {
            gtlColumn1});
            this.magicTreeView_.ContextMenuStrip = this.contextMenu;
            this.magicTreeView_.Dock = System.Windows.Forms.DockStyle.Fill;
            this.magicTreeView_.FastFind = true;
            this.magicTreeView_.HorizontalGridLineSize = 0;
            this.magicTreeView_.HotTrackingColor = System.Drawing.SystemColors.HotTrack;
            this.magicTreeView_.ImageIndex = 0;
            this.magicTreeView_.Location = new System.Drawing.Point(0, 0);
            this.magicTreeView_.Name = "magicTreeView_";
            this.magicTreeView_.OptimizeForHighNodeCount = true;
            this.magicTreeView_.SelectedTextColor = System.Drawing.SystemColors.HighlightText;
            this.magicTreeView_.SelectionColor = System.Drawing.SystemColors.Highlight;
            this.magicTreeView_.ShadedColumnMode = GlacialComponents.Controls.GlacialTreeList.GTLShadedColumnModes.None;
            this.magicTreeView_.Size = new System.Drawing.Size(369, 455);
            this.magicTreeView_.SnapLastColumn = true;
            this.magicTreeView_.TabIndex = 7;
            this.magicTreeView_.UnfocusedSelectionColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.magicTreeView_.UnfocusedSelectionTextColor = System.Drawing.SystemColors.HighlightText;
            // 
            // SorterTabPage
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(369, 455);
            this.Controls.Add(this.toolStripContainer);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight) 
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop) 
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
            this.HideOnClose = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(300, 0);
            this.Name = "SorterTabPage";
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockBottom;
            this.Activated += new System.EventHandler(this.SorterTabPage_Activated);
            this.toolStripContainer.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

		}
	}
}
