using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Convertors;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel.Storage;

namespace GALRALIX.DatabaseModel
{
	/// <summary>
	/// The data tree of the open old case. A folder node has a sub-storage of its own; a leaf node
	/// keeps its streams in its folder's storage. Every node's ".properties" (XML Node) and
	/// ".types" (binary memento) streams live in the storage of its parent, under its physical
	/// name.
	/// </summary>
	public class Data
	{
		private const string prColumnName = "Name";
		private const string prColumnValue = "Value";

		private Node root_ = new Node("");

		public Node Root
		{
			get { return root_; }
			set { root_ = value; }
		}

		public Node AddNode(string title, bool isFolder)
		{
			return AddNode(title, root_, isFolder);
		}

		public Node AddNode(string title, Node parent, bool isFolder)
		{
			return AddNode(title, parent, isFolder ? NodeTypeEnum.Folder : NodeTypeEnum.Normal, isFolder);
		}

		/// <summary>
		/// Adds a new node under parent and creates its sub-storage when it is a folder.
		/// </summary>
		public Node AddNode(string title, Node parent, NodeTypeEnum type, bool isFolder)
		{
			Node node = new Node(title);
			node.parent = parent;
			node.NodeType = type;
			node.Folder = isFolder;
			node.PhisicalName = node.MakePhisicalName(parent);
			if (isFolder)
				node.Wrapper = Factory.Instance.CreateWrapper(parent.Wrapper.CreateSubStorage(node.PhisicalName));
			else
				node.Wrapper = parent.Wrapper;
			parent.Nodes.Add(node);
			Common.Model.IsDirty = true;
			return node;
		}

		/// <summary>
		/// Adds the node stored under name in parent's storage; a folder's sub-storage is opened.
		/// Title, id and counts come later from its memento.
		/// </summary>
		public Node OpenNode(string name, Node parent, bool isFolder)
		{
			Node node = new Node(name);
			node.parent = parent;
			node.Folder = isFolder;
			node.NodeType = isFolder ? NodeTypeEnum.Folder : NodeTypeEnum.Normal;
			node.PhisicalName = name;
			if (isFolder)
				node.Wrapper = Factory.Instance.CreateWrapper(parent.Wrapper.OpenSubStorage(name));
			else
				node.Wrapper = parent.Wrapper;
			parent.Nodes.Add(node);
			return node;
		}

		public NodesCollection GetNodes(Node node)
		{
			return node.Nodes;
		}

		#region Properties
		/// <summary>
		/// Appends a Name/Value row to the node's property grid, creating the grid on first use.
		/// </summary>
		public Value AddProperty(string name, Node node, object data)
		{
			if (node.Property == null)
				node.Property = new Node();
			Node nodeProp = node.Property;
			GridValue grid = nodeProp.DataEntity as GridValue;
			if (grid == null)
			{
				grid = new GridValue(nodeProp);
				nodeProp.DataEntity = grid;
			}
			Column cName = grid.Columns[prColumnName];
			Column cValue = grid.Columns[prColumnValue];
			if (cName == null)
				cName = grid.AddColumn(prColumnName);
			if (cValue == null)
				cValue = grid.AddColumn(prColumnValue);

			Row row = grid.AddRow();
			grid.AddValue(cName, row, name, DataType.Text, StorageType.Internal);
			return grid.AddValue(cValue, row, data, DataType.Text, StorageType.Internal);
		}

		/// <summary>
		/// The value of the first property row with the name, or null.
		/// </summary>
		public Value GetProperty(string name, Node node)
		{
			if (node == null || node.Property == null)
				return null;
			GridValue grid = node.Property.DataEntity as GridValue;
			if (grid == null)
				return null;
			Column cName = grid.Columns[prColumnName];
			Column cValue = grid.Columns[prColumnValue];
			if (cName == null || cValue == null)
				return null;
			foreach (Row row in grid.Rows)
			{
				Value key = row[cName];
				if (key != null && key.Link == name)
					return row[cValue];
			}
			return null;
		}

