/*
 * Shows the storage model's item tree in a lazily filled tree list, and paints grid cells that
 * hold model data. MainTreeList subscribes to the global manager and to its own tree events when
 * it is built, and to the current storage model once the model switches. The acquire, open, clear
 * and save events are passed through CrossThreadOperation.Invoke and rebuild or clear the tree,
 * while selection flows both ways between the focused node and Common.Manager.SelectedNode. A
 * container node gets one placeholder child, which PopulateNode replaces with real children on
 * first expand or when FindNode descends through it. After such changes the first column is
 * resized to fit the widest visible label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Model.Data;
using Model.Data.Storage;
using GlacialComponents.Controls.GlacialTreeList;
using System.ComponentModel;

namespace GALRALIX
{
	/// <summary>
	/// Draws the display value of a text or reference cell, and fills its background with the
	/// search colour when its data equals an entry of the list held in the grid control's Tag.
	/// </summary>
	public class PropertiesCellContentViewer : Elegant.Grid.ICellContentViewer
	{
		/// <summary>
		/// Reports the content rectangle the grid already assigned, so the cell never asks for a
		/// different size.
		/// </summary>
		public Size Measure(Elegant.Grid.Cell cell, Graphics g)
		{
			return cell.ContentRectangle.Size;
		}

		public void Paint(Elegant.Grid.Cell cell, Graphics g)
		{
			if(null == cell)
				return;

			Model.Data.Cell cellData = cell.DataValue as Model.Data.Cell;
			bool bFound = false;
			// When the grid's Tag is set, it is read as a list of model cells; the scan stops at
			// the first entry equal to this cell's data.
			if(null != cell.GridControl.Tag)
			{
				foreach (Model.Data.Cell c in 
					cell.GridControl.Tag as List<Model.Data.Cell>)
				{
					if(cellData.Equals(c as Model.Data.Cell))
					{
						using (SolidBrush bckBrush = 
								new SolidBrush(Common.Options.SearchColor))
						{
							g.FillRectangle(bckBrush,
								cell.ContentRectangle);
						}
						bFound = true;
						break;
					}
				}
			}

			// Only Text and Reference cells get text drawn; any other data type gets at most the
			// search background.
			if (Model.Data.DataType.Text == 
				(cellData as Model.Data.AbstractItemModel).DataType ||
				Model.Data.DataType.Reference ==
				(cellData as Model.Data.AbstractItemModel).DataType)
			{
				Elegant.Grid.TextCellStyle textStyle = 
					cell.GetInheritedStyleClone() as Elegant.Grid.TextCellStyle;
				string value = string.Empty;
				// A reference cell's display value is itself a model cell, so its ToString gives
				// the text; a text cell's display value is converted to a string directly.
				if (Model.Data.DataType.Reference ==
					(cellData as Model.Data.AbstractItemModel).DataType)
				{
					value = (cell.DisplayValue as Model.Data.Cell).ToString();
				}
				else 
				{
					value = cell.DisplayValue.ToString();
				}

				// Text color priority, from lowest to highest: the plain text color by
				// default; the selected color when the cell is selected; the inactive selected color
				// when the grid is unfocused; the plain text color when the cell is a search hit.
				Color color = textStyle.TextColor;
				if (cell.Selected)
				{
					color = textStyle.SelectedTextColor;
				}
				if (!cell.GridControl.Focused && cell.Selected)
				{
					color = textStyle.InactiveSelectedTextColor;
				}
				if (bFound)
				{
					color = textStyle.TextColor;
				}

				// DrawString lays the text out inside the content rectangle using the style's
				// font.
				using (SolidBrush textBrush = new SolidBrush(color))
				{
					g.DrawString(value, textStyle.TextFont, textBrush, 
						cell.ContentRectangle);
				}
			}
		}
	}

	/// <summary>
	/// Tree view of the storage model whose nodes are MainTreeListNode wrappers around TreeItem
	/// objects, kept in step with the manager's selected item.
	/// </summary>
	public class MainTreeList : GlacialComponents.Controls.GlacialTreeList.GlacialTreeList
	{
		private const int COLUMN_WIDTH = 36;

		/// <summary>
		/// Built once and handed to Common.Manager as well as used by this control, so both refer
		/// to the same image positions.
		/// </summary>
		private System.Windows.Forms.ImageList stateImageList;

		/// <summary>
		/// Model events are not hooked here; HookToModel runs only when ModelSwitched fires.
		/// Manager and tree events are hooked before the first resize.
		/// </summary>
		public MainTreeList(System.ComponentModel.IContainer container)
		{
			container.Add(this);
			base.Register(GlacialTreeListLicense.RegistrationCode);
			stateImageList = GetImagesList();
			Common.Manager.StateImageList = stateImageList;
			Common.ModelPool.ModelSwitched += 
				new ModelPool.ModelSwitchedEventHandler(
					Common_ModelSwitched);

			HookToManager();
			HookToEvents();
			ResizeColums();
			this.ImageIndex = 0;
			this.ImageList = stateImageList;
		}

		/// <summary>
		/// Removing a delegate that is not attached does nothing, so unhooking before hooking
		/// leaves at most one subscription per event on Common.Model, even when the switch repeats.
		/// </summary>
		void Common_ModelSwitched(IStorageModel model)
		{
			UnHookFromModel();
			HookToModel();
		}

		~MainTreeList()
		{
			UnHookFromModel();
			UnHookFromEvents();
			UnhookFromManager();
		}
		void HookToModel()
		{
			Common.Model.DatabaseAcquired += 
				new IStorageModel.DatabaseAcquiredEventHandler(
					DatabaseAcquired);
			Common.Model.DatabaseOpened += 
				new IStorageModel.DatabaseOpenEventHandler(
					DatabaseOpened);
			Common.Model.DatabaseClearing += 
				new IStorageModel.DatabaseCleareEventHandler(
					DatabaseClearing);
			Common.Model.DatabaseSaved += 
				new IStorageModel.DatabaseSaveEventHandler(
					DatabaseSaved);
			Common.Model.NodeDeleted +=
				new IStorageModel.NodeDeletedEventHandler(
					NodeDeleted);
		}

		/// <summary>
		/// Delegates compare equal by target and method, so these new wrapper instances still
		/// remove the handlers added in HookToModel.
		/// </summary>
		void UnHookFromModel()
		{
			Common.Model.DatabaseAcquired -= 
				new IStorageModel.DatabaseAcquiredEventHandler(
					DatabaseAcquired);
			Common.Model.DatabaseOpened -= 
				new IStorageModel.DatabaseOpenEventHandler(
					DatabaseOpened);
			Common.Model.DatabaseClearing -= 
				new IStorageModel.DatabaseCleareEventHandler(
					DatabaseClearing);
			Common.Model.DatabaseSaved -= 
				new IStorageModel.DatabaseSaveEventHandler(
					DatabaseSaved);
			Common.Model.NodeDeleted -= 
				new IStorageModel.NodeDeletedEventHandler(
					NodeDeleted);
		}

		/// <summary>
		/// Manager selection changes move the tree focus, and row check changes redo the checks on
		/// the matching node.
		/// </summary>
		void HookToManager()
		{
			Common.Manager.SelectedNodeChanged += 
				new EventHandler(Manager_SelectedNodeChanged);
			Common.Manager.RowCheckChanged += 
				new RowCheckChangedDelegate(Manager_RowCheckChanged);
		}

		void UnhookFromManager()
		{
			Common.Manager.SelectedNodeChanged -= 
				new EventHandler(Manager_SelectedNodeChanged);
			Common.Manager.RowCheckChanged -= 
				new RowCheckChangedDelegate(Manager_RowCheckChanged);

		}

		void HookToEvents()
		{
			AfterCheck += new GTLCheckChangeEventHandler(
				MainTreeList_AfterCheck);
			AfterSelect += new GTSelectionChangedEventHandler(
				MainTreeList_AfterSelect);
			AfterCollapse += new GTLEventHandler(
				MainTreeList_AfterCollapse);
			AfterExpand += new GTLEventHandler(
				MainTreeList_AfterExpand);
			MouseDown += new MouseEventHandler(
				MainTreeList_MouseDown);
			KeyDown += new KeyEventHandler(
				MainTreeList_KeyDown);
			Resize += new EventHandler(
				MainTreeList_Resize);
		}

		void UnHookFromEvents()
		{
			AfterCheck -= new GTLCheckChangeEventHandler(
				MainTreeList_AfterCheck);
			AfterSelect -= new GTSelectionChangedEventHandler(
				MainTreeList_AfterSelect);
			AfterCollapse -= new GTLEventHandler(
				MainTreeList_AfterCollapse);
			AfterExpand -= new GTLEventHandler(
				MainTreeList_AfterExpand);
			MouseDown -= new MouseEventHandler(
				MainTreeList_MouseDown);
			KeyDown -= new KeyEventHandler(
				MainTreeList_KeyDown);
			Resize -= new EventHandler(
				MainTreeList_Resize);
		}

		/// <summary>
		/// Depth-first search over every top-level node for the wrapper of a TreeItem; it returns
		/// null for a null item or when nothing matches. It fills unpopulated branches as it passes
		/// through them, so one search can build large parts of the tree.
		/// </summary>
		MainTreeListNode FindNode(TreeItem node)
		{
			if (null == node)
				return null;

			foreach(MainTreeListNode root in this.Nodes)
			{
				MainTreeListNode result = FindNode(node, root);
				if (null != result)
					return result;
			}

			return null;
		}

		/// <summary>
		/// A child that is not a MainTreeListNode is the text placeholder added by PopulateNode, so
		/// pos is filled from its TreeItem and searched again.
		/// </summary>
		MainTreeListNode FindNode(TreeItem node, MainTreeListNode pos)
		{
			if (pos.Node.Equals(node))
				return pos;

			foreach(GTLTreeNode item in pos.Nodes)
			{
				MainTreeListNode p = item as MainTreeListNode;
				if(null == p)
				{
					PopulateNode(pos.Node, 
						item.ParentNode as MainTreeListNode);
					// PopulateNode has removed the placeholder, so it no longer has a parent;
					// the search restarts on pos, the node it was under.
					return FindNode(node, pos);
				}

				MainTreeListNode result = FindNode(node, p);
				if (null != result)
					return result;
			}

			return null;
		}

		void DatabaseAcquired()
		{
			// PopulateRoot is documented as not callable from a thread, so the rebuild is run
			// through CrossThreadOperation.Invoke with this control.
			CrossThreadOperation.Invoke(this,
				new CrossThreadOperation.Func(DatabaseAcquiredInvoke) );
		}
		void DatabaseAcquiredInvoke()
		{
			PopulateRoot();
		}

		void DatabaseOpened(string filename)
		{
			CrossThreadOperation.Invoke(this,
				new CrossThreadOperation.Func(DatabaseOpenedInvoke) );
		}
		void DatabaseOpenedInvoke()
		{
			System.Diagnostics.Trace.Indent();
			System.Diagnostics.Trace.WriteLine(
				"DatabaseOpenedInvoke event handler", this.ToString());

			// Rebuild first, then repaint, then size the first column to the new labels; the trace
			// calls wrap this work in one indent level.
			PopulateRoot();
			Refresh();
			ResizeColums();

			System.Diagnostics.Trace.Unindent();
		}

		void DatabaseClearing()
		{
			CrossThreadOperation.Invoke(this,
				new CrossThreadOperation.Func(DatabaseClearingInvoke) );
		}

		void DatabaseClearingInvoke()
		{
			// The manager's selection is cleared together with the nodes, so nothing still points
			// at an item of the cleared database.
			this.Nodes.Clear();
			Common.Manager.SelectedNode = null;
			Refresh();

			ResizeColums();
		}

		void DatabaseSaved(string filename)
		{
			CrossThreadOperation.Invoke(this,
				new CrossThreadOperation.Func(DatabaseSavedInvoke) );
		}
		void DatabaseSavedInvoke()
		{
			MainTreeListNode nodeParent = null;
			// nodeParent is overwritten on each pass, so only the last top-level item decides.
			// Example: for root items A and B where B has no node, nodeParent ends null and
			// SubItemsCount 2 is greater than 0, so PopulateRoot runs.
			foreach (TreeItem node in Common.Model.Root)
			{
				nodeParent = FindNode(node);
			}
			if (null == nodeParent 
				&& Common.Model.Root.SubItemsCount > 0)
			{
				PopulateRoot();
			}
		}

		void NodeDeleted(TreeItem node)
		{
			// Unlike the other model handlers, this one touches the tree directly without
			// CrossThreadOperation.Invoke.
			MainTreeListNode nodeParent = FindNode(node);
			if (null != nodeParent)
			{
				MainTreeListNode parent = nodeParent.ParentNode
					as MainTreeListNode;
				if (null != parent)
				{
					parent.Nodes.Remove(nodeParent);
					// Reapplies the parent's own current check state to its remaining children.
					parent.TopSetup(parent.CheckState);
					TreeItem item = node.Parent as TreeItem;
					// Walks up the model ancestors and refreshes each node's counts until it
					// reaches the model root. Example: deleting C under B under A under the root
					// updates B's node and then A's node.
					while (item != Common.Model.Root)
					{
						parent.NodeSubItemCount = 
							Common.Model.Factory.Utils.GetSignificantSubItems(
								item);
						parent.AllItemCount = 
							Common.Model.Factory.Utils.GetAllSignificantSubItems(
								item);
						parent.SetSubItemsCount();
						item = item.Parent as TreeItem;
						parent = FindNode(item);
					}
				}
				else
				{
					// A node with no tree parent is a top-level node held directly in this.Nodes.
					this.Nodes.Remove(nodeParent);
				}
			}

			Refresh();
		}


		// Events

		public void Manager_SelectedNodeChanged(
			object sender, EventArgs args)
		{
			CrossThreadOperation.Invoke(this,
				new CrossThreadOperation.Func(
					delegate
					{
						// Returning early when the focus already wraps the manager's item stops a
						// selection made in the tree from echoing back; otherwise the matching
						// node is focused, or focus is cleared when no node matches.
						if(null != FocusedNode &&
							(FocusedNode as MainTreeListNode).Node ==
							Common.Manager.SelectedNode)
						{
							return;
						}

						MainTreeListNode node = 
							FindNode(Common.Manager.SelectedNode);
						if(null != node)
						{
							node.Selected = true;
							this.FocusedNode = node;
						}
						else
						{
							this.FocusedNode = null;
						}
					} ));


		}

		private void Manager_RowCheckChanged(TreeItem node)
		{
			MainTreeListNode found = FindNode(node);
			// The flag is raised while ResetChecks runs, so MainTreeList_AfterCheck ignores the
			// check events this causes and does not call OnCheck again.
			internalRowsCheck = true;
			found.ResetChecks();
			internalRowsCheck = false;

			this.Refresh();
		}

		private bool internalRowsCheck;

		/// It cannot be called in thread
		void PopulateRoot()
		{
			System.Diagnostics.Trace.WriteLine("PopulateRoot", "MainTree");

			// Nodes are cleared before the Begin/End change bracket; passing a null parent adds
			// the root's children as top-level nodes.
			Nodes.Clear();

			BeginNodeListChange();
			PopulateNode(Common.Model.Root, null);
			EndNodeListChange();

			ResizeColums();

		}

		/// <summary>
		/// Replaces the children of parent (or adds top-level nodes when parent is null) with one
		/// node per child of a Root, ItemList or GroupList item; an item of any other meaning adds
		/// nothing. Only a non-null parent is marked IsPopulated.
		/// </summary>
		public void PopulateNode(TreeItem node, MainTreeListNode parent)
		{
			if(null == node)
			{
				return;
			}

			if (null != parent)
				parent.Nodes.Clear();

			if(Meaning.Root == node.Meaning ||
				Meaning.ItemList == node.Meaning ||
				Meaning.GroupList == node.Meaning)
			{
				foreach (TreeItem item in node)
				{
					MainTreeListNode add = new MainTreeListNode(item);
					if (null == parent)
						Nodes.Add(add);
					else
						parent.Nodes.Add(add);

					if (Meaning.Root == item.Meaning ||
						Meaning.ItemList == item.Meaning ||
						Meaning.GroupList == item.Meaning)
					{
						// The plain text child shows an expander; FindNode and
						// MainTreeList_AfterExpand replace it with real children later.
						add.Nodes.Add("Processing...");
						add.Collapse();
					}
				}
			}

			if (null != parent)
				parent.IsPopulated = true;
		}


		void RefreshNode(object sender, EventArgs e)
		{
			TreeItem node = sender as TreeItem;
			if (null != node)
			{
				foreach (MainTreeListNode root in Nodes)
				{
					if (root.Node == node)
					{
						break;
					}
				}
			}
		}
		void OnSelectedNodeChanged(object sender, EventArgs e)
		{
			if(null != FocusedNode &&
				(FocusedNode as MainTreeListNode).Node ==
				Common.Manager.SelectedNode)
			{
				return;
			}

			MainTreeListNode node = FindNode(Common.Manager.SelectedNode);
			if(null != node)
			{
				this.FocusedNode = node;
			}
			else
			{
				this.FocusedNode = null;
			}
		}

		delegate void SetNodeTextHandler(MainTreeListNode node, string text);
		void SetNodeText(MainTreeListNode node, string text)
		{
			node.Text = text;
		}

		/// <summary>
		/// Example: if the widest visible label is 150 in a 300-wide control, the column becomes
		/// 300 and the last column snaps; a 400-wide label keeps the column at 400 with snapping
		/// off.
		/// </summary>
		void ResizeColums()
		{
			if(null != Columns && Columns.Count >= 1)
			{
				int nColumnWidth = GetMaxNodeColumnWidth();
				Columns[0].Width = nColumnWidth;

				SnapLastColumn = false;
				if(Columns[0].Width < Width)
				{
					Columns[0].Width = Width;
					SnapLastColumn = true;
					DoSnapLastColumn();
				}

			}
			else
			{
				SnapLastColumn = true;
				DoSnapLastColumn();
			}
		}

		/// <summary>
		/// Recursively takes the largest LastMaxWidth of the first subitem over the node and, only
		/// when the node is expanded, its descendants, so collapsed branches never widen the
		/// column.
		/// </summary>
		void MaxWidth(GTLTreeNode node, out int max)
		{
			int found = node.SubItems[0].LastMaxWidth;

			if (node.IsExpanded)
			{
				if (null == node.Nodes)
				{
					max = found;
					return;
				}

				foreach (GTLTreeNode items in node.Nodes)
				{
					int result = items.SubItems[0].LastMaxWidth;
					MaxWidth(items, out result);
					if(result > found)
						found = result;
				}
			}

			max = found;
		}

		/// <summary>
		/// Returns 0 when there is no node list; otherwise it returns the maximum over every
		/// top-level node's visible subtree.
		/// </summary>
		int GetMaxNodeColumnWidth()
		{
			int nMax = 0;
			if(null == Nodes)
			{
				return nMax;
			}

			if(Nodes.Count > 0)
			{
				nMax = Nodes[0].SubItems[0].LastMaxWidth;
			}

			foreach(GTLTreeNode node in Nodes)
			{
				int nMaxSet = 0;
				MaxWidth(node, out nMaxSet);
				if(nMaxSet > nMax)
					nMax = nMaxSet;
			}
			
			return nMax;
		}

		static ImageList GetImagesList()
		{
			// Nodes refer to images by position, and ImageIndex 0 is the default, so reordering
			// entries changes which icon a node shows; repeated icons fill distinct positions.
			return new ImageList
			{
				ImageSize = new Size(16, 16),
	            TransparentColor = Color.Transparent,				
				Images =
				{
					Common.ResourceManager.GetImage(
						"TreeViewXP.Phone.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Phonebook.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.SMS.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.CallsHistory.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Calendar.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Binary.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Image.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Tone.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Java.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Profile.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Folder.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Todo.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.GPRS.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Wap.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Locked.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Phone.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Phone.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Phone.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Logos.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.FolderDelete.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.BinaryDelete.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Memos.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Textbook.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Wap.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Profile.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Tone.ico"),
					Common.ResourceManager.GetImage(
						"TreeViewXP.Tone.ico")
				}
			};
		}
		#region Tree

		void MainTreeList_AfterCheck(
				object source, GTLCheckChangeEventArgs e)
		{
			// User check changes go to the node's OnCheck; changes made while internalRowsCheck is
			// set are skipped.
			if (false == internalRowsCheck)
				(e.TreeNode as MainTreeListNode).OnCheck();
		}

		void MainTreeList_AfterSelect(
					object source, GTSelectionChangedEventArgs e)
		{
			if(null == e)
			{
				return;
			}

			// Skipping a node that already matches the manager stops the round trip started by
			// Manager_SelectedNodeChanged.
			if(null != e.TreeNode &&
				(e.TreeNode as MainTreeListNode).Node == 
				Common.Manager.SelectedNode)
			{
				return;
			}

			if(null != e.TreeNode)
			{
				// The manager handler is detached around the assignment, so setting SelectedNode
				// does not call back into this tree; a null TreeNode clears the selection with the
				// handler still attached.
				Common.Manager.SelectedNodeChanged -= 
					new EventHandler(Manager_SelectedNodeChanged);
				Common.Manager.SelectedNode = 
					(e.TreeNode as MainTreeListNode).Node;
				Common.Manager.SelectedNodeChanged += 
					new EventHandler(Manager_SelectedNodeChanged);
			}
			else
			{
				Common.Manager.SelectedNode = null;
			}

			this.Focus();
		}

		void MainTreeList_MouseDown(object sender, MouseEventArgs e)
		{
			// A right click moves focus to the node under the pointer; other buttons are left to
			// the base control.
			if(MouseButtons.Right == e.Button)
			{
				GTLTreeNode nodeAt = GetNodeAt(e.X, e.Y);
				if (null != nodeAt)
				{
					if (FocusedNode != nodeAt)
					{
						FocusedNode = nodeAt;
					}
				}
			}
		}

		void MainTreeList_KeyDown(object sender, KeyEventArgs e)
		{
			// Right arrow on a node with no children hands focus to the view container through the
			// manager.
			if(Keys.Right == e.KeyData)
			{
				if(null != FocusedNode &&
					0 == FocusedNode.Nodes.Count)
				{
					Common.Manager.OnFocusViewContainer(null, null);
				}
			}
		}

		void MainTreeList_Resize(object sender, EventArgs e)
		{
			ResizeColums();
		}

		void MainTreeList_AfterExpand(
			object source, GTLEventArgs args)
		{
			MainTreeListNode node = args.TreeNode as MainTreeListNode;
			// First expansion replaces the placeholder with real children; the resize follows
			// because newly shown labels may be wider.
			if(false == node.IsPopulated)
			{
				PopulateNode(node.Node, node);
			}

			ResizeColums();
		}

		void MainTreeList_AfterCollapse(
			object source, GTLEventArgs args)
		{
			// Hidden labels no longer count toward the width, so the first column may shrink.
			ResizeColums();
		}


		#endregion

		private void InitializeComponent()
		{
			this.glacialTreeList1 = new GlacialComponents.Controls.GlacialTreeList.GlacialTreeList();
			// 
			// glacialTreeList1
			// 
			this.glacialTreeList1.CheckBoxImageList = null;
			this.glacialTreeList1.HotTrackingColor = System.Drawing.SystemColors.HotTrack;
			this.glacialTreeList1.Location = new System.Drawing.Point(0, 0);
			this.glacialTreeList1.Name = "glacialTreeList1";
			this.glacialTreeList1.PlusMinusImageList = null;
			this.glacialTreeList1.SelectedTextColor = System.Drawing.SystemColors.HighlightText;
			this.glacialTreeList1.SelectionColor = System.Drawing.SystemColors.Highlight;
			this.glacialTreeList1.ShadedColumnMode = GlacialComponents.Controls.GlacialTreeList.GTLShadedColumnModes.Expand;
			this.glacialTreeList1.Size = new System.Drawing.Size(120, 95);
			this.glacialTreeList1.TabIndex = 0;
			this.glacialTreeList1.Text = "glacialTreeList1";
			this.glacialTreeList1.UnfocusedSelectionColor = System.Drawing.SystemColors.Control;
			this.glacialTreeList1.UnfocusedSelectionTextColor = System.Drawing.SystemColors.ControlText;

		}

		private GlacialComponents.Controls.GlacialTreeList.GlacialTreeList glacialTreeList1;
	}
}
