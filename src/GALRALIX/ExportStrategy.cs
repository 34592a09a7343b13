#region Using directives

using System;
using System.Collections;

using ExportLibrary;
using Model.Data;
using Model.Data.Utils;

#endregion

namespace GALRALIX
{
	#region ExportStrategy class
	/// <summary>
	/// Provide base functionality for export report.
	/// </summary>
	public abstract class ExportStrategy
	{
		#region Protected consts
		/// <summary>
		/// Grid files get this extension even though the content is tab-separated, not
		/// comma-separated.
		/// </summary>
		protected const string gridext			= ".csv";
		protected const string property			= ".property";
		protected const string hashext			= ".hash";
		/// <summary>
		/// Cells are quoted and joined by this separator; a quote inside a value is written as is.
		/// </summary>
		protected const string gridseparator	= "\t";
		#endregion

		#region Abstract methods

		/// <summary>
		/// Export data from grid into the file.
		/// </summary>
		public abstract void ExportGrid(ReportTableNode grid, string path, string filename);
		/// <summary>
		/// Export data from value (without specified name) into the file.
		/// </summary>
		public abstract void ExportValue(AbstractItemModel value, string path, string fileName);

		/// <summary>
		/// Export data from value (generate automatic name) into the file.
		/// </summary>
		public abstract void ExportValue(AbstractItemModel val, string path);

		/// <summary>
		/// Export attachment into the file.
		/// </summary>
		public abstract void ExportAttachment(ReportAttachment attachment,string path, string fileName);

		/// <summary>
		/// Initialize export manager.
		/// </summary>
		/// <param name="formatID">Format id of report in database</param>
		public abstract void Init(string fullPath, int formatID);

		/// <summary>
		/// Prepare directories for export report.
		/// </summary>
		/// <param name="path"></param>
		public abstract void PrepareExport(string path);

		/// <summary>
		/// Method calls after successfull finish report's export.
		/// </summary>
		public abstract void CompleteOperation();

		/// <summary>
		/// Method calls after unuccessfull finish export or unexpected error.
		/// </summary>
		public abstract void RollbackOperation();

		/// <summary>
		/// Finish export. It calls usually as last operation (clean up resources etc.)
		/// </summary>
		public abstract void Finish();

		/// <summary>
		/// Correct the node name.
		/// </summary>
		public abstract string CorrectName(ArrayList nodeNameList, string nodeName);
		#endregion

		#region Ctor
		public ExportStrategy()
		{
		}
		#endregion

		#region Public functions

		/// <summary>
		/// Export value or property to file.
		/// </summary>
		public void ExportTreeNode(ReportTreeNode treeNode, string path)
		{
			// A node can match at most one of these checks, so it is exported once as a value or
			// once as a table.
			if (treeNode.Meaning == Meaning.Attribute)
				ExportValue((AbstractItemModel)treeNode.TreeItem, path);

			if (treeNode.Meaning == Meaning.Properties)
			{
				ReportTableNode table = treeNode as ReportTableNode;

				// A one-by-one table holding a binary value is written as the raw file rather than
				// as a one-cell grid.
				if (table.Columns.Count == 1 && table.Rows.Count == 1 &&
				    ModelUtils.IsBinaryType(table.Rows[0].Values[0].Type))
					ExportValue(table.Rows[0].Values[0].Cell, path);
				else
					ExportGrid(table, path);
			}
		}


		/// <summary>
		/// Export grid to file.
		/// </summary>
		public void ExportGrid(ReportTableNode grid, string path)
		{
			// The unique name is built without an extension, then the grid extension is appended.
			string fileName = DSUtils.CreateUniqueFileName(grid.TreeItem, path,
				false) + gridext;
			ExportGrid(grid, path, fileName);
		}

		/// <summary>
		/// Export properties to file.
		/// </summary>
		public void ExportProperty(ReportProperties properties, string path, string propertyName)
		{
			// Property rows are wrapped in a temporary two-column table so they reuse the grid
			// writer; each row is expected to hold a name and a value.
			ReportTableNode grid = new ReportTableNode();

			grid.Columns.Add(new ReportColumn("Name"));
			grid.Columns.Add(new ReportColumn("Value"));
			grid.Rows = properties.Rows;

			ExportGrid(grid, path, propertyName + property);
			grid = null;
		}
		#endregion

		#region private functions
		/// <summary>
		/// A null value (a report cell made from text only) writes nothing.
		/// </summary>
		protected void CheckAndSaveValue(AbstractItemModel val, string path)
		{
			// Only binary values produce a file; other types are ignored and appear only as text
			// in the grid.
			if (val != null && ModelUtils.IsBinaryType(val.DataType))
			{
				// The value's text form, with characters invalid in file names corrected, becomes
				// the file name, so two values with the same text target the same file.
				string fileName = DSUtils.CorrectFileName(val.ToString());
				ExportValue(val, path, fileName);
			}
		}
		#endregion
	}
	#endregion
}
