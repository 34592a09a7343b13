using System;
using System.IO;
using Model.Data.Storage.Factory;

namespace Model.Data.Storage.Old.Factory
{
	/// <summary>
	/// Factory of the old (read-only) case format: only the in-memory parts (property cells,
	/// bookmarks) can be created; items and streams that would change the file are refused.
	/// </summary>
	public class ComponentFactory : IComponentFactory
	{
		private StorageModel model_ = null;
		private FactoryUtils utils_ = new FactoryUtils();
		private int nextBookmarkId_ = 1;

		public void SetModel(StorageModel model)
		{
			model_ = model;
		}

		public TreeItem CreateTreeNode(TreeItem parent, string title, Meaning meaning)
		{
			throw new NotSupportedException();
		}

		public PropertyCell CreatePropertyCell(string text)
		{
			return new PropertyCell(text);
		}

		public Column CreateColumn(Table table, PropertyCell cell, ColumnType columnType)
		{
			throw new NotSupportedException();
		}

		public Row CreateRow(Table table)
		{
			throw new NotSupportedException();
		}

		public Cell CreateCell(Row row, Column column, Cell value)
		{
			throw new NotSupportedException();
		}

		public Stream CreateBinaryWriteStream(Binary binary)
		{
			throw new NotSupportedException();
		}

		public Stream CreateBinaryReadStream(Binary binary, uint cashSize)
		{
			return binary.ToStream();
		}

		public Bookmark CreateBookmark(TreeItem node, Cell cell, string title)
		{
			return new Bookmark(nextBookmarkId_++, node, cell, title);
		}

		public BookmarkProperty CreateBookmarkProperty(Bookmark bookmark)
		{
			return new Model.Data.Old.BookmarkProperty(bookmark);
		}

		public Attachment CreateAttachment(string fileName, string description)
		{
			return new Attachment(fileName, description);
		}

		public FactoryUtils Utils
		{
			get { return utils_; }
		}
	}
}
