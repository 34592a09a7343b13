using System;
using System.Collections.Generic;
using System.Text;

namespace Model.Data
{
	/// <summary>
	/// Name and place of a tree item: its own title and the chain of parent paths above it.
	/// FullBaseName is the item's own title; FullName joins the titles from the root down.
	/// </summary>
	public class TreePath
	{
		public delegate void SetNameEventHandler(string name);
		public event SetNameEventHandler SetName;

		public const char Separator = '\\';

		private int id_;
		private string name_;
		private TreePath parent_ = null;

		public TreePath(int id, string name)
		{
			id_ = id;
			name_ = name == null ? string.Empty : name;
		}

		public void AddParent(TreePath parent)
		{
			parent_ = parent;
		}

		public int ID
		{
			get { return id_; }
			set { id_ = value; }
		}

		public TreePath ParentPath
		{
			get { return parent_; }
		}

		/// <summary>
		/// The item's own title. Setting it tells the owner through SetName so it can store the
		/// new title.
		/// </summary>
		public string FullBaseName
		{
			get { return name_; }
			set
			{
				name_ = value == null ? string.Empty : value;
				if (SetName != null)
				{
					SetName(name_);
				}
			}
		}

		/// <summary>
		/// Titles from the topmost parent down to this item, joined with the separator; the
		/// untitled root is left out.
		/// </summary>
		public string FullName
		{
			get
			{
				List<string> names = new List<string>();
				for (TreePath path = this; path != null; path = path.parent_)
				{
					if (path.name_.Length > 0)
					{
						names.Insert(0, path.name_);
					}
				}
				return string.Join(Separator.ToString(), names.ToArray());
			}
		}

		public override string ToString()
		{
			return FullName;
		}
	}
}
