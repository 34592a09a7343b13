using System;
using System.IO;

using Model.Data.Storage.Factory;

namespace Model.Data.Storage.Firebird.Factory
{
	/// <summary>
	/// Creates the items of the main case storage; each one is stored in the case database as
	/// it is created.
	/// </summary>
	public class ComponentFactory : IComponentFactory
	{
		private StorageModel model_ = null;
		private FactoryUtils utils_ = new FactoryUtils();

		public void SetModel(StorageModel model)
		{
			model_ = model;
		}

		/// <summary>
		/// A Table meaning gives a table, a Binary, Map or File meaning a binary, any other a folder; a null
		/// parent means the root.
		/// </summary>
		public TreeItem CreateTreeNode(TreeItem parent, string title, Meaning meaning)
		{
			TreeItem owner = parent == null ? model_.Root : parent;
			TreeItem item;
			if (meaning == Meaning.Table)
			{
				int id = FirebirdCaseWrapper.InsertItem(model_, owner, title, meaning, Schema.KindTable, DataType.None, IconType.Grid);
				item = new Model.Data.Firebird.Table(model_, id, owner, title, meaning, IconType.Grid);
			}
			else if (meaning == Meaning.Binary || meaning == Meaning.Map || meaning == Meaning.File)
			{
				int id = FirebirdCaseWrapper.InsertItem(model_, owner, title, meaning, Schema.KindBinary, DataType.Binary, IconType.Binary);
				item = new Model.Data.Firebird.Binary(model_, id, owner, title, meaning, DataType.Binary, IconType.Binary);
			}
			else
			{
				IconType icon = meaning == Meaning.Device ? IconType.Phone : IconType.Folder;
				int id = FirebirdCaseWrapper.InsertItem(model_, owner, title, meaning, Schema.KindFolder, DataType.None, icon);
				item = new Model.Data.Firebird.TreeItem(model_, id, owner, title, meaning, icon);
			}
			owner.AddChild(item);
			return item;
		}

		public PropertyCell CreatePropertyCell(string text)
		{
			return new PropertyCell(text);
		}

		public Column CreateColumn(Table table, PropertyCell cell, ColumnType columnType)
		{
			return FirebirdCaseWrapper.AddColumn(model_, table, cell, columnType);
		}

		public Row CreateRow(Table table)
		{
			return FirebirdCaseWrapper.AddRow(model_, table);
		}

		public Cell CreateCell(Row row, Column column, Cell value)
		{
			return FirebirdCaseWrapper.AddCell(model_, row, column, value);
		}

		/// <summary>
		/// What is written replaces the binary's content when the stream is closed.
		/// </summary>
		public Stream CreateBinaryWriteStream(Binary binary)
		{
			return new BinaryWriteStream(binary as Model.Data.Firebird.Binary);
		}

		public Stream CreateBinaryReadStream(Binary binary, uint cashSize)
		{
			return binary.ToStream();
		}

		public Bookmark CreateBookmark(TreeItem node, Cell cell, string title)
		{
			return new Bookmark(model_.NextId(), node, cell, title);
		}

		public BookmarkProperty CreateBookmarkProperty(Bookmark bookmark)
		{
			return new Model.Data.Firebird.BookmarkProperty(model_, bookmark);
		}

		public Attachment CreateAttachment(string fileName, string description)
		{
			Attachment attachment = new Attachment(fileName, description);
			attachment.ID = model_.NextId();
			return attachment;
		}

		public FactoryUtils Utils
		{
			get { return utils_; }
		}

		/// <summary>
		/// Collects what is written and stores it in the binary on Close.
		/// </summary>
		private class BinaryWriteStream : MemoryStream
		{
			private Model.Data.Firebird.Binary binary_;
			private bool stored_ = false;

			public BinaryWriteStream(Model.Data.Firebird.Binary binary)
			{
				binary_ = binary;
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing && !stored_)
				{
					stored_ = true;
					binary_.SetData(ToArray());
				}
				base.Dispose(disposing);
			}
		}
	}
}
