using System.Collections.Generic;

namespace Model.Data.Sorter
{
	/// <summary>
	/// One sorter category with the items sorted into it.
	/// </summary>
	public class Category
	{
		private CategoryType categoryType_;
		private string name_;
		private List<NodeLink> nodes_ = new List<NodeLink>();

		public Category(CategoryType categoryType, string name)
		{
			categoryType_ = categoryType;
			name_ = name;
		}

		public CategoryType CategoryType
		{
			get { return categoryType_; }
		}

		public string Name
		{
			get { return name_; }
			set { name_ = value; }
		}

		public List<NodeLink> Nodes
		{
			get { return nodes_; }
		}

		public int CountNodes
		{
			get { return nodes_.Count; }
		}
	}
}
