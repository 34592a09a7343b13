using System;
using System.Collections.Generic;

namespace Model.Data.Firebird
{
	/// <summary>
	/// Row of a table of the main case storage with its cells in column order.
	/// </summary>
	public class Row : Model.Data.Row
	{
		private int id_;

		public Row(Model.Data.Table table, int id, CheckState checkState)
		{
			parent_ = table;
			id_ = id;
			checkState_ = checkState;
		}

		public int ID
		{
			get { return id_; }
		}

		public override void AddCell(Model.Data.Cell cell)
		{
			cells_.Add(cell);
		}

		public override Model.Data.Cell ItemAt(int index)
		{
			return cells_[index];
		}

		public override void Commit()
		{
		}

		public override int SubItemsCount
		{
			get { return cells_.Count; }
		}

		public override bool CanFetchMore()
		{
			return false;
		}

		public override void FetchMore(out AbstractItemModel model)
		{
			model = null;
			throw new NotSupportedException("All cells are loaded.");
		}

		protected override IEnumerator<Model.Data.Cell> GetCustomEnumerator()
		{
			return cells_.GetEnumerator();
		}
	}
}
