using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// A row of a grid: one value per column, in column order.
	/// </summary>
	public class Row : ICloneable
	{
		private List<Value> values_ = new List<Value>();
		private Settings settings_ = new Settings();

		/// <summary>
		/// The grid of the row.
		/// </summary>
		[XmlIgnore]
		public object parent;

		public List<Value> Values
		{
			get { return values_; }
		}

		[XmlIgnore]
		public Settings Settings
		{
			get { return settings_; }
			set { settings_ = value; }
		}

		public Value this[int index]
		{
			get
			{
				if (index < 0 || index >= values_.Count)
					return null;
				return values_[index];
			}
		}

		/// <summary>
		/// The value added for the column, or, in a row read back from XML, the value at the
		/// column's position in the grid.
		/// </summary>
		public Value this[Column column]
		{
			get
			{
				foreach (Value value in values_)
				{
					if (value.parent == column)
						return value;
				}
				GridValue grid = parent as GridValue;
				if (grid != null)
					return this[grid.Columns.IndexOf(column)];
				return null;
			}
		}

		public void AddValue(Value value)
		{
			values_.Add(value);
		}

		public object Clone()
		{
			Row row = new Row();
			foreach (Value value in values_)
			{
				Value copy = (Value)value.Clone();
				row.values_.Add(copy);
			}
			row.settings_ = settings_;
			return row;
		}
	}
}
