/*
 * Supplies report data to an export library through pull-style callbacks over a storage model's
 * tree. The root's children are treated as devices, and each device's children as features. The
 * fields curentDevice and curentFeature hold the cursor position. GetFeature walks the features of
 * the current device; when they run out, it moves to the next device and returns EndOfList.
 * GetProperty, GetDeviceTitle and GetStorageCatalog read the current device without advancing, so
 * they must be called before its features are drained. Feature titles containing "FILE SYSTEM" are
 * flattened into one table of binary items; other features become a set of converted tables.
 */
using System;
using System.Collections.Generic;
using ExportLibrary;
using Model.Data;
using System.IO;
using Model.Data.Storage;

namespace GALRALIX
{
	public class ExportCallback : IExportCallback
	{
		/// <summary>
		/// Matched against the upper-cased title as a substring, so "File System (C:)" or "file
		/// system" both qualify.
		/// </summary>
		private const string fileSystemPattern_ = "FILE SYSTEM";
		private IStorageModel model_ = null;
		/// <summary>
		/// May be null, which the getters treat as "include everything".
		/// </summary>
		private ReportSettings settings_;
		/// <summary>
		/// Index of the next feature within the current device; reset to zero whenever GetFeature
		/// moves to another device.
		/// </summary>
		private int curentFeature = 0;
		/// <summary>
		/// Index into the root's children; only GetFeature increments it.
		/// </summary>
		private int curentDevice = 0;

		#region Constructor
		public ExportCallback(IStorageModel model)
		{
			model_ = model;
		}

		public ExportCallback(IStorageModel model, ReportSettings settings)
		{
			model_ = model;
			settings_ = settings;
		}
		#endregion

		#region Implementing interface ExportLibrary.IExportCallback
		public ExportResultStatus GetCaseInfo(out CaseInfo caseInfo)
		{
			// Case info is fetched unless settings exist and exclude it; when excluded the result
			// is still Ok, with a null payload.
			if (settings_ == null || settings_.IncludeCaseInfo)
			{
				caseInfo = model_.Components.CaseInfo.GetCaseInfo();
			}
			else
			{
				caseInfo = null;
			}
			return ExportResultStatus.Ok;
		}
		public ExportResultStatus GetProductInfo(out ProductInfo productInfo)
		{
			if (settings_ == null || settings_.IncludeProductInfo)
			{
				productInfo = new ProductInfo();
				productInfo.ProductName = System.Windows.Forms.Application.ProductName;
				productInfo.ProductVersion = System.Windows.Forms.Application.ProductVersion;
			}
			else
			{
				productInfo = null;
			}
			return ExportResultStatus.Ok;
		}

		public ExportResultStatus GetProperty(out ReportProperties property)
		{
			property = null;
			// Once every device has been consumed, EndOfList tells the exporter to stop asking for
			// per-device data.
			if (curentDevice >= model_.Root.SubItemsCount)
			{
				property = null;
				return ExportResultStatus.EndOfList;
			}

			int i = 0;
			// Finds the device at position curentDevice by counting while enumerating the root.
			foreach (TreeItem item in model_.Root)
			{
				if (i == curentDevice)
				{
					property = new ReportProperties(item.Properties);
					break;
				}

				i++;
			}
			return ExportResultStatus.Ok;
		}

		public ExportResultStatus GetDeviceTitle(out string deviceTitle)
		{
			deviceTitle = string.Empty;

			if (curentDevice >= model_.Root.SubItemsCount)
			{
				deviceTitle = string.Empty;
				return ExportResultStatus.EndOfList;
			}

			int i = 0;
			foreach (TreeItem item in model_.Root)
			{
				if (i == curentDevice)
				{
					deviceTitle = item.GetPath().FullBaseName;
					break;
				}
				i++;
			}
			return ExportResultStatus.Ok;
		}

		public ExportResultStatus GetStorageCatalog(out ReportTreeNode node)
		{
			if (curentDevice >= model_.Root.SubItemsCount)
			{
				node = null;
				return ExportResultStatus.EndOfList;
			}

			node = null;
			ReportTreeNode node1 = null;
			int i = 0;
			string nodeTitle = string.Empty;
			// This loop has no break, so enumeration continues past the match; node1 ends up set
			// for the device at curentDevice.
			foreach (TreeItem item in model_.Root)
			{
				if (i == curentDevice)
				{
					nodeTitle = item.GetPath().FullBaseName;
					node1 = new ReportTreeNode(nodeTitle, item.Icon, item.Meaning, item);
				}
				i++;
			}

			List<ReportColumn> headers = new List<ReportColumn>();
			// headers starts empty and is filled by GetBinaryNode with every property name found
			// below the device, in first-seen order.
			Dictionary<ReportRow, ReportTreeNode> dict = GetBinaryNode(node1.TreeItem, nodeTitle, ref headers);
			// A device without binary descendants reports EndOfList even though curentDevice is
			// not advanced here.
			if (dict.Count < 1)
			{
				return ExportResultStatus.EndOfList;
			}
			// ConvertToGridValue builds an untitled table, so title, type and tree item are copied
			// from the device node.
			ReportTableNode node2 = ConvertToGridValue(dict.Keys, headers);
			node2.Title = node1.Title;
			node2.NodeType = node1.NodeType;
			node2.TreeItem = node1.TreeItem;

			node = node2;
			return ExportResultStatus.Ok;
		}

