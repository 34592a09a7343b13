using System;
using System.IO;
using Model.Data.Storage.Factory;

namespace Model.Data.Storage.Link2.Factory
{
	/// <summary>
	/// Factory of a Link2 workspace. A workspace keeps records, not a case tree, so only free
	/// property cells can be made; asking for tree items, grids, binaries, bookmarks or
	/// attachments is an error.
	/// </summary>
	public class ComponentFactory : IComponentFactory
	{
		private FactoryUtils utils_ = new FactoryUtils();

		private static NotSupportedException NoTree()
		{
			return new NotSupportedException("A Link2 workspace holds no case tree.");
		}

		public TreeItem CreateTreeNode(TreeItem parent, string title, Meaning meaning)
		{
			throw NoTree();
		}

		public PropertyCell CreatePropertyCell(string text)
		{
			return new PropertyCell(text);
		}

		public Column CreateColumn(Table table, PropertyCell cell, ColumnType columnType)
		{
			throw NoTree();
		}

		public Row CreateRow(Table table)
		{
			throw NoTree();
		}

		public Cell CreateCell(Row row, Column column, Cell value)
		{
			throw NoTree();
		}

		public Stream CreateBinaryWriteStream(Binary binary)
		{
			throw NoTree();
		}

		public Stream CreateBinaryReadStream(Binary binary, uint cashSize)
		{
			throw NoTree();
		}

		public Bookmark CreateBookmark(TreeItem node, Cell cell, string title)
		{
			throw NoTree();
		}

		public BookmarkProperty CreateBookmarkProperty(Bookmark bookmark)
		{
			throw NoTree();
		}

		public Attachment CreateAttachment(string fileName, string description)
		{
			throw NoTree();
		}

		public FactoryUtils Utils
		{
			get { return utils_; }
		}
	}
}
