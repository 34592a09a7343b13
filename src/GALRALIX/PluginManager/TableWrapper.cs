namespace GALRALIX.PluginManager
{
	using System;
	using System.Collections.Generic;
	using Model.Data;
	using Model.Data.Storage;
	using Tracer = Foundation.Diagnostics.Tracer;

	/// <summary>
	/// Table node as the plug-in sees it: the header is made from the column names given at
	/// creation, and each AddRow call appends one row of text cells.
	/// </summary>
	public class TableWrapper : INodeWrapper
	{
		private List<Column> columns_ = new List<Column>();

		public TableWrapper(IStorageModel model, TreeItem treeNode, FolderWrapper parent, string[] columnNames)
			: base(model, treeNode, parent)
		{
			this.callbacks_ = new TableCallbacks();
			this.InitCallbacks();
			this.Callbacks.AddRow = this.delegatesPool_.AddDelegate(new TableCallbacks.AddRowEventHandler(this.OnAddRow));

			Table table = this.treeNode_ as Table;
			foreach (string columnName in columnNames)
			{
				PropertyCell cell = this.currentModel_.Factory.CreatePropertyCell(columnName);
				this.columns_.Add(this.currentModel_.Factory.CreateColumn(table, cell, ColumnType.Normal));
			}
		}

		public TableCallbacks Callbacks
		{
			get { return this.callbacks_ as TableCallbacks; }
		}

		private int OnAddRow(IntPtr This, int count, IntPtr values)
		{
			try
			{
				string[] strings = ReadStrings(count, values);
				Row row = this.currentModel_.Factory.CreateRow(this.treeNode_ as Table);
				// Values beyond the header are dropped; missing ones leave their cells empty.
				for (int i = 0; i < strings.Length && i < this.columns_.Count; i++)
				{
					this.currentModel_.Factory.CreateCell(row, this.columns_[i], this.currentModel_.Factory.CreatePropertyCell(strings[i]));
				}
				return 1;
			}
			catch (Exception e)
			{
				Tracer.WriteLine("<OnAddRow> [ERROR]: %s", e.Message);
				return 0;
			}
		}
	}
}
