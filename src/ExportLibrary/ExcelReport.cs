/*
 * Writes an Excel workbook through COM automation, filled with data pulled from an
 * IExportCallback. Generate starts Excel and hands a new workbook to Proceed. It then saves the
 * workbook under the name given to Initialize and releases the workbook and application
 * references. Proceed first drains the callback into local collections and only then builds the
 * sheets: one case-information sheet, one sheet per storage table, and one sheet per child node of
 * each feature. ValidateSheetName uses the per-run sheetNames_ table to give repeated titles
 * numeric suffixes. AddStyle and DrawPropertyGrid apply borders, header fill and width limits to
 * the ranges that the fill methods produce.
 */
namespace ExportLibrary
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Reflection;
	using System.Diagnostics;
	using System.Globalization;
	using Microsoft.Office.Interop.Excel;
	using Model.Data;

	/// <summary>
	/// Callers run Initialize, then Generate; an exception raised during Generate is written to
	/// Trace and rethrown.
	/// </summary>
	public class ExcelReport
	{
		public ExcelReport()
		{
		}

		/// <summary>
		/// Must run before Generate: it sets the path that SaveAs writes to and adds the upper-case
		/// titles that FillGridInExcel matches column headers against. Calling it again appends the
		/// same titles again, which leaves the Contains checks unchanged.
		/// </summary>
		public void Initialize(string fileName)
		{
			fileName_ = fileName;

			modelNames_.Add("MODEL");
			modelNames_.Add("MODEL NAME");
			modelNames_.Add("DESCRIPTION");
		}

		public void Generate(IExportCallback callback)
		{
            // Resets the name table so that suffix counting in ValidateSheetName starts fresh for
            // each workbook instead of carrying names over from an earlier call.
            sheetNames_ = new Dictionary<string, int>();

			Microsoft.Office.Interop.Excel.Application exApp = null;
			Microsoft.Office.Interop.Excel.Workbook objBook = null;
			try
			{
				exApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
				exApp.ReferenceStyle = Microsoft.Office.Interop.Excel.XlReferenceStyle.xlR1C1;

				// Passing missing_ lets Excel create the workbook with its default sheets; Proceed
				// uses the active one as the case-information sheet.
				objBook = exApp.Workbooks.Add(missing_);

				Proceed(objBook, callback);
				// Saves in xlWorkbookNormal format to fileName_; every argument given as missing_
				// takes Excel's default.
				objBook.SaveAs(fileName_, Microsoft.Office.Interop.Excel.XlFileFormat.xlWorkbookNormal, 
					missing_, missing_, false, false, 
					XlSaveAsAccessMode.xlNoChange, missing_, false, missing_, missing_, missing_);
				objBook.Close(missing_, missing_, missing_);
			}
			catch (Exception exc)
			{
				Trace.WriteLine("ExportGenerator ERROR.");
				Trace.WriteLine(exc.Message, exc.StackTrace);
				throw;
			}
			finally
			{
				// Excel is asked to quit first. Then the workbook and application references are
				// released, each only if it is a COM object, and nulled. This runs on both the
				// success path and the failure path.
				if (exApp != null)
				{
					exApp.Quit();
				}

				if (objBook != null)
				{
					if (System.Runtime.InteropServices.Marshal.IsComObject(objBook))
					{
						System.Runtime.InteropServices.Marshal.ReleaseComObject(objBook);
					}
					objBook = null;
				}
				
				if (exApp != null)
				{
					if (System.Runtime.InteropServices.Marshal.IsComObject(exApp))
					{
						System.Runtime.InteropServices.Marshal.ReleaseComObject(exApp);
					}
					exApp = null;
				}
			}
		}

		/// <summary>
		/// Collects everything from the callback before touching the workbook, then writes the
		/// sheets. Case info and product info must both come back OK; otherwise an Exception
		/// carrying the status text is thrown before any sheet is written.
		/// </summary>
		private void Proceed(Microsoft.Office.Interop.Excel.Workbook objBook, IExportCallback callback)
		{
			CaseInfo caseInfo = null;
			ProductInfo productInfo = null;
			Dictionary<ReportTreeNode, string> features = new Dictionary<ReportTreeNode, string>();
			List<ReportProperties> deviceProperties = new List<ReportProperties>();
			List<ReportTreeNode> caseStorages = new List<ReportTreeNode>();
			string errorMessage;

			ExportResultStatus statusCaseInfo = callback.GetCaseInfo(out caseInfo);
			if(statusCaseInfo!=ExportResultStatus.OK)
			{
				Trace.WriteLine("GetCaseInfo ERROR.");
				Trace.WriteLine(Convert.ToString(statusCaseInfo));
				errorMessage = "GetCaseInfo ERROR. statusCaseInfo is " + Convert.ToString(statusCaseInfo) + ".";
				throw new Exception(errorMessage);
			}

			ExportResultStatus statusProductInfo = callback.GetProductInfo(out productInfo);
			if(statusProductInfo!=ExportResultStatus.OK)
			{
				Trace.WriteLine("GetProductInfo ERROR.");
				Trace.WriteLine(Convert.ToString(statusProductInfo));
				errorMessage = "GetProductInfo ERROR. statusProductInfo is " + Convert.ToString(statusProductInfo) + ".";
				throw new Exception(errorMessage);
			}

			ExportResultStatus statusProperty = ExportResultStatus.OK;
			ReportTreeNode storageNode = null;
			ReportTreeNode featureNode = null;
			ReportProperties properties = null;

			ExportResultStatus statusStorageCatalog;
			string featureTitle = string.Empty;
			ExportResultStatus statusGetFeature = ExportResultStatus.OK;
			// Each pass asks for one storage catalog, one property set and one device title, and
			// the loop stops after the first pass whose GetProperty status is not OK.
			// GetStorageCatalog is still called on that last pass, so a storage node returned
			// there is kept. The status of GetDeviceTitle is not checked, and its title labels
			// every feature collected in the same pass.
			do
			{
				statusStorageCatalog = callback.GetStorageCatalog(out storageNode);
				if (statusStorageCatalog == ExportResultStatus.OK)
				{
					if(storageNode!=null)
					{
						caseStorages.Add(storageNode);
					}
				}

				statusProperty = callback.GetProperty(out properties);
				callback.GetDeviceTitle(out featureTitle);
				if(statusProperty==ExportResultStatus.OK)
				{
					if(properties!=null)
					{
						deviceProperties.Add(properties);
					}

					// Pulls features until GetFeature returns a non-OK status. An OK status with a
					// null node is logged and skipped but does not end the loop; the terminating
					// status is logged too.
					do
					{
						statusGetFeature = callback.GetFeature(out featureNode);
						if(statusGetFeature==ExportResultStatus.OK && featureNode!=null)
						{
                            if (properties != null)
                            {
                                featureNode.Property = properties;
                            }
							// The node itself is the key, so returning the same node twice makes
							// Add throw.
							features.Add(featureNode, featureTitle);
						}
						else
						{
							Trace.WriteLine("Proceed: ExportResultStatus != OK");
							Trace.WriteLine(Convert.ToString(statusGetFeature));
						}
					}
					while(statusGetFeature==ExportResultStatus.OK);
				}
			
			}
			while(statusProperty==ExportResultStatus.OK);

			Microsoft.Office.Interop.Excel.Worksheet caseInfoSheet = null;
			try
			{
				// The workbook's active sheet becomes the case-information sheet. Storage sheets
				// are inserted after it first, and feature sheets are then inserted again starting
				// right after it. The final tab order is therefore case information, feature
				// sheets, storage sheets. Activate at the end brings the first sheet back to the
				// front.
				caseInfoSheet = (Microsoft.Office.Interop.Excel.Worksheet)objBook.ActiveSheet;
				FillInfoSheet(caseInfoSheet, caseInfo, productInfo, deviceProperties);
				FillCaseStorageSheet(objBook, caseInfoSheet, caseStorages);
				CreateFeatureSheets(objBook, caseInfoSheet, features);
				caseInfoSheet.Activate();
			}
			catch (Exception exc)
			{
				Trace.WriteLine("Proceed: ERROR.");
				Trace.WriteLine(exc.Message, exc.StackTrace);
				throw;
			}
			finally
			{
				// Only the sheet reference is released here; Generate still owns the workbook.
				if (caseInfoSheet != null)
				{
					if (System.Runtime.InteropServices.Marshal.IsComObject(caseInfoSheet))
					{
						System.Runtime.InteropServices.Marshal.ReleaseComObject(caseInfoSheet);
					}
					caseInfoSheet = null;
				}
			}
		}

		/// <summary>
		/// Adds one sheet per storage node, each inserted after the previous one. ValidateSheetName
		/// turns the repeated name into "Case Storage", "Case Storage1", "Case Storage2" and so on.
		/// Each node must be a ReportTableNode; otherwise FillGridInExcel fails on a null grid, and
		/// the exception is traced and rethrown.
		/// </summary>
		private void FillCaseStorageSheet(Microsoft.Office.Interop.Excel.Workbook objBook, 
			Microsoft.Office.Interop.Excel.Worksheet caseInfoSheet, List<ReportTreeNode> caseStorages)
		{
			try
			{
				string previousSheetName = caseInfoSheet.Name;
				Worksheet caseStorageWorksheet = caseInfoSheet;
				foreach (ReportTreeNode storageTable in caseStorages)
				{
					caseStorageWorksheet = (Microsoft.Office.Interop.Excel.Worksheet)objBook.Sheets.Add(missing_, 
						objBook.Sheets[previousSheetName], 1, Microsoft.Office.Interop.Excel.XlSheetType.xlWorksheet);
					// Gridlines are a window setting, so this line relies on the newly added sheet
					// being the active one.
					caseStorageWorksheet.Application.ActiveWindow.DisplayGridlines = false;
					string caseStorageSheetName = ValidateSheetName("Case Storage");
					caseStorageWorksheet.Name = caseStorageSheetName;
					previousSheetName = caseStorageSheetName;
					ReportTableNode tableNode = storageTable as ReportTableNode;
					string currentTitle = storageTable.Title;
					Microsoft.Office.Interop.Excel.Range currentGrid = FillGridInExcel(tableNode, currentTitle, caseStorageWorksheet);
					// graphics
					AddStyle(currentGrid, caseStorageWorksheet);
					if (System.Runtime.InteropServices.Marshal.IsComObject(currentGrid))
					{
						System.Runtime.InteropServices.Marshal.ReleaseComObject(currentGrid);
					}
					currentGrid = null;
					// The next sheet is placed after this one by its actual name. The range and
					// sheet references are released on every pass.
					previousSheetName = caseStorageWorksheet.Name;
					if (System.Runtime.InteropServices.Marshal.IsComObject(caseStorageWorksheet))
					{
						System.Runtime.InteropServices.Marshal.ReleaseComObject(caseStorageWorksheet);
					}
					caseStorageWorksheet = null;
				}
			}
			catch (Exception exc)
			{
				Trace.WriteLine("FillInfoSheet ERROR.");
				Trace.WriteLine(exc.Message, exc.StackTrace);
				throw;
			}
		}

		/// <summary>
		/// Writes a title line and a table into the sheet and returns the table range for styling.
		/// In 1-based cells, "Name:" and the title go in B2:C2, column headers go in row 4 starting
		/// at column C, and data starts in row 5. Example: 3 columns and 4 rows give a returned
		/// range of rows 4 to 8, columns 3 to 5.
		/// </summary>
		private Microsoft.Office.Interop.Excel.Range FillGridInExcel(ReportTableNode grid, string headerTitle,
			Microsoft.Office.Interop.Excel.Worksheet currentSheet)
		{
			int row = 2; // Excel 1 based

			currentSheet.Cells[row, 2] = "Name:";
			currentSheet.Cells[row, 3] = headerTitle;

			Microsoft.Office.Interop.Excel.Range titleRange = currentSheet.get_Range(currentSheet.Cells[row, 2], currentSheet.Cells[row, 3]);
			titleRange.Font.Bold = true;
			titleRange.Font.Size = "16";

			row += 2;
			int startRow = row;
			for (int c = 3; c < grid.Columns.Count + 3; c++)
			{
				currentSheet.Cells[row, c] = grid.Columns[c - 3].Title;
			}

			++row;

			int currentRow = row;
			foreach (ReportRow rowData in grid.Rows)
			{
				int col = 3;
				foreach (ReportCell cellData in rowData.Values)
				{
					// Only Image, Binary and BinaryDelete cells are Unicode-normalized. If their
					// column title, upper-cased in the current culture, is in modelNames_, the
					// text is upper-cased as well. This branch looks up grid.Columns by position,
					// so such rows need no more values than there are columns.
					if (cellData.Type == Model.Data.DataType.Image || cellData.Type == Model.Data.DataType.Binary
						|| cellData.Type == Model.Data.DataType.BinaryDelete)
					{
						string cellText = cellData.ToString().Normalize();
						if (modelNames_.Contains(grid.Columns[col - 3].Title.ToUpper(CultureInfo.CurrentCulture)))
						{
							cellText = cellData.ToString().ToUpper(CultureInfo.CurrentCulture).Normalize();
						}

						currentSheet.Cells[currentRow, col] = cellText;
					}
					else
					{
						currentSheet.Cells[currentRow, col] = cellData.ToString();
					}

					col++;
				}

				++currentRow;
			}

			// The range covers the header row plus one row per data row, and its width comes from
			// the column count rather than from row lengths.
			Microsoft.Office.Interop.Excel.Range gridRange = currentSheet.get_Range(currentSheet.Cells[startRow, 3],
				currentSheet.Cells[startRow + grid.Rows.Count, 3 + grid.Columns.Count - 1]);

			// Selecting column A of the first data row and freezing panes keeps rows 1 to 4, the
			// title and the headers, fixed while scrolling. This acts on the active window.
			currentSheet.get_Range(currentSheet.Cells[startRow + 1, 1], currentSheet.Cells[startRow + 1, 1]).Select();
			currentSheet.Application.ActiveWindow.FreezePanes = true;

			return gridRange;
		}

		/// <summary>
		/// Each child node of each feature becomes its own sheet, named from the node title through
		/// ValidateSheetName and chained after the case-information sheet. Every sheet from one
		/// feature shows that feature's device title in its header. The child nodes must be
		/// ReportTableNode instances.
		/// </summary>
		private void CreateFeatureSheets(Microsoft.Office.Interop.Excel.Workbook objBook, Microsoft.Office.Interop.Excel.Worksheet caseInfoSheet, 
			Dictionary<ReportTreeNode, string> features)
		{
			Microsoft.Office.Interop.Excel.Worksheet featureSheet = caseInfoSheet;

			string previousSheetName = caseInfoSheet.Name;
			try
			{
				foreach (KeyValuePair<ReportTreeNode, string> pair in features)
				{
					string headerTitle = pair.Value;
					foreach (ReportTreeNode node in pair.Key.Nodes)
					{
						featureSheet = (Microsoft.Office.Interop.Excel.Worksheet)objBook.Sheets.Add(missing_, 
							objBook.Sheets[previousSheetName], 1, Microsoft.Office.Interop.Excel.XlSheetType.xlWorksheet);
						string featureSheetName = ValidateSheetName(node.Title);
						featureSheet.Name = featureSheetName;
						featureSheet.Application.ActiveWindow.DisplayGridlines = false;
						ReportTableNode tableNode = node as ReportTableNode;
						Microsoft.Office.Interop.Excel.Range currentGrid = FillGridInExcel(tableNode, headerTitle, featureSheet);
						currentGrid.Select();
						// graphics
						AddStyle(currentGrid, featureSheet);
						if (System.Runtime.InteropServices.Marshal.IsComObject(currentGrid))
						{
							System.Runtime.InteropServices.Marshal.ReleaseComObject(currentGrid);
						}
						currentGrid = null;
						previousSheetName = featureSheet.Name;
						if (System.Runtime.InteropServices.Marshal.IsComObject(featureSheet))
						{
							System.Runtime.InteropServices.Marshal.ReleaseComObject(featureSheet);
						}
						featureSheet = null;
					}
				}
			}
			catch (Exception exc)
			{
				Trace.WriteLine("CreateFeatureSheets ERROR.");
				Trace.WriteLine(exc.Message, exc.StackTrace);
				throw;
			}
			finally
			{
				// Releases a sheet still held when an exception interrupts the loop; after a
				// normal pass featureSheet is already null.
				if (featureSheet != null)
				{
					if (System.Runtime.InteropServices.Marshal.IsComObject(featureSheet))
					{
						System.Runtime.InteropServices.Marshal.ReleaseComObject(featureSheet);
					}
					featureSheet = null;
				}
			}
		}

		/// <summary>
		/// http://support.microsoft.com/default.aspx?scid=kb;EN-US;q323814
		/// </summary>
		/// <param name="gridTitle"></param>
		/// <returns></returns>
		private string ValidateSheetName(string gridTitle)
		{
			// Returns a sheet name not handed out before in this run. Names are compared without
			// regard to case through upper-case keys in sheetNames_, which counts how often each
			// name was requested. Titles longer than sheetNameSize_ are cut first.
			string validTitle = gridTitle;
			if (validTitle.Length > sheetNameSize_)
			{
				validTitle = gridTitle.Substring(0, sheetNameSize_);
			}

			int sameTitleCount = 1;
            // On a repeat, the count is raised, count-1 is appended as a suffix, and the suffixed
            // name is checked again by recursion. Example: the first "Case Storage" is stored with
            // 1 and returned. The second finds 1, stores 2, and tries "Case Storage1", which is
            // new and is returned. The third yields "Case Storage2".
            if (sheetNames_.TryGetValue(validTitle.ToUpper(), out sameTitleCount))
			{
                sheetNames_.Remove(validTitle.ToUpper());
                sheetNames_.Add(validTitle.ToUpper(), ++sameTitleCount);

				int incrementLength = Convert.ToString(sameTitleCount - 1).Length;
				// A title that already fills sheetNameSize_ is cut again to leave room for the
				// suffix digits, so the result stays at that length.
				if (validTitle.Length == sheetNameSize_)
				{
					validTitle = gridTitle.Substring(0, sheetNameSize_ - incrementLength);
				}

				validTitle += (sameTitleCount - 1);
				validTitle = ValidateSheetName(validTitle);
			}
			else
			{
				// TryGetValue sets the out value to 0 on a miss, so the count is set back to 1
				// before storing.
				sameTitleCount = 1;
                sheetNames_.Add(validTitle.ToUpper(), sameTitleCount);
			}

			return validTitle;
		}

		/// <summary>
		/// AutoFit runs before the width cap, so columns first take their content width and only
		/// too-wide ones are then limited to headerEtalonWidth_. WrapText runs last so that capped
		/// columns wrap their text. Header styling covers only the first row of the range.
		/// </summary>
		private void AddStyle(Microsoft.Office.Interop.Excel.Range currentGrid, Microsoft.Office.Interop.Excel.Worksheet currentSheet)
		{
			currentGrid.Columns.AutoFit();
			currentGrid.BorderAround(XlLineStyle.xlContinuous, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, XlColorIndex.xlColorIndexAutomatic);
			Trace.WriteLine("Sheet - " + currentSheet.Name + ":");
			Trace.WriteLine("     BorderAround done.");

			currentGrid.Borders[XlBordersIndex.xlInsideVertical].LineStyle = XlLineStyle.xlContinuous;
			Trace.WriteLine("     InsideVertical.LineStyle done.");
			currentGrid.Borders[XlBordersIndex.xlInsideVertical].Weight = XlBorderWeight.xlHairline;

			currentGrid.Borders[XlBordersIndex.xlInsideHorizontal].LineStyle = XlLineStyle.xlContinuous;
			Trace.WriteLine("     InsideHorizontal.LineStyle done.");
			currentGrid.Borders[XlBordersIndex.xlInsideHorizontal].Weight = XlBorderWeight.xlHairline;

			for (int c = 0; c < currentGrid.Columns.Count; c++)
			{
				Microsoft.Office.Interop.Excel.Range currentCell = currentSheet.get_Range(
					currentSheet.Cells[currentGrid.Row, currentGrid.Column + c],
					currentSheet.Cells[currentGrid.Row, currentGrid.Column + c]);
				currentCell.BorderAround(XlLineStyle.xlContinuous, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, XlColorIndex.xlColorIndexAutomatic);
				currentCell.Font.Bold = true;

				// A failure to set the fill is ignored, so the header cell still gets its border,
				// bold font and width limit.
				try
				{
					currentCell.Interior.Color = yellowColor_;
				}
				catch (Exception)
				{}
			
				// A single cell's ColumnWidth is the width of its whole column, so the cap applies
				// to the full column.
				double width = (double)currentCell.ColumnWidth;
				if(width > headerEtalonWidth_)
				{
					currentCell.ColumnWidth = headerEtalonWidth_;
				}
			}

			currentGrid.WrapText = true;
		}

		/// <summary>
		/// Lays out the first sheet from column C. With case info present, the sheet name goes in
		/// C2 and fifteen label/value pairs start at row 4, with labels taken from
		/// resourceManager_. Without case info, the "Devices:" heading goes in C2. Device blocks
		/// start two rows below the heading, with a blank row between blocks.
		/// </summary>
		private void FillInfoSheet(Microsoft.Office.Interop.Excel.Worksheet caseInfoSheet, 
			CaseInfo caseInfo, ProductInfo productInfo, List<ReportProperties> deviceProperties)
		{
			try
			{
				caseInfoSheet.Name = "Case Information";
				caseInfoSheet.Application.ActiveWindow.DisplayGridlines = false;

				int row = 2;
				int col = 3;

				int caseInfoRow = row;

				int caseInfoColumn = col;
				if (caseInfo != null)
				{
					caseInfoSheet.Cells[row, col] = caseInfoSheet.Name;

					Microsoft.Office.Interop.Excel.Range tempRange = caseInfoSheet.get_Range(caseInfoSheet.Cells[row, col], caseInfoSheet.Cells[row, col]);
					tempRange.Select();
					
					tempRange.Font.Bold = true;
					tempRange.Font.Size = "16";
					row += 2;
				
					int count = 0;
					caseInfoSheet.Cells[row + count, col] = resourceManager_.GetString("WizardCaseInfo.CaseInfo.CaseNumber");
					caseInfoSheet.Cells[row + count, col + 1] = caseInfo.CASE_NUMBER;
					count++;
					caseInfoSheet.Cells[row + count, col] = resourceManager_.GetString("WizardCaseInfo.CaseInfo.PropertyEvidenceNumber");
					caseInfoSheet.Cells[row + count, col + 1] = caseInfo.EVIDENCE_NUMBER;
					count++;
					caseInfoSheet.Cells[row + count, col] = resourceManager_.GetString("WizardCaseInfo.CaseInfo.DeviceInfo");
					caseInfoSheet.Cells[row + count, col + 1] = caseInfo.DEVICE_INFORMATION;
					count++;
					caseInfoSheet.Cells[row + count, col] = resourceManager_.GetString("WizardCaseInfo.CaseInfo.CompanyAgency");
					caseInfoSheet.Cells[row + count, col + 1] = caseInfo.COMPANY;
					count++;
					caseInfoSheet.Cells[row + count, col] = resourceManager_.GetString("WizardCaseInfo.CaseInfo.Examiner");
					caseInfoSheet.Cells[row + count, col + 1] = caseInfo.EXAMINER;
					count++;
					caseInfoSheet.Cells[row + count, col] = resourceManager_.GetString("WizardCaseInfo.CaseInfo.Address1");
					caseInfoSheet.Cells[row + count, col + 1] = caseInfo.ADDRESS1;
					count++;
					caseInfoSheet.Cells[row + count, col] = resourceManager_.GetString("WizardCaseInfo.CaseInfo.Address2");
					caseInfoSheet.Cells[row + count, col + 1] = caseInfo.ADDRESS2;
					count++;
					caseInfoSheet.Cells[row + count, col] = resourceManager_.GetString("WizardCaseInfo.CaseInfo.City");
					caseInfoSheet.Cells[row + count, col + 1] = caseInfo.CITY;
					count++;
					caseInfoSheet.Cells[row + count, col] = resourceManager_.GetString("WizardCaseInfo.CaseInfo.State");
					caseInfoSheet.Cells[row + count, col + 1] = caseInfo.STATE;
					count++;
					caseInfoSheet.Cells[row + count, col] = resourceManager_.GetString("WizardCaseInfo.CaseInfo.Zip");
					caseInfoSheet.Cells[row + count, col + 1] = caseInfo.ZIP;
					count++;
					caseInfoSheet.Cells[row + count, col] = resourceManager_.GetString("WizardCaseInfo.CaseInfo.Country");
					caseInfoSheet.Cells[row + count, col + 1] = caseInfo.COUNTRY;
					count++;
					caseInfoSheet.Cells[row + count, col] = resourceManager_.GetString("WizardCaseInfo.CaseInfo.Phone");
					caseInfoSheet.Cells[row + count, col + 1] = caseInfo.PHONE;
					count++;
					caseInfoSheet.Cells[row + count, col] = resourceManager_.GetString("WizardCaseInfo.CaseInfo.Fax");
					caseInfoSheet.Cells[row + count, col + 1] = caseInfo.FAX;
					count++;
					caseInfoSheet.Cells[row + count, col] = resourceManager_.GetString("WizardCaseInfo.CaseInfo.Email");
					caseInfoSheet.Cells[row + count, col + 1] = caseInfo.EMAIL;
					count++;
					caseInfoSheet.Cells[row + count, col] = resourceManager_.GetString("WizardCaseInfo.CaseInfo.ExaminerInfo");
					caseInfoSheet.Cells[row + count, col + 1] = caseInfo.EXAMINERINFO;
					count++;

					// Example: a SubItemsCount of 15 puts the "Devices:" heading at row 20,
					// leaving row 19 blank below the pairs.
					caseInfoRow = row + caseInfo.SubItemsCount + 1;
				}


				caseInfoSheet.Cells[caseInfoRow, caseInfoColumn] = "Devices:";
				Microsoft.Office.Interop.Excel.Range titleRangeInfo = caseInfoSheet.get_Range(caseInfoSheet.Cells[caseInfoRow, caseInfoColumn], caseInfoSheet.Cells[caseInfoRow, caseInfoColumn]);
				titleRangeInfo.Select();
					
				titleRangeInfo.Font.Bold = true;
				titleRangeInfo.Font.Size = "16";
				caseInfoRow = caseInfoRow + 2;

				List<Microsoft.Office.Interop.Excel.Range> deviceRanges = new List<Microsoft.Office.Interop.Excel.Range>();
				for (int i = 0; i < deviceProperties.Count; i++)
				{
					int count = 0;
					// Each device row supplies its first two values as label and value, so every
					// row needs at least two values.
					foreach(ReportRow rowData in deviceProperties[i].Rows)
					{
						caseInfoSheet.Cells[caseInfoRow + count, caseInfoColumn] = rowData.Values[0].ToString();
						caseInfoSheet.Cells[caseInfoRow + count, caseInfoColumn + 1] = rowData.Values[1].ToString();
						count++;
					}

					Microsoft.Office.Interop.Excel.Range tempRange = caseInfoSheet.get_Range(caseInfoSheet.Cells[caseInfoRow, caseInfoColumn], caseInfoSheet.Cells[caseInfoRow + deviceProperties[i].Rows.Count - 1, caseInfoColumn + 1]);
					deviceRanges.Add(tempRange);

					// Moves two rows past the block, which leaves one blank row before the next
					// block.
					caseInfoRow = caseInfoRow + deviceProperties[i].Rows.Count + 2;
				}

				// The footer goes one row above caseInfoRow. Example: a block in rows 22 to 24
				// leaves caseInfoRow at 27, so the footer lands in row 26 after blank row 25. With
				// no devices it sits directly under the heading.
				int infoRowCount = caseInfoRow - 1;
				int infoColumnCount = col;
				if (productInfo != null)
				{
					caseInfoSheet.Cells[infoRowCount, infoColumnCount] = "Generated by " + productInfo.ProductName + " " + productInfo.ProductVersion;
				}

				// Columns are fitted before the grids are drawn, so DrawPropertyGrid's width cap
				// applies to the fitted widths.
				Microsoft.Office.Interop.Excel.Range usedRange = caseInfoSheet.UsedRange;
				usedRange.Columns.AutoFit();
				
				if (caseInfo != null)
				{
					// Here row is still 4, so the grid covers the SubItemsCount pair rows in
					// columns C and D.
					Microsoft.Office.Interop.Excel.Range tempRange = caseInfoSheet.get_Range(
						caseInfoSheet.Cells[row, col],
						caseInfoSheet.Cells[row + caseInfo.SubItemsCount - 1, col + 1]);
					tempRange.Select();
					DrawPropertyGrid(tempRange, caseInfoSheet);
				}

				foreach (Microsoft.Office.Interop.Excel.Range range in deviceRanges)
				{
					DrawPropertyGrid(range, caseInfoSheet);
				}
			}
			catch (Exception exc)
			{
				Trace.WriteLine("FillInfoSheet ERROR.");
				Trace.WriteLine(exc.Message, exc.StackTrace);
				throw;
			}
		}

		/// <summary>
		/// Treats the range as a two-column label/value block: it draws outer and inner borders,
		/// fills the label column, caps the value column at headerEtalonWidth_ and wraps the text.
		/// </summary>
		private void DrawPropertyGrid(Microsoft.Office.Interop.Excel.Range caseInfoRange, 
			Microsoft.Office.Interop.Excel.Worksheet currentSheet)
		{
			caseInfoRange.BorderAround(XlLineStyle.xlContinuous, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, XlColorIndex.xlColorIndexAutomatic);

			caseInfoRange.Borders[XlBordersIndex.xlInsideVertical].LineStyle = XlLineStyle.xlContinuous;
			caseInfoRange.Borders[XlBordersIndex.xlInsideVertical].Weight = XlBorderWeight.xlHairline;

			caseInfoRange.Borders[XlBordersIndex.xlInsideHorizontal].LineStyle = XlLineStyle.xlContinuous;
			caseInfoRange.Borders[XlBordersIndex.xlInsideHorizontal].Weight = XlBorderWeight.xlHairline;

			int count = 1;
			try
			{
				Trace.WriteLine("Columns counting");
				int columnCount = caseInfoRange.Columns.Count;
				Trace.WriteLine("Rows counting");
				// count is the offset of the last row from the first; a 15-row block gives 14, so
				// label cells run from Row to Row+14.
				count = caseInfoRange.Rows.Count - 1;
				Trace.WriteLine("Rows count done.");
			}
			catch (Exception exc)
			{
				Trace.WriteLine("Row counting Error.");
				Trace.WriteLine(exc.Message, exc.StackTrace);
				throw;
			}
			
			Microsoft.Office.Interop.Excel.Range tempRange = currentSheet.get_Range(currentSheet.Cells[caseInfoRange.Row, caseInfoRange.Column],
				currentSheet.Cells[caseInfoRange.Row + count, caseInfoRange.Column]);
			Trace.WriteLine("Header range created.");
			tempRange.Interior.Color = yellowColor_;
			Trace.WriteLine("Color set.");

			Microsoft.Office.Interop.Excel.Range valueRange = currentSheet.get_Range(currentSheet.Cells[caseInfoRange.Row, caseInfoRange.Column + 1],
				currentSheet.Cells[caseInfoRange.Row + count, caseInfoRange.Column + 1]);
			Trace.WriteLine("Value range created.");

			double width = (double)valueRange.ColumnWidth;
			if(width > headerEtalonWidth_)
			{
				valueRange.ColumnWidth = headerEtalonWidth_;
			}

			// Wrapping is applied after the width cap so that long values break inside the capped
			// column.
			caseInfoRange.WrapText = true;
		}

		private CaseInfo CreateCaseInfo()
		{
			CaseInfo caseInfo = new CaseInfo();
			
			return caseInfo;
		}

		#region private members
		/// <summary>
		/// Set by Initialize; it is the target path for SaveAs.
		/// </summary>
		private string fileName_;
		
		/// <summary>
		/// Passed wherever an Excel COM method takes an optional argument, so that Excel applies
		/// its default.
		/// </summary>
		private object missing_ = System.Reflection.Missing.Value;

		// for all strings in reports
		private GALRALIX.ResourceManager resourceManager_ = GALRALIX.ResourceManager.Instance;

		/// <summary>
		/// Fill used for table header cells in AddStyle and for the label column in
		/// DrawPropertyGrid.
		/// </summary>
		private const int yellowColor_ = 0xCCFFFF;

		/// <summary>
		/// Upper bound on column width, applied after AutoFit.
		/// </summary>
		private const int headerEtalonWidth_ = 35;

        /// <summary>
        /// Maps each upper-case sheet name to how many times it was requested; Generate replaces it
        /// for each run.
        /// </summary>
        private Dictionary<string, int> sheetNames_ = new Dictionary<string, int>();
		/// <summary>
		/// Upper-case column titles whose binary-type cells are upper-cased; Initialize fills it.
		/// </summary>
		private List<string> modelNames_ = new List<string>();
		/// <summary>
		/// Maximum sheet-name length that ValidateSheetName produces, suffix included.
		/// </summary>
		private const int sheetNameSize_ = 28;
		#endregion

	}
}
