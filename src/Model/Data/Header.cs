using System;
using System.Collections;
using System.Collections.Generic;

namespace Model.Data
{
	/// <summary>
	/// The columns of a table, in display order.
	/// </summary>
	public class Header : AbstractItemModel, IEnumerable<Column>, IEnumerable
	{
		protected List<Column> columns_ = new List<Column>();

		public Header(Table table)
			: base(table, Meaning.Undefined, ModelType.Header, DataType.None)
		{
		}

		public virtual void AddColumn(Column column)
		{
			columns_.Add(column);
		}

		public virtual Column ItemAt(int index)
		{
			return columns_[index];
		}

		public virtual int IndexOf(Column column)
		{
			return columns_.IndexOf(column);
		}

		public override int SubItemsCount
		{
			get { return columns_.Count; }
		}

		public override bool CanFetchMore()
		{
			return false;
		}

		public override void FetchMore(out AbstractItemModel model)
		{
			model = null;
			throw new NotSupportedException("Header has no more columns to fetch.");
		}

		public IEnumerator<Column> GetEnumerator()
		{
			return columns_.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return columns_.GetEnumerator();
		}
	}
}
