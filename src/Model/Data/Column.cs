using System;

namespace Model.Data
{
	/// <summary>
	/// One column of a table header: its title cell, its kind and its width.
	/// </summary>
	public class Column : AbstractItemModel
	{
		protected PropertyCell cell_;
		protected ColumnType columnType_;
		protected int width_;

		public Column(Header header, PropertyCell cell, ColumnType columnType)
			: base(header, Meaning.Column, ModelType.Column, cell != null ? cell.DataType : DataType.Text)
		{
			cell_ = cell;
			columnType_ = columnType;
		}

		public virtual PropertyCell Cell
		{
			get { return cell_; }
		}

		public virtual ColumnType ColumnType
		{
			get { return columnType_; }
		}

		public virtual int Width
		{
			get { return width_; }
			set { width_ = value; }
		}

		public override int SubItemsCount
		{
			get { return 0; }
		}

		public override bool CanFetchMore()
		{
			return false;
		}

		public override void FetchMore(out AbstractItemModel model)
		{
			model = null;
			throw new NotSupportedException("Column does not have any children.");
		}

		public override string ToString()
		{
			return cell_ != null ? cell_.ToString() : string.Empty;
		}
	}
}