		public ExportResultStatus GetFeature(out ReportTreeNode node)
		{
			TreeItem currentDevice = null;
			int i = 0;
			foreach (TreeItem item in model_.Root)
			{
				if (i == curentDevice)
				{
					currentDevice = item;
					break;
				}
				i++;
			}

			// With 3 features, calls with curentFeature 0, 1 and 2 return Ok; the fourth returns
			// EndOfList, sets curentDevice to 1 and resets curentFeature.
			if (curentFeature >= currentDevice.SubItemsCount)
			{
				node = null;
				curentDevice++;
				curentFeature = 0;
				return ExportResultStatus.EndOfList;
			}

			List<TreeItem> items = new List<TreeItem>();
			i = 0;
			TreeItem nodeOfdevice = null;
			// Every feature is collected, so items[curentFeature] is the same item as
			// nodeOfdevice.
			foreach (TreeItem item in currentDevice)
			{
				if (i == curentFeature)
				{
					nodeOfdevice = item;
				}
				items.Add(item);
				i++;
			}
			node = null;

			// File-system features become a Bunch node holding a single flat table titled "File
			// System".
			if (IsFileSystem(nodeOfdevice.GetPath().FullBaseName))
			{
				string nodeTitle = nodeOfdevice.GetPath().FullBaseName;
				List<ReportColumn> headers = new List<ReportColumn>();
				Dictionary<ReportRow, ReportTreeNode> dict = GetBinaryNode(items[curentFeature], nodeTitle, ref headers);
				ReportTableNode node1 = ConvertToGridValue(dict.Keys, headers);

				node = new ReportTreeNode(nodeTitle, IconType.FileSystem, Meaning.Bunch, nodeOfdevice);
				node1.Title = "File System";
				node.Nodes.Add(node1);

				curentFeature++;
			}
			else
			{
				// Other features yield every ListTable found beneath them, each added as its own
				// child table.
				List<Table> gridNodes = GetGridNodes(items[curentFeature]);
				node = new ReportTreeNode(items[curentFeature].GetPath().FullBaseName, items[curentFeature].Icon, items[curentFeature].Meaning, items[curentFeature]);
				curentFeature++;

				foreach (Table gridNode in gridNodes)
				{
					node.Nodes.Add(ConvertToReportGrid(gridNode));
				}
			}
			return ExportResultStatus.Ok;
		}

		private bool IsFileSystem(string nodeTitle)
		{
			return nodeTitle.ToUpper().Contains(fileSystemPattern_);
		}
		#endregion

		#region Conversion functions
		/// <summary>
		/// Column titles come from the header cells' text, and each row keeps the text and the
		/// original cell of every value.
		/// </summary>
		public static ReportTableNode ConvertToReportGrid(Table table)
		{
			ReportTableNode grid = new ReportTableNode(table.GetPath().FullBaseName, table.Icon, table);

			foreach (Column glColumn in table.Header)
			{
				ReportColumn column = new ReportColumn(glColumn.Cell.ToString(), glColumn.Cell);
				grid.Columns.Add(column);
			}

			foreach (Row glRow in table)
			{
				ReportRow row = new ReportRow();
				foreach (Cell glCell in glRow)
				{
					ReportCell cell = new ReportCell(glCell.ToString(), glCell);
					row.Values.Add(cell);
				}
				grid.Rows.Add(row);
			}

			return grid;
		}

		public static ReportTableNode ConvertToGridValue(Dictionary<ReportRow, ReportTreeNode>.KeyCollection files, List<ReportColumn> headers)
		{
			// The table is created with no title, no source and an icon value of -1; callers set
			// the title afterwards.
			ReportTableNode grid = new ReportTableNode(null, (IconType)(-1), null);
			ReportColumn column1 = new ReportColumn("Path");
			ReportColumn column2 = new ReportColumn("Type");
			grid.Columns.Add(column1);
			grid.Columns.Add(column2);

			foreach (ReportColumn header in headers)
			{
				ReportColumn column = new ReportColumn(header.Title);
				grid.Columns.Add(column);
			}

			foreach (ReportRow rrow in files)
			{
				//ADD ROW
				ReportRow row = new ReportRow();

				for (int i = 0; i < rrow.Values.Count; i++)
				{
					if (i < rrow.Values.Count)
					{
						row.Values.Add(rrow.Values[i]);
					}
				}

				// Pads each row to the final column count. For example, an early row may hold only
				// a "Size" value at index 2. If a later item adds a "Date" header at index 3, the
				// early row's 3 cells are padded to 4.
				while (row.Values.Count < grid.Columns.Count)
				{
					ReportCell rcell = new ReportCell("");
					row.Values.Add(rcell);
				}
				grid.Rows.Add(row);
			}

			return grid;
		}

