using System;
using System.Collections;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.DatabaseModel.Collections
{
	/// <summary>
	/// Rows of a grid. Inserted fires for every row added, including rows added while the grid is
	/// deserialized. An index with no row gives null.
	/// </summary>
	public class RowsCollection : CollectionBase
	{
		public delegate void CollectionChange(Int32 index, Row row);

		public event CollectionChange Inserted;

		public Row this[int index]
		{
			get
			{
				if (index < 0 || index >= List.Count)
					return null;
				return (Row)List[index];
			}
		}

		public int Add(Row row)
		{
			return List.Add(row);
		}

		public int IndexOf(Row row)
		{
			return List.IndexOf(row);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			if (Inserted != null)
				Inserted(index, (Row)value);
		}
	}
}
