using System;
using System.IO;

namespace Model.Data.Storage.Factory
{
	/// <summary>
	/// Creates the items of one storage model: tree nodes (a folder, table or binary chosen by
	/// the meaning), table parts, property cells, bookmarks and the streams of binaries.
	/// </summary>
	public interface IComponentFactory
	{
		/// <summary>
		/// Creates a tree item under parent (under the root when parent is null). A Table meaning
		/// gives a Table, a Binary meaning a Binary, anything else a folder-like item.
		/// </summary>
		TreeItem CreateTreeNode(TreeItem parent, string title, Meaning meaning);

		PropertyCell CreatePropertyCell(string text);

		Column CreateColumn(Table table, PropertyCell cell, ColumnType columnType);

		Row CreateRow(Table table);

		/// <summary>
		/// Adds to row a cell of the given column holding a copy of value's data.
		/// </summary>
		Cell CreateCell(Row row, Column column, Cell value);

		/// <summary>
		/// Stream that replaces the binary's content with what is written; the content is
		/// stored when the stream is closed.
		/// </summary>
		Stream CreateBinaryWriteStream(Binary binary);

		Stream CreateBinaryReadStream(Binary binary, uint cashSize);

		Bookmark CreateBookmark(TreeItem node, Cell cell, string title);

		BookmarkProperty CreateBookmarkProperty(Bookmark bookmark);

		Attachment CreateAttachment(string fileName, string description);

		FactoryUtils Utils { get; }
	}
}