		/// <summary>
		/// Recurses through Category, ItemsTable and Bunch items, collecting ListTable items; items
		/// with any other meaning are ignored.
		/// </summary>
		private List<Table> GetGridNodes(TreeItem node)
		{
			List<Table> gridNodes = new List<Table>();

			foreach (TreeItem item in node)
			{
				if (item.Meaning == Meaning.ListTable)
				{
					gridNodes.Add(item as Table);
				}
				else if (item.Meaning == Meaning.Category || item.Meaning == Meaning.ItemsTable || item.Meaning == Meaning.Bunch)
				{
					List<Table> items = GetGridNodes(item);
					foreach (Table table in items)
					{
						gridNodes.Add(table);
					}
				}
			}

			return gridNodes;
		}

		/// <summary>
		/// Recursively turns every Binary item below node into a row of Path, Type and property
		/// values. The same headers list is extended across the whole subtree, so all rows share
		/// one column order.
		/// </summary>
		public static Dictionary<ReportRow, ReportTreeNode> GetBinaryNode(TreeItem node, string prevPath, ref List<ReportColumn> headers)
		{
			Dictionary<ReportRow, ReportTreeNode> nodes = new Dictionary<ReportRow, ReportTreeNode>();

			foreach (TreeItem item in node)
			{
				if (item.Meaning == Meaning.Binary)
				{
					// With prevPath "Disk" and item "a.bin", the path is "Disk\a.bin" on Windows.
					string path = prevPath + Path.DirectorySeparatorChar + item.GetPath().FullBaseName;

					ReportRow row = new ReportRow();
					ReportCell cell = new ReportCell(path);
					row.Values.Add(cell);

					ReportCell iconcell = new ReportCell(item.Icon.ToString());
					row.Values.Add(iconcell);

					Properties properties = item.Properties;
					if (properties != null)
					{
						foreach (KeyValuePair<PropertyCell, PropertyCell> pair in properties)
						{
							// When headers is empty, the first key is added here; the check below
							// then finds it, so it is not added a second time.
							if (headers.Count == 0)
							{
								headers.Add(new ReportColumn(pair.Key.ToString(), pair.Key));
							}
							bool isContain = false;
							foreach (ReportColumn column in headers)
							{
								if (column.ToString() == pair.Key.ToString())
								{
									isContain = true;
									break;
								}
							}

							if (!isContain)
							{
								headers.Add(new ReportColumn(pair.Key.ToString(), pair.Key));
							}

							// Property values are placed at the position of their header, after the
							// Path and Type cells. Gaps are filled with empty cells.
							int columnIndex = 2;
							// With headers [Size, Date] and key Date, columnIndex ends at 3. A row
							// holding 2 cells is padded to 4 cells, and cell 3 is then replaced
							// with the value.
							foreach (ReportColumn column in headers)
							{
								if (column.ToString() == pair.Key.ToString())
								{
									break;
								}
								columnIndex++;
							}
							while (row.Values.Count <= columnIndex)
							{
								row.Values.Add(new ReportCell(""));
							}
							row.Values[columnIndex] = new ReportCell(pair.Value.ToString(), pair.Value);
						}
					}

					nodes.Add(row, new ReportTreeNode(item.GetPath().FullBaseName, item.Icon, item.Meaning, item));
				}
				else if (item.Meaning == Meaning.Category || item.Meaning == Meaning.ItemsTable || item.Meaning == Meaning.Bunch)
				{
					// Container names are appended to the path, so nested binaries show their full
					// route from the device title.
					string path = prevPath + Path.DirectorySeparatorChar + item.GetPath().FullBaseName;

					// headers is passed on so that columns found deeper are visible to later
					// siblings and to the caller.
					Dictionary<ReportRow, ReportTreeNode> dict = GetBinaryNode(item, path, ref headers);

					foreach (ReportRow row in dict.Keys)
					{
						ReportTreeNode newNode = null;
						dict.TryGetValue(row, out newNode);
						nodes.Add(row, newNode);
					}
				}
			}

			return nodes;
		}
		#endregion
	}
}