		/// <summary>
		/// Writes the node's properties as XML to "NAME.properties" in its parent's storage.
		/// </summary>
		public void SaveProperty(Node node)
		{
			if (node.Property == null)
				return;
			MemoryStream ms = new MemoryStream();
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Node));
				serializer.Serialize(ms, node.Property);
				node.parent.Wrapper.SaveToStream(node.PhisicalName + ".properties", ms.ToArray());
			}
			finally
			{
				ms.Close();
			}
		}
		#endregion

		#region Types
		/// <summary>
		/// Writes the node's memento to "NAME.types" in its parent's storage: type byte (node type,
		/// high bit for external storage), value type byte, id, sub-item count, then the title in
		/// UTF-16 followed by two zero bytes and a flag word with the high bit set. This is the
		/// record that FastFormat1_2_1.GetTypes reads.
		/// </summary>
		public void SetTypes(Node node)
		{
			Node.Memento memento = node.GetMemento();
			byte[] title = new UnicodeEncoding().GetBytes(memento.Title == null ? string.Empty : memento.Title);
			// An empty title has no room for the tail GetTypes looks for, so only the fixed part
			// is written.
			byte[] record = new byte[title.Length == 0 ? 10 : 10 + title.Length + 6];
			record[0] = memento.Type;
			record[1] = memento.ValueType;
			Array.Copy(MyConvert.convertInt32ToBytes((uint)memento.ID), 0, record, 2, 4);
			Array.Copy(MyConvert.convertInt32ToBytes((uint)memento.SubItemsCount), 0, record, 6, 4);
			if (title.Length > 0)
			{
				Array.Copy(title, 0, record, 10, title.Length);
				Array.Copy(MyConvert.convertInt32ToBytes(0x80000000), 0, record, 10 + title.Length + 2, 4);
			}
			node.parent.Wrapper.SaveToStream(node.PhisicalName + ".types", record);
		}

		/// <summary>
		/// Recomputes the item counts of the whole tree: a leaf counts its sub-items, a folder the
		/// sub-items of its direct leaves.
		/// </summary>
		public void SetItemCount()
		{
			SetItemCount(root_);
		}

		private void SetItemCount(Node node)
		{
			if (node.IsFolder())
			{
				int itemCount = 0;
				foreach (Node item in node.Nodes)
				{
					if (!item.IsFolder())
						itemCount += item.SubItemsCount;
					SetItemCount(item);
				}
				node.ItemCount = itemCount;
			}
			else
				node.ItemCount = node.SubItemsCount;
		}
		#endregion

		/// <summary>
		/// Removes the nodes marked deleted below node, with their streams and storages. Each
		/// folder that lost a child is added to updatedNodes. Returns true when anything was
		/// removed.
		/// </summary>
		public bool ClearNode(Node node, ArrayList updatedNodes)
		{
			bool ret = false;
			NodesCollection deleted = new NodesCollection();
			foreach (Node child in node.Nodes)
			{
				if (child.Deleted)
					deleted.Add(child);
				else if (ClearNode(child, updatedNodes))
					ret = true;
			}
			foreach (Node child in deleted)
			{
				if (child.IsFolder())
				{
					CloseAll(child);
					node.Wrapper.Delete(child.PhisicalName);
				}
				else
				{
					foreach (string ext in new string[] { ".binary", ".grid" })
					{
						if (node.Wrapper.FileObjectsCollection.Find(child.PhisicalName + ext))
							node.Wrapper.Delete(child.PhisicalName + ext);
					}
				}
				foreach (string ext in new string[] { ".properties", ".types" })
				{
					if (node.Wrapper.FileObjectsCollection.Find(child.PhisicalName + ext))
						node.Wrapper.Delete(child.PhisicalName + ext);
				}
				node.Nodes.Remove(child);
				ret = true;
			}
			if (deleted.Count > 0 && node.parent != null && !updatedNodes.Contains(node))
				updatedNodes.Add(node);
			return ret;
		}

		/// <summary>
		/// Closes the storages of node and of every folder below it, innermost first.
		/// </summary>
		public void CloseAll(Node node)
		{
			foreach (Node child in node.Nodes)
			{
				if (child.IsFolder())
					CloseAll(child);
			}
			if (node.IsFolder() && node.Wrapper != null)
			{
				node.Wrapper.CloseStorage();
				node.Wrapper = null;
			}
			node.ExtStorage.Close();
		}
	}
}
