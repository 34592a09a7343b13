// Stand-in for the columns of the commercial Elegant.Grid library (not served): a Column binds one
// property of the data source items (DataPropertyName) to a cell type and its styles; ColumnCollection
// holds a grid's columns in display order.
using System;
using System.ComponentModel;
using System.Data;
using Elegant.Auxilary;

namespace Elegant.Grid
{
	public enum ColumnAutoSizeMode
	{
		/// <summary>Columns keep their own widths.</summary>
		None,
		/// <summary>The visible columns share the grid's width by FillWeight.</summary>
		Fill,
		/// <summary>Same as Fill.</summary>
		FillControl
	}

	public class Column
	{
		private string headerText_;
		private int width_ = 100;
		private bool visible_ = true;
		private int minimumWidth_ = 5;

		public Column()
		{
			CellType = typeof(TextCell);
			CellStyles = new CellStyleCollection();
			FillWeight = 100f;
			AllowResizing = true;
			AllowSorting = true;
		}

		/// <summary>The grid the column belongs to (null while it is in none).</summary>
		public BoundGridControl GridControl { get; internal set; }

		/// <summary>Type of the cells, a Cell subclass (TextCell by default).</summary>
		public Type CellType { get; set; }

		/// <summary>The column's cell styles; the first one applies to its cells.</summary>
		public CellStyleCollection CellStyles { get; private set; }

		public string HeaderText
		{
			get { return headerText_; }
			set
			{
				headerText_ = value;
				if (GridControl != null)
					GridControl.Invalidate();
			}
		}

		public int Width
		{
			get { return width_; }
			set
			{
				int width = Math.Max(value, minimumWidth_);
				if (width == width_)
					return;
				width_ = width;
				if (GridControl != null)
					GridControl.OnColumnWidthChanged(this);
			}
		}

		public int MinimumWidth
		{
			get { return minimumWidth_; }
			set
			{
				minimumWidth_ = value;
				if (width_ < value)
					Width = value;
			}
		}

		public bool Visible
		{
			get { return visible_; }
			set
			{
				if (visible_ == value)
					return;
				visible_ = value;
				if (GridControl != null)
					GridControl.OnColumnVisibleChanged(this);
			}
		}

		/// <summary>Share of the width in the Fill modes.</summary>
		public float FillWeight { get; set; }

		public bool AllowResizing { get; set; }

		public bool AllowSorting { get; set; }

		/// <summary>Name of the property (for a DataTable, the column) the cells show.</summary>
		public string DataPropertyName { get; set; }

		public string MappingDisplayDataMember { get; set; }

		public string MappingValueDataMember { get; set; }

		/// <summary>
		/// The value of this column in a data source item: a DataRowView or DataRow is read by column name,
		/// any other object by property name. Null when the item has no such value.
		/// </summary>
		public object GetDataValue(object dataSourceItem)
		{
			if (dataSourceItem == null || string.IsNullOrEmpty(DataPropertyName))
				return null;
			DataRowView rowView = dataSourceItem as DataRowView;
			DataRow row = rowView != null ? rowView.Row : dataSourceItem as DataRow;
			if (row != null)
			{
				if (!row.Table.Columns.Contains(DataPropertyName))
					return null;
				return rowView != null ? rowView[DataPropertyName] : row[DataPropertyName];
			}
			PropertyDescriptor property = TypeDescriptor.GetProperties(dataSourceItem).Find(DataPropertyName, false);
			return property != null ? property.GetValue(dataSourceItem) : null;
		}

		/// <summary>Writes a value edited in the grid back into the data source item.</summary>
		internal void SetDataValue(object dataSourceItem, object value)
		{
			DataRowView rowView = dataSourceItem as DataRowView;
			DataRow row = rowView != null ? rowView.Row : dataSourceItem as DataRow;
			if (row != null)
			{
				row[DataPropertyName] = value;
				return;
			}
			PropertyDescriptor property = TypeDescriptor.GetProperties(dataSourceItem).Find(DataPropertyName, false);
			if (property != null && !property.IsReadOnly)
				property.SetValue(dataSourceItem, value);
		}

		public override string ToString()
		{
			return headerText_ ?? DataPropertyName ?? base.ToString();
		}
	}

	public class ColumnCollection : CollectionWithEvents
	{
		private readonly BoundGridControl grid_;

		internal ColumnCollection(BoundGridControl grid)
		{
			grid_ = grid;
		}

		public Column this[int index]
		{
			get { return (Column)List[index]; }
		}

		public int Add(Column column)
		{
			return List.Add(column);
		}

		public void AddRange(Column[] columns)
		{
			foreach (Column column in columns)
				List.Add(column);
		}

		public void Insert(int index, Column column)
		{
			List.Insert(index, column);
		}

		public void Remove(Column column)
		{
			List.Remove(column);
		}

		public int IndexOf(Column column)
		{
			return List.IndexOf(column);
		}

		/// <summary>The first column bound to the given property, or null.</summary>
		public Column FindByDataPropertyName(string dataPropertyName)
		{
			foreach (Column column in List)
				if (string.Equals(column.DataPropertyName, dataPropertyName))
					return column;
			return null;
		}

		protected override void OnInsert(int index, object value)
		{
			((Column)value).GridControl = grid_;
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			((Column)value).GridControl = null;
			base.OnRemoveComplete(index, value);
		}

		protected override void OnClear()
		{
			foreach (Column column in List)
				column.GridControl = null;
		}
	}
}
