using System;
using System.Xml.Serialization;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Storage;

namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// A node of the case tree, of the view's image tree or of a property set. A node of the case
	/// tree keeps the storage it lives in (Wrapper), its name there (PhisicalName) and its
	/// properties (Property); these are not part of its XML.
	/// </summary>
	public class Node
	{
		/// <summary>
		/// The ".types" record of a node: its title, id, sub-item count and kinds.
		/// </summary>
		public class Memento
		{
			public string Title;
			public int ID;
			public int SubItemsCount;
			public byte Type;
			public byte ValueType;

			/// <summary>
			/// The high bit of the type byte marks a leaf whose data is stored externally.
			/// </summary>
			public StorageType StorageType
			{
				get { return (Type & 0x80) == 0x80 ? StorageType.External : StorageType.Internal; }
			}
		}

		private const int MaxPhisicalName = 20;
		private static int nextId_ = 1;

		public int id;
		[XmlIgnore]
		public Node parent;

		private string title_ = string.Empty;
		private NodesCollection nodes_ = new NodesCollection();
		private DataEntity dataEntity_;
		private NodeTypeEnum nodeType_ = NodeTypeEnum.Normal;
		private Settings settings_ = new Settings();
		private Node property_;
		private IWrapper wrapper_;
		private ExternalStorage extStorage_;
		private string phisicalName_ = string.Empty;
		private bool folder_ = false;
		private bool deleted_ = false;
		private int subItemsCount_ = 0;
		private int itemCount_ = 0;

		public Node()
		{
			id = NextId();
		}

		public Node(string title) : this()
		{
			title_ = title;
		}

		private static int NextId()
		{
			lock (typeof(Node))
			{
				return nextId_++;
			}
		}

		public string Title
		{
			get { return title_; }
			set { title_ = value; }
		}

		public NodesCollection Nodes
		{
			get { return nodes_; }
		}

		public DataEntity DataEntity
		{
			get { return dataEntity_; }
			set { dataEntity_ = value; }
		}

		public NodeTypeEnum NodeType
		{
			get { return nodeType_; }
			set { nodeType_ = value; }
		}

		[XmlIgnore]
		public Settings Settings
		{
			get { return settings_; }
			set { settings_ = value; }
		}

		/// <summary>
		/// The node's properties: a node whose data is a Name/Value grid.
		/// </summary>
		[XmlIgnore]
		public Node Property
		{
			get { return property_; }
			set { property_ = value; }
		}

		/// <summary>
		/// The storage of a folder, or the storage of the folder a leaf is in.
		/// </summary>
		[XmlIgnore]
		public IWrapper Wrapper
		{
			get { return wrapper_; }
			set { wrapper_ = value; }
		}

		[XmlIgnore]
		public ExternalStorage ExtStorage
		{
			get
			{
				if (extStorage_ == null)
					extStorage_ = new ExternalStorage();
				return extStorage_;
			}
		}

		[XmlIgnore]
		public string PhisicalName
		{
			get { return phisicalName_; }
			set { phisicalName_ = value; }
		}

		[XmlIgnore]
		public bool Folder
		{
			get { return folder_; }
			set { folder_ = value; }
		}

		[XmlIgnore]
		public bool Deleted
		{
			get { return deleted_; }
			set { deleted_ = value; }
		}

		/// <summary>
		/// Rows of a grid node; for other nodes the count stored in the memento.
		/// </summary>
		[XmlIgnore]
		public int SubItemsCount
		{
			get
			{
				GridValue grid = dataEntity_ as GridValue;
				if (grid != null)
					return grid.Rows.Count;
				return subItemsCount_;
			}
			set { subItemsCount_ = value; }
		}

		[XmlIgnore]
		public int ItemCount
		{
			get { return itemCount_; }
			set { itemCount_ = value; }
		}

		/// <summary>
		/// A folder has a storage of its own. The root of a tree is always a folder.
		/// </summary>
		public bool IsFolder()
		{
			return folder_ || parent == null;
		}

		/// <summary>
		/// Takes title, id, count and node type from the memento. A missing or empty memento
		/// changes nothing.
		/// </summary>
		public void SetMemento(Memento memento)
		{
			if (memento == null || memento.Title == null)
				return;
			title_ = memento.Title;
			id = memento.ID;
			subItemsCount_ = memento.SubItemsCount;
			nodeType_ = (NodeTypeEnum)(memento.Type & 0x7F);
			lock (typeof(Node))
			{
				if (id >= nextId_)
					nextId_ = id + 1;
			}
		}

		public Memento GetMemento()
		{
			Memento memento = new Memento();
			memento.Title = title_;
			memento.ID = id;
			memento.SubItemsCount = SubItemsCount;
			memento.Type = (byte)nodeType_;
			Value value = dataEntity_ as Value;
			if (value != null)
			{
				memento.ValueType = (byte)value.Type;
				if (value.StorageType == StorageType.External && !IsFolder())
					memento.Type |= 0x80;
			}
			return memento;
		}

		/// <summary>
		/// The name of the node in its parent's storage: the title in capitals when it is short
		/// and plain enough for a compound-file element and not taken by a sibling, otherwise a
		/// name made from the id.
		/// </summary>
		public string MakePhisicalName(Node parent)
		{
			string name = title_ == null ? string.Empty : title_.ToUpper();
			bool plain = name.Length > 0 && name.Length <= MaxPhisicalName;
			foreach (char c in name)
			{
				if (!(char.IsLetterOrDigit(c) && c < 128) && c != ' ' && c != '_' && c != '-')
					plain = false;
			}
			if (plain && parent != null)
			{
				foreach (Node sibling in parent.Nodes)
				{
					if (sibling != this && string.Compare(sibling.PhisicalName, name, StringComparison.OrdinalIgnoreCase) == 0)
						plain = false;
				}
			}
			return plain ? name : "N" + id.ToString("X8");
		}

		public override string ToString()
		{
			return title_;
		}
	}
}
