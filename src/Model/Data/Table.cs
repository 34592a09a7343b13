using System;

namespace Model.Data
{
	/// <summary>
	/// Tree item that holds a grid: a header of columns and rows of cells. Enumerating a table
	/// yields its rows.
	/// </summary>
	public abstract class Table : TreeItem
	{
		public Table(TreeItem parent)
			: base(parent, Meaning.Table, DataType.None)
		{
		}

		public abstract Header Header { get; }

		/// <summary>
		/// Key of the table in its storage; the digital sign of the grid is kept under it.
		/// </summary>
		public virtual int TableID
		{
			get { return id_; }
		}

		public abstract Row ItemAt(int index);
	}
}
