namespace Model.Data.Old
{
	using System;
	using System.Collections.Generic;

	using GALRALIX.DatabaseModel.Database;

	/// <summary>
	/// Row of an old-database grid: one cell per grid column, in column order.
	/// </summary>
	public class Row : Model.Data.Row
	{
		public Row(GridValue grid, GALRALIX.DatabaseModel.Database.Row row)
		{
			foreach (GALRALIX.DatabaseModel.Database.Column column in grid.Columns)
			{
				cells_.Add(Cell.FromValue(row[column]));
			}
		}

		public override void AddCell(Model.Data.Cell cell)
		{
			throw new NotSupportedException();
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
			throw new NotSupportedException("Row does not have any children.");
		}

		protected override IEnumerator<Model.Data.Cell> GetCustomEnumerator()
		{
			return cells_.GetEnumerator();
		}
	}
}
