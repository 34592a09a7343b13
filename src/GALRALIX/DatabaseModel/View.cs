/*
 * Holds the view layer of the open database: a bookmark tree, an Images tree of device nodes with
 * file nodes under them, case info, attachments, find results and per-node settings. Bookmark and
 * attachment edits mark Common.Model dirty and raise the matching event. Find-result changes only
 * mark it dirty, and their events are raised through the On methods. UpdateSettings flattens the
 * settings under Common.Data.Root into a list, and UpdateData writes them back in the same
 * depth-first order, so the tree must keep its shape between the two calls. The constructor
 * subscribes to Common.Model so that clearing the database empties these collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Database;
using Foundation.Diagnostics;

namespace GALRALIX.DatabaseModel
{
	using Settings = GALRALIX.DatabaseModel.Database.Settings;

	public class View
	{
        public delegate void BookmarkEventHandler(Bookmark node);
        public delegate void AttachmentEventHandler(Attachment node);
        public delegate void FindResultEventHandler(FindResult node);
	
		#region properties
		private Bookmark bookmarks = new Bookmark("Bookmarks");
		private Node images = new Node("Images");
		private CaseInfo caseInfo=new CaseInfo();
		private List<Attachment> attachments=new List<Attachment>();
		private List<FindResult> findResults=new List<FindResult>();
        private SettingsCollection settings = new SettingsCollection();
        private SearchSettings searchSettings = new SearchSettings();
		/// <summary>
		/// Cursor over settings that is shared between UpdateData and the recursive SettingsToNode
		/// calls; each call consumes entries from it in order.
		/// </summary>
		private IEnumerator settingsEnumerator;
		private SortedList nodesChecked;
		private SortedList rowsChecked;


		public SettingsCollection SettingsCollection
		{
			get { return this.settings; }
			set { settings = (SettingsCollection )value; }

		}

		public Bookmark Bookmarks
		{
			get{ return bookmarks; }
			set{bookmarks=value;}
		}
		public List<Attachment> Attachments
		{
			get{ return attachments; }
			set{attachments=value;}
		}
		public List<FindResult> FindResults
		{
			get{ return findResults; }
			set{findResults=value;}
		}
		public CaseInfo CaseInfo
		{
			get{return caseInfo;}
			set{caseInfo=value;}
		}
		
		public Node Images
		{
			get { return images; }
			set { images = value; }
		}
        
		public SearchSettings SearchSettings
		{
			get { return searchSettings; }
			set { searchSettings = value; }
		}
		#endregion

		/// <summary>
		/// Common.Model must already exist, because the constructor subscribes to its events.
		/// </summary>
		public View()
		{
			nodesChecked=new SortedList() ;
			rowsChecked=new SortedList() ;
			attachments=new List<Attachment>();
			findResults=new List<FindResult>();
			HookToModel();
		}

		/// <summary>
		/// Works on Common.View rather than on this instance's fields. For each device, file nodes
		/// flagged Deleted first have each data node's entity removed from ViewStorage by id, and
		/// are then removed from the device. A device is removed too when it is flagged Deleted or
		/// none of its files remain undeleted, which includes a device with no file nodes at all.
		/// </summary>
		public void Clear()
		{

			NodesCollection delDevices = new NodesCollection();	
			NodesCollection delFiles = new NodesCollection();	
			bool isAllNodesDeleted;
			//check is any real data(device or files) exists
            foreach (Node deviceNode in Common.View.Images.Nodes)
            {
                isAllNodesDeleted = true;
                delFiles = new NodesCollection();
                foreach (Node fileNode in deviceNode.Nodes)
                {
                    //if file node is deleted delete is from storage
                    if (fileNode.Deleted)
                    {
                        foreach (Node dataNode in fileNode.Nodes)
                        {
                            Common.Model.ViewStorage.Delete(Convert.ToString(dataNode.DataEntity.id));
                        }
                        //specially create new collection to execute
                        delFiles.Add(fileNode);
                    }
                    else
                    {
                        isAllNodesDeleted = false;
                    }
                }
                //if file node is deleted delete is from model
                if (deviceNode.Deleted || isAllNodesDeleted)
                {
                    delDevices.Add(deviceNode);
                }

                foreach (Node fileNode in delFiles)
                {
                    Common.View.RemoveFileNode(deviceNode, fileNode);
                }
            }

            // Devices are removed in a second pass so Images is not changed while being
            // enumerated, and RemoveDeviceNode also removes any files still under them.
            foreach (Node deviceNode in delDevices)
			{
				Common.View.RemoveDeviceNode(deviceNode);
			}
		}

		/// <summary>
		/// Only resets the checked-node and checked-row lists; the trees and other collections stay
		/// as they are.
		/// </summary>
		public void Close()
		{
			nodesChecked=new SortedList() ;
			rowsChecked=new SortedList() ;
		}


		public void AddDeviceNode(Node deviceNode)
		{
			images.Nodes.Add(deviceNode);
		}

		/// <summary>
		/// deviceNode must already be in Images, because its position is looked up to reach the
		/// instance stored there.
		/// </summary>
		public void AddFileNode(Node deviceNode,Node fileNode)
		{
			int index=images.Nodes.IndexOf(deviceNode);
			images.Nodes[index].Nodes.Add(fileNode);
	
		}
		public void RemoveDeviceNode(Node deviceNode)
		{
			int index=images.Nodes.IndexOf(deviceNode);
			// Iterates backwards so that removing a file does not shift the indices still to be
			// visited.
			for (int i=images.Nodes[index].Nodes.Count-1;i>=0;i--)
			{
				RemoveFileNode(deviceNode,images.Nodes[index].Nodes[i] as Node);
			}
			images.Nodes.Remove(deviceNode);
		}

		public void RemoveFileNode(Node deviceNode,Node fileNode)
		{
			int deviceIndex=images.Nodes.IndexOf(deviceNode);
			int fileIndex=images.Nodes[deviceIndex].Nodes.IndexOf(fileNode);
			Node fl=images.Nodes[deviceIndex].Nodes[fileIndex] as Node;

			images.Nodes[deviceIndex].Nodes.Remove(fileNode);

		}

		#region bookmarks

		public BookmarksCollection GetBookmarks()
		{
			return this.Bookmarks.Nodes;
		}
		public void AddBookmark(Bookmark node)
		{
			this.Bookmarks.Nodes.Add(node);
			Common.Model.IsDirty=true;

            OnBookmarkAdded(node);
		}
		/// <summary>
		/// Replaces the first bookmark whose EqualsValue matches node and raises BookmarkUpdated
		/// with it. If none matches, nothing changes and the event is raised with null.
		/// </summary>
		public void UpdateBookmark(Bookmark node)
		{
			for (int i=0;i<this.Bookmarks.Nodes.Count;i++)
			{
				Bookmark bNode=(Bookmark)this.Bookmarks.Nodes[i];
				if (bNode.EqualsValue(node))
				{
					this.Bookmarks.Nodes[i]=node;
					Common.Model.IsDirty=true;
					OnBookmarkUpdated(node);
					return;
                
				}
			}
            OnBookmarkUpdated(null);
		}
		public void DeleteBookmark(Bookmark node)
		{
			this.Bookmarks.Nodes.Remove(node);
			Common.Model.IsDirty=true;

			OnBookmarkDeleted(node);
		}
		/// <summary>
		/// Deletes every bookmark that points at node by id, then repeats for all its descendants.
		/// Matches are gathered before deleting so the bookmark collection is not changed while
		/// enumerated. Each deletion marks the model dirty and raises BookmarkDeleted.
		/// </summary>
		public void DeleteBookmarksToNode(Node node)
		{
			ArrayList delNodes=new ArrayList();
			foreach ( Bookmark b in bookmarks.Nodes)
				if (node.id==b.Node.id)
					delNodes.Add(b);

			for (int i=0;i<delNodes.Count;i++)
				DeleteBookmark((Bookmark)delNodes[i]);

			foreach(Node n in node.Nodes)
				DeleteBookmarksToNode(n);
		}

		public void OnBookmarkAdded(Bookmark node)
		{
			if(BookmarkAdded!=null)
				BookmarkAdded(node);
		}

		public void OnBookmarkUpdated(Bookmark node)
		{
			if(BookmarkUpdated!=null)
				BookmarkUpdated(node);
		}
		public void OnBookmarkDeleted(Bookmark node)
		{
			if(BookmarkDeleted!=null)
				BookmarkDeleted(node);
		}
		public event BookmarkEventHandler BookmarkAdded;
		public event BookmarkEventHandler BookmarkDeleted;
		public event BookmarkEventHandler BookmarkUpdated;
		#endregion

		#region propeties
		#region constants
		private const string prColumnName="Name";
		private const string prColumnValue="Value";
		#endregion
		/// <summary>
		/// Properties live in a grid held by a Node under node.Settings.Property, with Name and
		/// Value columns; the node, grid and columns are created on first use. Every call adds a
		/// new row, even for a name that already exists, and returns the Value cell of that row.
		/// </summary>
		public Value AddProperty(string name,Node node,object data,DataType type)
		{

			if (node.Settings.Property == null)
				node.Settings.Property=new Node();
			Node nodeProp=node.Settings.Property;
			GridValue grid=null;
			if (nodeProp.DataEntity == null)
			{
				grid=new GridValue(nodeProp);
				nodeProp.DataEntity=grid;
			}
			else
				grid=(GridValue)nodeProp.DataEntity;
			ColumnsCollection columns=grid.Columns;		
			Column cName=columns[prColumnName];
			Column cValue=columns[prColumnValue];
			if (cName==null)
				cName=grid.AddColumn(prColumnName);
			if (cValue==null)
				cValue=grid.AddColumn(prColumnValue);

			//create new row

			Row row1=grid.AddRow();
			
			grid.AddValue(cName,row1,name,DataType.Text);
			grid.AddValue(cValue,row1,data,type);
			
			node.Settings.Property=nodeProp;
			return grid.GetValue(cValue,row1);
		}

		/// <summary>
		/// Returns null when any link in the chain to the grid is missing or either column is
		/// absent. Rows are checked in order and the first whose Name cell Link equals name wins,
		/// so with duplicate names the earliest added row is returned.
		/// </summary>
		public Value GetProperty(string name,Node node)
		{

			if (node==null 
				|| node.Settings==null
				|| node.Settings.Property==null
				|| node.Settings.Property.DataEntity==null)
				return null;

			Node nodeProp=node.Settings.Property;
			GridValue grid=(GridValue)nodeProp.DataEntity;
			ColumnsCollection columns=grid.Columns;		
			Column cName=columns[prColumnName];
			Column cValue=columns[prColumnValue];
			if (cName==null || cValue==null)
				return null;

			foreach(Row row in grid.Rows)
				if (row[cName].Link==name)
					return row[cValue];

			return null;
		}
		/// <summary>
		/// Unlike GetProperty, this checks that the entity is a GridValue and returns null
		/// otherwise.
		/// </summary>
		public GridValue GetPropertyGrid(Node node)
		{
			GridValue grid=null;

			if (node!=null 
				&& node.Settings!=null
				&& node.Settings.Property != null
				&& node.Settings.Property.DataEntity!=null
				&& node.Settings.Property.DataEntity is GridValue)
				grid=(GridValue)node.Settings.Property.DataEntity;

			return grid;
		}
		#endregion

		#region Data
		

		/// <summary>
		/// Rebuilds settings from scratch in the order NodeToSettings visits the tree: a node's
		/// settings, then one entry per grid row, then each child in turn. Example: a root with a
		/// two-row grid and one child gives root, row 1, row 2, child.
		/// </summary>
		public void UpdateSettings()
		{
			settings = new SettingsCollection();
			NodeToSettings(Common.Data.Root);
		}

		
		/// <summary>
		/// Reset followed by MoveNext puts the enumerator on the first entry before SettingsToNode
		/// reads Current.
		/// </summary>
		public void UpdateData()
		{
			settingsEnumerator = this.settings.GetEnumerator();
			settingsEnumerator.Reset();
			settingsEnumerator.MoveNext();
			
			SettingsToNode(Common.Data.Root);
		}

		private void NodeToSettings(Node nodeParent)
		{
			settings.Add(nodeParent.Settings);

			if ( nodeParent.DataEntity != null && nodeParent.DataEntity is GridValue )
			{
				GridValue grid = (GridValue)nodeParent.DataEntity;
				foreach ( Row row in grid.Rows )
				{
					settings.Add(row.Settings);
				}
			}
			//recursion
			foreach ( Node node in nodeParent.Nodes )
			{
				NodeToSettings(node);
			}
		}

		/// <summary>
		/// Clears the sort flag on each column setting, so restored settings start unsorted.
		/// </summary>
		private void ClearSortRules(Settings settings)
		{
			if (settings.GridColumnsSettings == null || settings.GridColumnsSettings.Count == 0 ) return;
			foreach ( GridColumnSettings cs in settings.GridColumnsSettings )
			{
				cs.IsSortedColumn = false;
			}
		}

		/// <summary>
		/// Assigns entries in the same order NodeToSettings added them. When the enumerator runs
		/// out, the walk stops, so later nodes keep their current settings. An
		/// InvalidOperationException from the enumerator, such as reading Current past its end, is
		/// traced and ends the walk of this subtree.
		/// </summary>
		private void SettingsToNode(Node nodeParent)
		{
			
			//binding settings stored separately in nodeBookmark to Node
			for (int i=0;i<bookmarks.Nodes.Count;i++)
			{
				if (bookmarks.Nodes[i].Node.id==nodeParent.id)
					bookmarks.Nodes[i].Node=nodeParent;
			}
			
			try
			{
				nodeParent.Settings = (Settings)settingsEnumerator.Current;
				ClearSortRules( nodeParent.Settings );


				if (settingsEnumerator.MoveNext()==false)
					return;

				if ( nodeParent.DataEntity != null )
				{
					if ( nodeParent.DataEntity is GridValue )
					{
						GridValue grid = (GridValue)nodeParent.DataEntity;
						// Parent links are restored here: grid to node and each row to grid, or a
						// non-grid entity to node.
						grid.parent = nodeParent;
						for ( int i = 0; i < (grid).Rows.Count; i++ )
						{
							Row row = (grid).Rows[i] as Row;
							row.Settings = (Settings)settingsEnumerator.Current;
							row.parent = grid;
							
							if (settingsEnumerator.MoveNext()==false)
								return;
						}

					}
					else
					{
						//check data already created
						nodeParent.DataEntity.parent = nodeParent;
					}
				}

				//recursion
				foreach ( Node node in nodeParent.Nodes )
				{
					SettingsToNode(node);
				}
			}
			catch ( InvalidOperationException e )
			{
				Tracer.WriteLine("InvalidOperationException : in SettingsToNode " + e.Message);
			}
		}

		/// <summary>
		/// Searches depth-first under Common.Data.Root and returns the first match. The root's own
		/// id is not tested, and null means no match.
		/// </summary>
		public Node GetNodeByID( int id )
		{
			foreach ( Node node in Common.Data.Root.Nodes )
			{
				Node nodeFound = GetNodeByID( node, id );
				if ( nodeFound != null )
				{
					return nodeFound;
				}
			}
			return null;
		}

		private Node GetNodeByID( Node node, int id )
		{
			if ( node.id == id )
			{
				return node;
			}

			foreach ( Node nd in node.Nodes )
			{
				Node nodeFound = GetNodeByID( nd, id );
				if ( nodeFound != null )
				{
					return nodeFound;
				}
			}

			return null;
		}

		#endregion

		#region attachments
		public void AddAttachment(Attachment attachment)
		{
			attachments.Add(attachment);
			Common.Model.IsDirty=true;

			OnAttachmentAdded(attachment);
		}

		public void EditAttachment(Attachment attachment,string description)
		{
			attachment.Description=description;
			Common.Model.IsDirty=true;

			OnAttachmentEdited(attachment);
		}

		public void DeleteAttachment(Attachment attachment)
		{
			attachments.Remove(attachment);
			Common.Model.IsDirty=true;

			OnAttachmentDeleted(attachment);
		}
		
		public void OnAttachmentAdded(Attachment attachment)
		{
			if(AttachmentAdded!=null)
				AttachmentAdded(attachment);
		}

		public void OnAttachmentEdited(Attachment attachment)
		{
			if(AttachmentEdited!=null)
				AttachmentEdited(attachment);
		}
		public void OnAttachmentDeleted(Attachment attachment)
		{
			if(AttachmentDeleted!=null)
				AttachmentDeleted(attachment);
		}
		public event AttachmentEventHandler AttachmentAdded;
		public event AttachmentEventHandler AttachmentEdited;
		public event AttachmentEventHandler AttachmentDeleted;
		#endregion

		#region findResults

		/// <summary>
		/// Marks the model dirty but raises no event; callers use OnFindResultAdded for that.
		/// </summary>
		public void AddFindResult(FindResult sRes)
		{
			FindResults.Add(sRes);
			Common.Model.IsDirty = true;
		}

		public void DeleteFindResult(FindResult sRes)
		{
			FindResults.Remove(sRes);
			Common.Model.IsDirty = true;
		}

		public void ClearFindResults()
		{
			FindResults.Clear();
			Common.Model.IsDirty = true;
		}
		
		public void OnFindResultAdded(FindResult sRes)
		{
            if (FindResultAdded != null)
                FindResultAdded(sRes);
		}

		public void OnFindResultDeleted(FindResult sRes)
		{
            if (FindResultDeleted != null)
                FindResultDeleted(sRes);
		}

		public event FindResultEventHandler FindResultAdded;
		public event FindResultEventHandler FindResultDeleted;

		#endregion

		
		#region model
		private void HookToModel()
		{
			Common.Model.DatabaseClosing+=new  Model.DatabaseCloseEventHandler(Model_DatabaseClosing);
			Common.Model.DatabaseClearing+=new  Model.DatabaseCleareEventHandler(Model_DatabaseClearing);
		}

		/// <summary>
		/// Empties bookmarks, attachments, checked lists, case info and find results; Images and
		/// settings are left as they are.
		/// </summary>
		private void Model_DatabaseClearing()
		{
			bookmarks.Nodes.Clear();
			attachments.Clear();
			nodesChecked.Clear();
			rowsChecked.Clear();
			caseInfo.Clear();
			findResults.Clear();
		}

		private void Model_DatabaseClosing()
		{
		}
		#endregion


	}
}
