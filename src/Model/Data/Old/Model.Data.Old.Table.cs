namespace Model.Data.Old
{
	using System;
	using System.Collections.Generic;

	using GALRALIX.DatabaseModel.Database;
	using Model.Data.Storage.Old;

	/// <summary>
	/// Table item over a grid node of the old database: the grid's columns make the header and
	/// each grid row a row of cells. The old format is read-only, so rows are not added.
	/// </summary>
	public class Table : Model.Data.Table
	{
		private static readonly Random random_ = new Random();
		private StorageModel model_;
		private Node node_;
		private Header header_ = null;
		private List<AbstractItemModel> rows_ = null;

		public Table(StorageModel model, Node node, Model.Data.TreeItem parent, string title)
			: base(parent)
		{
			model_ = model;
			node_ = node;
			lock (random_)
				id_ = random_.Next();
			icon_ = IconType.Grid;
			treePath_ = new TreePath(id_, title);
			if (parent != null)
			{
				treePath_.AddParent(parent.GetPath());
			}
		}

		public Node Node
		{
			get { return node_; }
		}

		private GridValue Grid
		{
			get { return node_.DataEntity as GridValue; }
		}

		public override Header Header
		{
			get
			{
				if (header_ == null)
				{
					header_ = new Header(this);
					if (Grid != null)
					{
						foreach (GALRALIX.DatabaseModel.Database.Column column in Grid.Columns)
						{
							header_.AddColumn(new Model.Data.Column(header_, new PropertyCell(column.Title), ColumnType.Normal));
						}
					}
				}
				return header_;
			}
		}

		private List<AbstractItemModel> Rows
		{
			get
			{
				if (rows_ == null)
				{
					rows_ = new List<AbstractItemModel>();
					if (Grid != null)
					{
						foreach (GALRALIX.DatabaseModel.Database.Row row in Grid.Rows)
						{
							rows_.Add(new Row(Grid, row));
						}
					}
				}
				return rows_;
			}
		}

		public override Model.Data.Row ItemAt(int index)
		{
			return (Model.Data.Row)Rows[index];
		}

		public override int SubItemsCount
		{
			get { return Grid != null ? Grid.Rows.Count : 0; }
		}

		public override bool HasChildren()
		{
			return SubItemsCount > 0;
		}

		public override void AddChild(AbstractItemModel child)
		{
			throw new NotSupportedException();
		}

		public override void RemoveChild(AbstractItemModel child)
		{
			throw new NotSupportedException();
		}

		public override AbstractItemModel ExpandPath(TreePath path)
		{
			throw new NotSupportedException();
		}

		public override void Commit()
		{
		}

		public override bool CanFetchMore()
		{
			return false;
		}

		public override void FetchMore(out AbstractItemModel model)
		{
			model = null;
			throw new NotSupportedException("All rows are loaded.");
		}

		public override Model.Data.Properties Properties
		{
			get
			{
				if (properties_ == null)
				{
					properties_ = new Properties(node_);
				}
				return properties_;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		protected override IEnumerator<AbstractItemModel> GetCustomEnumerator()
		{
			return Rows.GetEnumerator();
		}
	}
}
