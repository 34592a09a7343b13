using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

using FirebirdSql.Data.FirebirdClient;

using Model.Data;
using Model.Data.Sorter;

namespace Model.Data.Storage.Firebird
{
	/// <summary>
	/// The SQL of the main case storage. Every value goes in as a parameter; column names come
	/// only from the constants below.
	/// </summary>
	public static class FirebirdCaseWrapper
	{
		internal const string ItemTitle = "TITLE";
		internal const string ItemIcon = "ICON";
		internal const string ItemCheckState = "CHECK_STATE";
		internal const string ItemPluginId = "PLUGIN_ID";

		private const string SelectItems =
			"SELECT ID, PARENT_ID, TITLE, MEANING, DATA_TYPE, ICON, CHECK_STATE, KIND, PLUGIN_ID, MD5, SHA1 FROM ITEMS ORDER BY POS, ID";

		#region Tree

		/// <summary>
		/// Stores the root item of a new case.
		/// </summary>
		internal static void InsertRoot(FbConnection connection, FbTransaction transaction)
		{
			using (FbCommand command = new FbCommand(
				"INSERT INTO ITEMS (ID, PARENT_ID, POS, KIND, TITLE, MEANING, DATA_TYPE, ICON, CHECK_STATE) " +
				"VALUES (NEXT VALUE FOR GEN_MAIN, NULL, 0, @p0, @p1, @p2, @p3, @p4, @p5)", connection, transaction))
			{
				command.Parameters.AddWithValue("@p0", Schema.KindFolder);
				command.Parameters.AddWithValue("@p1", string.Empty);
				command.Parameters.AddWithValue("@p2", (int)Meaning.Root);
				command.Parameters.AddWithValue("@p3", (int)DataType.None);
				command.Parameters.AddWithValue("@p4", (int)IconType.None);
				command.Parameters.AddWithValue("@p5", (short)CheckState.Unchecked);
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Builds the whole tree of the open case; tables and binaries are built without their
		/// rows and data.
		/// </summary>
		internal static Model.Data.TreeItem LoadTree(StorageModel model)
		{
			List<object[]> rows = model.Query(SelectItems);
			Dictionary<int, List<object[]>> byParent = new Dictionary<int, List<object[]>>();
			object[] rootRow = null;
			foreach (object[] row in rows)
			{
				if (row[1] == null)
				{
					if (rootRow == null)
					{
						rootRow = row;
					}
					continue;
				}
				int parentId = Convert.ToInt32(row[1]);
				List<object[]> list;
				if (!byParent.TryGetValue(parentId, out list))
				{
					list = new List<object[]>();
					byParent.Add(parentId, list);
				}
				list.Add(row);
			}
			if (rootRow == null)
			{
				throw new InvalidDataException("The case has no root item.");
			}
			Model.Data.TreeItem root = CreateItem(model, rootRow, null);
			AddChildren(model, root as Model.Data.Firebird.TreeItem, byParent);
			return root;
		}

		private static void AddChildren(StorageModel model, Model.Data.Firebird.TreeItem parent, Dictionary<int, List<object[]>> byParent)
		{
			List<object[]> rows;
			if (parent == null || !byParent.TryGetValue(parent.ID, out rows))
			{
				return;
			}
			foreach (object[] row in rows)
			{
				Model.Data.TreeItem item = CreateItem(model, row, parent);
				parent.Children.Add(item);
				AddChildren(model, item as Model.Data.Firebird.TreeItem, byParent);
			}
		}

		private static Model.Data.TreeItem CreateItem(StorageModel model, object[] row, Model.Data.TreeItem parent)
		{
			int id = Convert.ToInt32(row[0]);
			string title = row[2] as string ?? string.Empty;
			Meaning meaning = (Meaning)Convert.ToInt32(row[3]);
			DataType dataType = (DataType)Convert.ToInt32(row[4]);
			IconType icon = (IconType)Convert.ToInt32(row[5]);
			CheckState checkState = (CheckState)Convert.ToInt32(row[6]);
			short kind = Convert.ToInt16(row[7]);
			InternalInfo internalInfo = row[8] == null ? null : new InternalInfo(Convert.ToInt32(row[8]));
			Hashes hashes = row[9] == null && row[10] == null ? null : new Hashes(row[9] as string, row[10] as string);

			if (kind == Schema.KindTable)
			{
				Model.Data.Firebird.Table table = new Model.Data.Firebird.Table(model, id, parent, title, meaning, icon);
				table.SetLoaded(checkState, internalInfo, hashes);
				return table;
			}
			if (kind == Schema.KindBinary)
			{
				Model.Data.Firebird.Binary binary = new Model.Data.Firebird.Binary(model, id, parent, title, meaning, dataType, icon);
				binary.SetLoaded(checkState, internalInfo, hashes);
				return binary;
			}
			Model.Data.Firebird.TreeItem folder = new Model.Data.Firebird.TreeItem(model, id, parent, title, meaning, icon);
			folder.SetLoaded(checkState, internalInfo, hashes);
			return folder;
		}

		/// <summary>
		/// Stores a new item as the last child of parent and returns its key.
		/// </summary>
		internal static int InsertItem(StorageModel model, Model.Data.TreeItem parent, string title, Meaning meaning,
			short kind, DataType dataType, IconType icon)
		{
			int id = model.NextId();
			model.Execute(
				"INSERT INTO ITEMS (ID, PARENT_ID, POS, KIND, TITLE, MEANING, DATA_TYPE, ICON, CHECK_STATE) " +
				"VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
				id, parent.ID, parent.SubItemsCount, kind, title ?? string.Empty, (int)meaning, (int)dataType, (int)icon,
				(short)CheckState.Unchecked);
			model.Changed(true);
			return id;
		}

		/// <summary>
		/// Writes one column of an item's row (column is one of the Item* constants). The
		/// unstored root of a closed model is skipped.
		/// </summary>
		internal static void UpdateItem(StorageModel model, int id, string column, object value)
		{
			if (id < 0 || !model.IsOpen)
			{
				return;
			}
			model.Execute("UPDATE ITEMS SET " + column + " = @p0 WHERE ID = @p1", value, id);
			model.Changed(column == ItemTitle);
		}

		internal static void UpdateHashes(StorageModel model, int id, Hashes hashes)
		{
			if (id < 0 || !model.IsOpen)
			{
				return;
			}
			model.Execute("UPDATE ITEMS SET MD5 = @p0, SHA1 = @p1 WHERE ID = @p2",
				hashes == null ? null : hashes.MD5, hashes == null ? null : hashes.SHA1, id);
			model.Changed(false);
		}

		/// <summary>
		/// Deletes item with its subtree: grids, properties, bookmarks and the items themselves.
		/// </summary>
		internal static void DeleteItem(StorageModel model, Model.Data.TreeItem item)
		{
			if (item is Model.Data.Firebird.TreeItem)
			{
				foreach (Model.Data.TreeItem child in new List<Model.Data.TreeItem>((item as Model.Data.Firebird.TreeItem).Children))
				{
					DeleteItem(model, child);
				}
			}
			if (item is Model.Data.Table)
			{
				model.Execute("DELETE FROM CELLS WHERE ROW_ID IN (SELECT ID FROM TABLE_ROWS WHERE TABLE_ID = @p0)", item.ID);
				model.Execute("DELETE FROM TABLE_ROWS WHERE TABLE_ID = @p0", item.ID);
				model.Execute("DELETE FROM COLUMNS WHERE TABLE_ID = @p0", item.ID);
			}
			model.Execute("DELETE FROM PROPERTIES WHERE ITEM_ID = @p0", item.ID);
			model.Execute("DELETE FROM BOOKMARK_PROPERTIES WHERE BOOKMARK_ID IN (SELECT ID FROM BOOKMARKS WHERE ITEM_ID = @p0)", item.ID);
			model.Execute("DELETE FROM BOOKMARKS WHERE ITEM_ID = @p0", item.ID);
			model.Execute("DELETE FROM ITEMS WHERE ID = @p0", item.ID);
		}

		/// <summary>
		/// Significant items (table rows and binaries) in the subtree of root.
		/// </summary>
		public static int GetSignificantSubItemsCount(StorageModel model, Model.Data.TreeItem root)
		{
			if (root == null)
			{
				return 0;
			}
			if (root is Model.Data.Table)
			{
				return root.SubItemsCount;
			}
			if (root is Model.Data.Binary)
			{
				return 1;
			}
			int count = 0;
			foreach (AbstractItemModel child in root)
			{
				count += GetSignificantSubItemsCount(model, child as Model.Data.TreeItem);
			}
			return count;
		}

		#endregion

		#region Tables

		internal static Header LoadHeader(StorageModel model, Model.Data.Table table)
		{
			Header header = new Header(table);
			foreach (object[] row in model.Query(
				"SELECT TITLE, COLUMN_TYPE, WIDTH FROM COLUMNS WHERE TABLE_ID = @p0 ORDER BY POS", table.ID))
			{
				Column column = new Column(header, new PropertyCell(row[0] as string), (ColumnType)Convert.ToInt32(row[1]));
				column.Width = Convert.ToInt32(row[2]);
				header.AddColumn(column);
			}
			return header;
		}

		internal static List<Model.Data.Row> LoadRows(StorageModel model, Model.Data.Table table)
		{
			List<Model.Data.Row> rows = new List<Model.Data.Row>();
			Dictionary<int, Model.Data.Firebird.Row> byId = new Dictionary<int, Model.Data.Firebird.Row>();
			foreach (object[] row in model.Query(
				"SELECT ID, CHECK_STATE FROM TABLE_ROWS WHERE TABLE_ID = @p0 ORDER BY POS", table.ID))
			{
				Model.Data.Firebird.Row tableRow = new Model.Data.Firebird.Row(table, Convert.ToInt32(row[0]), (CheckState)Convert.ToInt32(row[1]));
				rows.Add(tableRow);
				byId.Add(tableRow.ID, tableRow);
			}
			foreach (object[] row in model.Query(
				"SELECT C.ROW_ID, C.POS, C.DATA_TYPE, C.DATA FROM CELLS C JOIN TABLE_ROWS R ON R.ID = C.ROW_ID " +
				"WHERE R.TABLE_ID = @p0 ORDER BY R.POS, C.POS", table.ID))
			{
				Model.Data.Firebird.Row tableRow = byId[Convert.ToInt32(row[0])];
				tableRow.AddCell(new Model.Data.Firebird.Cell(tableRow, tableRow.ID, Convert.ToInt32(row[1]),
					(DataType)Convert.ToInt32(row[2]), row[3] as byte[]));
			}
			return rows;
		}

		internal static int CountRows(StorageModel model, int tableId)
		{
			if (tableId < 0 || !model.IsOpen)
			{
				return 0;
			}
			return Convert.ToInt32(model.Scalar("SELECT COUNT(*) FROM TABLE_ROWS WHERE TABLE_ID = @p0", tableId));
		}

		internal static Column AddColumn(StorageModel model, Model.Data.Table table, PropertyCell cell, ColumnType columnType)
		{
			Header header = table.Header;
			model.Execute("INSERT INTO COLUMNS (ID, TABLE_ID, POS, TITLE, COLUMN_TYPE, WIDTH) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
				model.NextId(), table.ID, header.SubItemsCount, cell.ToString(), (int)columnType, 0);
			Column column = new Column(header, cell, columnType);
			header.AddColumn(column);
			model.Changed(false);
			return column;
		}

		internal static Model.Data.Row AddRow(StorageModel model, Model.Data.Table table)
		{
			int id = model.NextId();
			model.Execute("INSERT INTO TABLE_ROWS (ID, TABLE_ID, POS, CHECK_STATE) VALUES (@p0, @p1, @p2, @p3)",
				id, table.ID, table.SubItemsCount, (short)CheckState.Unchecked);
			Model.Data.Firebird.Row row = new Model.Data.Firebird.Row(table, id, CheckState.Unchecked);
			table.AddChild(row);
			model.Changed(false);
			return row;
		}

		/// <summary>
		/// Stores a copy of value's data as the cell of row under column.
		/// </summary>
		internal static Model.Data.Cell AddCell(StorageModel model, Model.Data.Row row, Column column, Model.Data.Cell value)
		{
			Model.Data.Firebird.Row tableRow = row as Model.Data.Firebird.Row;
			int position = row.SubItemsCount;
			byte[] data = value.ToArray();
			model.Execute("INSERT INTO CELLS (ROW_ID, POS, DATA_TYPE, DATA) VALUES (@p0, @p1, @p2, @p3)",
				tableRow.ID, position, (int)value.DataType, data);
			Model.Data.Firebird.Cell cell = new Model.Data.Firebird.Cell(row, tableRow.ID, position, value.DataType,
				data == null ? null : (byte[])data.Clone());
			row.AddCell(cell);
			model.Changed(false);
			return cell;
		}

		internal static void SetDigitalSign(StorageModel model, int tableId, string digitalSign)
		{
			model.Execute("UPDATE ITEMS SET DIGITAL_SIGN = @p0 WHERE ID = @p1", digitalSign, tableId);
			model.Changed(false);
		}

		/// <summary>
		/// Keys and kept signs of the tables that have one.
		/// </summary>
		internal static Dictionary<int, string> LoadDigitalSigns(StorageModel model)
		{
			Dictionary<int, string> signs = new Dictionary<int, string>();
			foreach (object[] row in model.Query("SELECT ID, DIGITAL_SIGN FROM ITEMS WHERE DIGITAL_SIGN IS NOT NULL"))
			{
				signs.Add(Convert.ToInt32(row[0]), row[1] as string);
			}
			return signs;
		}

		#endregion

		#region Binaries

		internal static byte[] ReadBinary(StorageModel model, int id)
		{
			if (id < 0 || !model.IsOpen)
			{
				return null;
			}
			return model.Scalar("SELECT DATA FROM ITEMS WHERE ID = @p0", id) as byte[];
		}

		internal static void WriteBinary(StorageModel model, int id, byte[] data, DataType dataType, Hashes hashes)
		{
			model.Execute("UPDATE ITEMS SET DATA = @p0, DATA_TYPE = @p1, MD5 = @p2, SHA1 = @p3 WHERE ID = @p4",
				data, (int)dataType, hashes.MD5, hashes.SHA1, id);
			model.Changed(false);
		}

		/// <summary>
		/// Image for the usual picture formats (by their first bytes), binary otherwise.
		/// </summary>
		internal static DataType DetectDataType(byte[] data)
		{
			if (data != null && data.Length >= 4)
			{
				if ((data[0] == 0xFF && data[1] == 0xD8) ||
					(data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') ||
					(data[0] == 'G' && data[1] == 'I' && data[2] == 'F') ||
					(data[0] == 'B' && data[1] == 'M'))
				{
					return DataType.Image;
				}
			}
			return DataType.Binary;
		}

		internal static Hashes ComputeHashes(byte[] data)
		{
			byte[] bytes = data == null ? new byte[0] : data;
			using (MD5 md5 = MD5.Create())
			{
				using (SHA1 sha1 = SHA1.Create())
				{
					return new Hashes(Hashes.BytesToString(md5.ComputeHash(bytes)), Hashes.BytesToString(sha1.ComputeHash(bytes)));
				}
			}
		}

		#endregion

		#region Properties

		internal static int AddProperty(StorageModel model, int itemId, int position, PropertyCell name, PropertyCell value)
		{
			int id = model.NextId();
			model.Execute("INSERT INTO PROPERTIES (ID, ITEM_ID, POS, NAME, NAME_TYPE, VAL, VAL_TYPE) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
				id, itemId, position, name.ToArray(), (int)name.DataType, value.ToArray(), (int)value.DataType);
			return id;
		}

		internal static void UpdateProperty(StorageModel model, int id, PropertyCell value)
		{
			model.Execute("UPDATE PROPERTIES SET VAL = @p0, VAL_TYPE = @p1 WHERE ID = @p2", value.ToArray(), (int)value.DataType, id);
		}

		internal static void ClearProperties(StorageModel model, int itemId)
		{
			model.Execute("DELETE FROM PROPERTIES WHERE ITEM_ID = @p0", itemId);
		}

		internal static void LoadProperties(StorageModel model, int itemId, List<KeyValuePair<PropertyCell, PropertyCell>> properties, List<int> ids)
		{
			if (itemId < 0 || !model.IsOpen)
			{
				return;
			}
			foreach (object[] row in model.Query(
				"SELECT ID, NAME, NAME_TYPE, VAL, VAL_TYPE FROM PROPERTIES WHERE ITEM_ID = @p0 ORDER BY POS", itemId))
			{
				ids.Add(Convert.ToInt32(row[0]));
				properties.Add(new KeyValuePair<PropertyCell, PropertyCell>(
					new PropertyCell((DataType)Convert.ToInt32(row[2]), row[1] as byte[]),
					new PropertyCell((DataType)Convert.ToInt32(row[4]), row[3] as byte[])));
			}
		}

		#endregion

		#region Bookmarks

		/// <summary>
		/// Stores the seven name/value pairs of a bookmark's properties; returns the key of the
		/// first pair, which stands for the set.
		/// </summary>
		public static int AddBookmarkProperty(StorageModel model, int bookmarkId, Model.Data.BookmarkProperty property)
		{
			int first = -1;
			int position = 0;
			foreach (KeyValuePair<PropertyCell, PropertyCell> pair in (Model.Data.Properties)property)
			{
				int id = model.NextId();
				if (first < 0)
				{
					first = id;
				}
				model.Execute("INSERT INTO BOOKMARK_PROPERTIES (ID, BOOKMARK_ID, POS, NAME, VAL) VALUES (@p0, @p1, @p2, @p3, @p4)",
					id, bookmarkId, position++, pair.Key.ToString(), pair.Value.ToString());
			}
			model.Changed(false);
			return first;
		}

		internal static void UpdateBookmarkProperty(StorageModel model, int bookmarkId, Model.Data.Properties property)
		{
			int position = 0;
			foreach (KeyValuePair<PropertyCell, PropertyCell> pair in property)
			{
				model.Execute("UPDATE BOOKMARK_PROPERTIES SET VAL = @p0 WHERE BOOKMARK_ID = @p1 AND POS = @p2",
					pair.Value.ToString(), bookmarkId, position++);
			}
		}

		internal static void InsertBookmark(StorageModel model, Bookmark bookmark)
		{
			Model.Data.Firebird.Cell cell = bookmark.Value as Model.Data.Firebird.Cell;
			model.Execute(
				"INSERT INTO BOOKMARKS (ID, ITEM_ID, ROW_ID, CELL_POS, TITLE, DESCRIPTION, SEL_START, SEL_END, CREATED, EDITED) " +
				"VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
				bookmark.ID, bookmark.Node.ID, cell == null ? (object)null : cell.RowID, cell == null ? (object)null : cell.Position,
				bookmark.Title, bookmark.Description, Selection(bookmark).Start, Selection(bookmark).End,
				bookmark.CreationTime, bookmark.LastEditedTime);
			// The properties were stored when they were created, before the dialog filled them in.
			if (bookmark.Properties != null)
			{
				UpdateBookmarkProperty(model, bookmark.ID, bookmark.Properties);
			}
			model.Changed(false);
		}

		internal static void UpdateBookmark(StorageModel model, Bookmark bookmark)
		{
			model.Execute(
				"UPDATE BOOKMARKS SET TITLE = @p0, DESCRIPTION = @p1, SEL_START = @p2, SEL_END = @p3, EDITED = @p4 WHERE ID = @p5",
				bookmark.Title, bookmark.Description, Selection(bookmark).Start, Selection(bookmark).End, bookmark.LastEditedTime, bookmark.ID);
			if (bookmark.Properties != null)
			{
				UpdateBookmarkProperty(model, bookmark.ID, bookmark.Properties);
			}
			model.Changed(false);
		}

		internal static void DeleteBookmark(StorageModel model, Bookmark bookmark)
		{
			model.Execute("DELETE FROM BOOKMARK_PROPERTIES WHERE BOOKMARK_ID = @p0", bookmark.ID);
			model.Execute("DELETE FROM BOOKMARKS WHERE ID = @p0", bookmark.ID);
			model.Changed(false);
		}

		private static Model.Data.Selection Selection(Bookmark bookmark)
		{
			return bookmark.Selection == null ? Model.Data.Selection.Empty : bookmark.Selection;
		}

		/// <summary>
		/// The bookmarks of the open case, each bound to its item (and cell) in the tree; a
		/// bookmark whose item is gone is skipped.
		/// </summary>
		internal static List<Bookmark> LoadBookmarks(StorageModel model)
		{
			List<Bookmark> bookmarks = new List<Bookmark>();
			if (!model.IsOpen)
			{
				return bookmarks;
			}
			Model.Algorithms.SearchItemByIdAlgorithm search = new Model.Algorithms.SearchItemByIdAlgorithm();
			foreach (object[] row in model.Query(
				"SELECT ID, ITEM_ID, ROW_ID, CELL_POS, TITLE, DESCRIPTION, SEL_START, SEL_END, CREATED, EDITED FROM BOOKMARKS ORDER BY ID"))
			{
				int id = Convert.ToInt32(row[0]);
				Model.Data.TreeItem node = search.Search(model.Root, Convert.ToInt32(row[1]));
				if (node == null)
				{
					continue;
				}
				Model.Data.Cell value = null;
				if (row[2] != null && node is Model.Data.Firebird.Table)
				{
					value = FindCell(node as Model.Data.Firebird.Table, Convert.ToInt32(row[2]), Convert.ToInt32(row[3]));
				}
				Bookmark bookmark = new Bookmark(id, node, value, row[4] as string);
				bookmark.Description = row[5] as string ?? string.Empty;
				bookmark.Selection = new Model.Data.Selection(Convert.ToInt64(row[6]), Convert.ToInt64(row[7]));
				bookmark.CreationTime = (DateTime)row[8];
				bookmark.LastEditedTime = (DateTime)row[9];
				bookmark.Properties = LoadBookmarkProperty(model, id);
				bookmarks.Add(bookmark);
			}
			return bookmarks;
		}

		private static Model.Data.Cell FindCell(Model.Data.Firebird.Table table, int rowId, int position)
		{
			foreach (AbstractItemModel item in table)
			{
				Model.Data.Firebird.Row row = item as Model.Data.Firebird.Row;
				if (row.ID == rowId)
				{
					return position < row.SubItemsCount ? row.ItemAt(position) : null;
				}
			}
			return null;
		}

		private static Model.Data.Firebird.BookmarkProperty LoadBookmarkProperty(StorageModel model, int bookmarkId)
		{
			List<object[]> rows = model.Query(
				"SELECT ID, NAME, VAL FROM BOOKMARK_PROPERTIES WHERE BOOKMARK_ID = @p0 ORDER BY POS", bookmarkId);
			if (rows.Count < 7)
			{
				return null;
			}
			PropertyCell[] cells = new PropertyCell[14];
			for (int i = 0; i < 7; i++)
			{
				cells[2 * i] = new PropertyCell(rows[i][1] as string);
				cells[2 * i + 1] = new PropertyCell(rows[i][2] as string);
			}
			return Model.Data.Firebird.BookmarkProperty.FromData(model, Convert.ToInt32(rows[0][0]), bookmarkId,
				cells[0], cells[1], cells[2], cells[3], cells[4], cells[5], cells[6],
				cells[7], cells[8], cells[9], cells[10], cells[11], cells[12], cells[13]);
		}

		#endregion

		#region Attachments

		internal static void InsertAttachment(StorageModel model, Attachment attachment)
		{
			model.Execute("INSERT INTO ATTACHMENTS (ID, FILE_NAME, DESCRIPTION, CREATED, DATA) VALUES (@p0, @p1, @p2, @p3, @p4)",
				attachment.ID, attachment.FileName, attachment.Description, attachment.CreationDateTime, attachment.Data);
			model.Changed(true);
		}

		internal static void UpdateAttachment(StorageModel model, Attachment attachment)
		{
			model.Execute("UPDATE ATTACHMENTS SET DESCRIPTION = @p0 WHERE ID = @p1", attachment.Description, attachment.ID);
			model.Changed(false);
		}

		internal static void DeleteAttachment(StorageModel model, Attachment attachment)
		{
			model.Execute("DELETE FROM ATTACHMENTS WHERE ID = @p0", attachment.ID);
			model.Changed(true);
		}

		internal static List<Attachment> LoadAttachments(StorageModel model)
		{
			List<Attachment> attachments = new List<Attachment>();
			if (!model.IsOpen)
			{
				return attachments;
			}
			foreach (object[] row in model.Query("SELECT ID, FILE_NAME, DESCRIPTION, CREATED, DATA FROM ATTACHMENTS ORDER BY ID"))
			{
				attachments.Add(new Attachment(Convert.ToInt32(row[0]), row[1] as string, row[2] as string, row[4] as byte[], (DateTime)row[3]));
			}
			return attachments;
		}

		#endregion

		#region Case info

		internal static void LoadCaseInfo(StorageModel model, CaseInfo info)
		{
			if (!model.IsOpen)
			{
				return;
			}
			foreach (object[] row in model.Query("SELECT FIELD, VAL FROM CASE_INFO"))
			{
				string field = row[0] as string;
				if (Array.IndexOf(CaseInfo.FieldNames, field) >= 0)
				{
					info[field] = row[1] as string;
				}
			}
		}

		internal static void SetCaseInfoField(StorageModel model, string field, string value)
		{
			model.Execute("UPDATE OR INSERT INTO CASE_INFO (FIELD, VAL) VALUES (@p0, @p1) MATCHING (FIELD)", field, value);
			model.Changed(false);
		}

		#endregion

		#region Sorter

		/// <summary>
		/// The sorter categories of the open case with their sorted items, each bound to its item
		/// in the tree; an item whose tree item is gone is skipped with its sub nodes.
		/// </summary>
		internal static List<Category> LoadSorter(StorageModel model, SorterComponent sorter)
		{
			List<Category> categories = new List<Category>();
			foreach (object[] row in model.Query("SELECT CATEGORY_TYPE, NAME FROM SORTER_CATEGORIES ORDER BY CATEGORY_TYPE"))
			{
				categories.Add(new Category((CategoryType)Convert.ToInt32(row[0]), row[1] as string));
			}
			Dictionary<int, Model.Data.TreeItem> items = new Dictionary<int, Model.Data.TreeItem>();
			IndexItems(model.Root, items);
			Dictionary<int, NodeLink> links = new Dictionary<int, NodeLink>();
			foreach (object[] row in model.Query(
				"SELECT ID, PARENT_ID, NODE_ID, ITEM_ID, NAME, DETECT_ID, CATEGORY_TYPE, STREAM_OFFSET, STREAM_LENGTH, THUMBNAIL_NAME " +
				"FROM SORTER_LINKS ORDER BY ID"))
			{
				NodeLink parent = null;
				Model.Data.TreeItem node;
				if ((row[1] != null && !links.TryGetValue(Convert.ToInt32(row[1]), out parent)) || !items.TryGetValue(Convert.ToInt32(row[3]), out node))
				{
					continue;
				}
				DetectInfo info = new DetectInfo(Convert.ToInt32(row[5]), (CategoryType)Convert.ToInt32(row[6]), Convert.ToInt64(row[7]), Convert.ToInt64(row[8]));
				NodeLink link = new NodeLink(Convert.ToInt32(row[2]), node, parent, row[4] as string, info, row[9] as string, sorter);
				links.Add(Convert.ToInt32(row[0]), link);
				if (parent == null)
				{
					categories.Find(delegate(Category c) { return c.CategoryType == link.CategoryID; }).Nodes.Add(link);
				}
			}
			return categories;
		}

		private static void IndexItems(Model.Data.TreeItem node, Dictionary<int, Model.Data.TreeItem> items)
		{
			items[node.ID] = node;
			if (node is Model.Data.Table || node is Model.Data.Binary)
			{
				return;
			}
			foreach (AbstractItemModel child in node)
			{
				IndexItems(child as Model.Data.TreeItem, items);
			}
		}

		internal static void SetSorterCategory(StorageModel model, Category category)
		{
			model.Execute("UPDATE OR INSERT INTO SORTER_CATEGORIES (CATEGORY_TYPE, NAME) VALUES (@p0, @p1) MATCHING (CATEGORY_TYPE)",
				(int)category.CategoryType, category.Name);
			model.Changed(false);
		}

		/// <summary>
		/// Stores a sorted item and its sub nodes under the key of parentId's row.
		/// </summary>
		internal static void InsertSorterLink(StorageModel model, NodeLink link, object parentId)
		{
			int id = model.NextId();
			model.Execute(
				"INSERT INTO SORTER_LINKS (ID, PARENT_ID, NODE_ID, ITEM_ID, NAME, DETECT_ID, CATEGORY_TYPE, STREAM_OFFSET, STREAM_LENGTH, THUMBNAIL_NAME) " +
				"VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
				id, parentId, link.ID, link.TreeNode.ID, link.Name, link.DetectInfo.DetectID, (int)link.CategoryID,
				link.DetectInfo.StreamLocation.offset, link.DetectInfo.StreamLocation.length, link.ThumbnailName);
			foreach (NodeLink sub in link.SubNodes)
			{
				InsertSorterLink(model, sub, id);
			}
			model.Changed(false);
		}

		/// <summary>
		/// Drops the sorted items of the tree item with this key, their sub nodes and thumbnails.
		/// </summary>
		internal static void DeleteSorterLinks(StorageModel model, int itemId)
		{
			model.Execute("DELETE FROM SORTER_STREAMS WHERE NAME IN (SELECT THUMBNAIL_NAME FROM SORTER_LINKS WHERE ITEM_ID = @p0)", itemId);
			model.Execute("DELETE FROM SORTER_LINKS WHERE ITEM_ID = @p0", itemId);
			model.Changed(false);
		}

		internal static void ClearSorterLinks(StorageModel model)
		{
			model.Execute("DELETE FROM SORTER_STREAMS");
			model.Execute("DELETE FROM SORTER_LINKS");
			model.Changed(false);
		}

		/// <summary>
		/// The sorter stream stored under name, or null when there is none.
		/// </summary>
		internal static byte[] ReadSorterStream(StorageModel model, string name)
		{
			return model.Scalar("SELECT DATA FROM SORTER_STREAMS WHERE NAME = @p0", name) as byte[];
		}

		internal static void WriteSorterStream(StorageModel model, string name, byte[] data)
		{
			model.Execute("UPDATE OR INSERT INTO SORTER_STREAMS (NAME, DATA) VALUES (@p0, @p1) MATCHING (NAME)", name, data);
			model.Changed(false);
		}

		#endregion
	}
}
