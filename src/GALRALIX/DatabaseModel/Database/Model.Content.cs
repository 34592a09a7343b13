/*
 * Holds search options, a table of values tied to a database node, and case information that
 * refers to such a table. SearchSettings is a plain bag of options whose Clone gives the copy its
 * own hex pattern array. GridValue keeps columns and rows. Each value added to it is created
 * against the grid's node, named from its id, parented to its column and stored in its row. The
 * grid saves itself as XML into a ".grid" stream named after the node's physical name. CaseInfo
 * carries four hash strings and a grid, and only replacing the grid marks the shared model dirty.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using Foundation;

using GALRALIX.DatabaseModel.Storage;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Disk;

namespace GALRALIX.DatabaseModel.Database
{
	public class SearchSettings: ICloneable
	{
		string	fileMask_ = @"*.*";

		string	searchTextExpression_ = string.Empty;
		
		byte[]	searchHexExpression_;
		
		string	searchHexExpressionAsString_ = string.Empty;
		
		string	activeCodePage_ = string.Empty;
		
		string	activeLocale_ = string.Empty;
		
		bool	searchText_ = false;
		
		bool	searchHex_ = false;
		
		bool	matchCase_ = false;
		
		bool	wholeWord_ = false;
		
		bool	saveHistory_ = true;

		public SearchSettings()
		{
		}

		#region Properties

		public string FileMask {
			get {
				return fileMask_;
			}
			set {
				fileMask_ = value;
			}
		}
		
		public string SearchTextExpression {
			get {
				return searchTextExpression_;
			}
			set {
				searchTextExpression_ = value;
			}
		}

		public byte[] SearchHexExpression {
			get {
				return searchHexExpression_;
			}
			set {
				searchHexExpression_ = value;
			}
		}

		public string SearchHexExpressionAsString {
			get {
				return searchHexExpressionAsString_;
			}
			set {
				searchHexExpressionAsString_ = value;
			}
		}

		public string ActiveCodePage {
			get {
				return activeCodePage_;
			}
			set {
				activeCodePage_ = value;
			}
		}
		
		public string ActiveLocale {
			get {
				return activeLocale_;
			}
			set {
				activeLocale_ = value;
			}
		}
		
		public bool SearchText {
			get {
				return searchText_;
			}
			set {
				searchText_ = value;
			}
		}
		
		public bool SearchHex {
			get {
				return searchHex_;
			}
			set {
				searchHex_ = value;
			}
		}
		
		public bool MatchCase {
			get {
				return matchCase_;
			}
			set {
				matchCase_ = value;
			}
		}

		public bool WholeWord {
			get {
				return wholeWord_;
			}
			set {
				wholeWord_ = value;
			}
		}

		public bool SaveHistory {
			get {
				return saveHistory_;
			}
			set {
				saveHistory_ = value;
			}
		}
		#endregion
		
		
		public object Clone()
		{
			SearchSettings	s = new SearchSettings();
			
			s.saveHistory_ = this.saveHistory_;
			s.fileMask_ = this.fileMask_.Clone() as string;
			s.searchTextExpression_ = this.searchTextExpression_.Clone() as string;
			// The hex pattern may be null, so only an existing array is cloned; a null pattern
			// stays null in the copy.
			s.searchHexExpression_ = this.searchHexExpression_ != null ? this.searchHexExpression_.Clone() as byte[] : null;
			s.searchHexExpressionAsString_ = this.searchHexExpressionAsString_.Clone() as string;
			s.activeCodePage_ = this.activeCodePage_.Clone() as string;
			s.activeLocale_ = this.activeLocale_.Clone() as string;
			s.searchText_ = this.searchText_;
			s.searchHex_ = this.searchHex_;
			s.matchCase_ = this.matchCase_;
			s.wholeWord_ = this.wholeWord_;
			s.saveHistory_ = this.saveHistory_;
			
			return s;
		}

	}

	/// <summary>
	/// Rows get this grid as their parent when they are added or inserted, and each value added
	/// through AddValue gets its column as its parent.
	/// </summary>
	public class GridValue: DataEntity, ICloneable
	{
		Node				node;
		ColumnsCollection	columns = new ColumnsCollection();
		RowsCollection		rows = new RowsCollection();

		public GridValue(Node node)
		{
			rows.Inserted += new GALRALIX.DatabaseModel.Collections.RowsCollection.CollectionChange(rows_Inserted);

			this.node = node;
		}
		
		public GridValue()
		{
			rows.Inserted += new GALRALIX.DatabaseModel.Collections.RowsCollection.CollectionChange(rows_Inserted);
		}
		
		public ColumnsCollection Columns {
			get {
				return columns;
			}
		}

		public RowsCollection Rows {
			get {
				return rows;
			}
		}

		/// <summary>
		/// Kept out of the XML, so Save writes only columns and rows; a grid read back from XML has
		/// no node until one is assigned.
		/// </summary>
		[XmlIgnore]
		public Node	Node {
			get {
				return node;
			}
			set {
				node	= value;
			}
		}

		public Value GetValue(Column col, Row row)
		{
			return row[col];
		}

		/// <summary>
		/// Returns null when the row index yields no row; the column lookup is left to the row's
		/// indexer.
		/// </summary>
		public Value GetValue(Int32 col, Int32 row)
		{
			if (rows[row] == null)
				return null;

			return rows[row][col];
		}

		public Value AddValue(Int32 col, Int32 row, object data, DataType type)
		{
			return AddValue(col, row, data, type, StorageType.External);
		}

		public Value AddValue(Int32 col, Int32 row, object data, DataType type, StorageType storageType)
		{
			// Both indexes must resolve to an existing column and row, otherwise
			// ArgumentOutOfRangeException is thrown. The value is created against the grid's node
			// and named "." plus its id, so id 7 gives ".7". It is parented to the column so the
			// row can find it by column.
			if (Columns[col] != null && Rows[row] != null)
			{
				Value value = new Value(node);
				
				value.Name = "." + value.id.ToString();
				value.Type = type;
				value.StorageType = storageType;
				value.Data = data;
				value.parent = Columns[col];
				
				Rows[row].AddValue( value );
				
				return value;
			}

			throw new ArgumentOutOfRangeException("Out of grid range", "No such column or row in collection");
		}

		public Value AddValue(Column col, Row row, object data, DataType type)
		{
			return AddValue(col, row, data, type, StorageType.External);
		}
		
		public Value AddValue(Column col, Row row, object data, DataType type, StorageType storageType)
		{
			// Only the column is checked, by its title in this grid; the row is used as given.
			if (Columns[col.Title] != null)
			{
				Value value = new Value(node);
				
				value.Name = "." + value.id.ToString();
				value.Type = type;
				value.StorageType = storageType;
				value.Data = data;
				value.parent = col;
				
				row.AddValue( value );
				
				return value;
			}

			throw new ArgumentOutOfRangeException("Column", "No such column in collection");
		}
		
		public Value AddValue(Column col, Row row, object data)
		{
			return AddValue(col, row, data, DataType.Text);
		}

		public Value AddValue(Int32 col, Int32 row, object data)
		{
			return AddValue(col, row, data, DataType.Text);
		}

		public Row AddRow()
		{
			Row row = new Row();
			
			row.parent = this;
			
			this.Rows.Add(row);
			
			return row;
		}
		
		public Column AddColumn(string title)
		{
			Column col = new Column(title);
			
			Columns.Add(col);
			
			return col;
		}
		
		public void Save()
		{
			// Under EncryptedV2 the XML is built in memory and handed whole to SaveToStream, which
			// encrypts it into padded blocks. Other services serialize straight into the
			// encrypting write stream.
			if (Common.Service == global::Model.Data.ServiceEnum.EncryptedV2)
			{
				MemoryStream	ms = new MemoryStream();
				
				try {
					XmlSerializer ser = new XmlSerializer(typeof(GridValue));

					ser.Serialize(ms, this);
					
					node.Wrapper.SaveToStream(node.PhisicalName + ".grid", ms.ToArray());
				} finally {
					ms.Close();
					ms = null;
				}
			}
			else
			{
				// Starting from Stream.Null lets the finally block call Close even when
				// GetWriteStream throws before a real stream is assigned.
				Stream stream = Stream.Null;
				
				try {
					XmlSerializer ser = new XmlSerializer(typeof(GridValue));

					stream = node.Wrapper.GetWriteStream(node.PhisicalName + ".grid");
					ser.Serialize(stream, this);
				} finally {
					stream.Close();
					stream = null;
				}
			}
		}

		public void Clear()
		{
			Columns.Clear();
			Rows.Clear();
		}

		/// <summary>
		/// Each source row becomes a new row here. Each source cell is cloned and becomes the data
		/// of a new Text value in this grid's column at the same index, so this grid needs a column
		/// for every source column index. A null grid is ignored.
		/// </summary>
		public void Append(GridValue grid)
		{
			if (grid != null)
			{
				for (Int32 r = 0; r < grid.Rows.Count; r++)
				{
					Row	row = grid.Rows[r];
					
					Row	row1 = this.AddRow();
					
					for (Int32 c = 0; c < grid.Columns.Count; c++)
					{
						Value val = grid.GetValue(c, r);

						Value val1 = (Value)val.Clone();

						this.AddValue(this.Columns[c], row1, val1 , DataType.Text);
					}
				}
			}
		}
		
		public override string ToString()
		{
			return "GridValue";
		}
		
		/// <summary>
		/// Covers rows that enter the collection without going through AddRow, giving them this
		/// grid as parent.
		/// </summary>
		private void rows_Inserted(Int32 index, Row row)
		{
			row.parent = this;
		}

		/// <summary>
		/// Copy information from current object to the target
		/// </summary>
		/// <param name="grid">Target of copy operation</param>
		protected void CopyTo(ref GridValue grid)
		{
			// Columns and rows are cloned into the target, while the node is shared rather than
			// copied.
			foreach (Column col in columns)
				grid.Columns.Add(col.Clone() as Column);
			
			foreach (Row row in rows)
				grid.Rows.Add(row.Clone() as Row);
			
			grid.node = this.node;	
		}


		/// <summary>
		/// The base fields are copied first through the DataEntity view of the new grid, then the
		/// grid's own columns, rows and node.
		/// </summary>
		public override object Clone()
		{
			bool CopyDirty = Common.Model.IsDirty;
			
			GridValue	grid = new GridValue(node);
			DataEntity	dataentity = grid;

			base.CopyTo( ref dataentity);
			CopyTo(ref grid);
			
			return grid;
		}

	}

	public class CaseInfo: DataEntity
	{
		string	originalMD5;
		string	originalSHA1;

		string	originalExMD5;
		string	originalExSHA1;
		
		GridValue	gridValue;

		public CaseInfo()
		{
		}

		public GridValue GridValue {
			get {
				return gridValue;
			}
			set {
				gridValue = value;
				// Only replacing the grid marks the model dirty; the hash setters do not.
				Common.Model.IsDirty = true;
			}
		}

		public string OriginalMD5 {
			get {
				return originalMD5;
			}
			set {
				originalMD5 = value;
			}
		}

		public string OriginalSHA1 {
			get {
				return originalSHA1;
			}
			set {
				originalSHA1 = value;
			}
		}

		public string OriginalExMD5 {
			get {
				return originalExMD5;
			}
			set {
				originalExMD5 = value;
			}
		}

		public string OriginalExSHA1 {
			get {
				return originalExSHA1;
			}
			set {
				originalExSHA1 = value;
			}
		}

		public void Clear()
		{
			OriginalMD5 = null;
			OriginalSHA1 = null;
			OriginalExMD5 = null;
			OriginalExSHA1 = null;
			
			// The field is assigned directly, not through the property, so clearing does not set
			// the dirty flag.
			gridValue = null;
		}
	}
}
