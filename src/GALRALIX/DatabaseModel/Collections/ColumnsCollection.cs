using System.Collections;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.DatabaseModel.Collections
{
	/// <summary>
	/// Columns of a grid. Looking a column up by an index or title that is not there gives null.
	/// </summary>
	public class ColumnsCollection : CollectionBase
	{
		public Column this[int index]
		{
			get
			{
				if (index < 0 || index >= List.Count)
					return null;
				return (Column)List[index];
			}
		}

		public Column this[string title]
		{
			get
			{
				foreach (Column column in List)
				{
					if (column.Title == title)
						return column;
				}
				return null;
			}
		}

		public int Add(Column column)
		{
			return List.Add(column);
		}

		public int IndexOf(Column column)
		{
			return List.IndexOf(column);
		}
	}
}
