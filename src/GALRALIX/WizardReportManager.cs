/*
 * Builds reports from a storage model using report schemes loaded from disk. It keeps the selected
 * type, scheme, mode and target, and it starts each report on a separate thread. Proceed starts a
 * thread that runs Report. Report packs the options into ReportSettings and calls ReportTo.
 * ReportTo converts the storage tree into ExportLibrary report nodes, writes binary values,
 * attachments and helper images into a side folder, serializes the tree to XML, and hands the
 * stylesheet and the XML to the report library; XLS goes through a separate generator instead.
 * Progress, completion, failure and abort are raised as events, and MessageLock stays true from
 * Proceed until one of the finishing events. The mutex that guards each node's binary saving is
 * recreated by every ReportTo and exposed as ReportMutex.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Foundation.Diagnostics;

using ExportLibrary;

namespace GALRALIX
{
	public class WizardReportManager
	{
		#region Subtypes

		public delegate void AbortedEventHandler();
		public delegate void ReportingEventHandler();
		public delegate void ReportedEventHandler();
		/// <summary>
		/// Report passes false as result and the exception message as text.
		/// </summary>
		public delegate void FailedEventHandler(bool result, string text);

		/// <summary>
		/// Raised by Open once for each subdirectory that yielded schemes, with the directory name
		/// and its schemes already sorted.
		/// </summary>
		public delegate void OpeningEventHandler(string Name, List<Scheme> Schemes);
		public delegate void OpenedEventHandler();
		public delegate void ClosedEventHandler();
		public delegate void TargetChangedEventHandler(string Target);
		public delegate void ModeChangedEventHandler(WizardReport.ReportMode Mode);

		public delegate void SelTypeChangedEventHandler(string Type);
		public delegate void SelSchemeChangedEventHandler(Scheme Scheme);
		/// <summary>
		/// The shown callers pass percentages between 0 and 100; text is empty or null in every
		/// shown call.
		/// </summary>
		public delegate void ProgressChangedEventHandler(Int32 progress, String text);

		/// <summary>Represents the possible sorting types for bookmarks.</summary>
		public enum BookmarkSortingTypes
		{
			/// <summary>Invalid</summary>
			None,
			/// <summary>Name</summary>
			ByName,
			/// <summary>Node name</summary>
			ByNodeName,
			/// <summary>Description</summary>
			ByDescription,
			/// <summary>Creation type (manual/auto)</summary>
			BySelection,
			/// <summary>Creation time</summary>
			ByCreationTime,
			/// <summary>Last edited time</summary>
			ByLastEditedTime
		}

		#endregion

		#region Events

		/// <summary>
		/// Aborted, Reported and Failed are raised from Report, which runs on the report thread, so
		/// their handlers run on that thread rather than on the caller's.
		/// </summary>
		public event AbortedEventHandler Aborted;
		public event ReportingEventHandler Reporting;
		public event ReportedEventHandler Reported;
		public event FailedEventHandler Failed;

		public event OpeningEventHandler Opening;
		public event OpenedEventHandler Opened;
		public event ClosedEventHandler Closed;
		public event TargetChangedEventHandler TargetChanged;
		public event ModeChangedEventHandler ModeChanged;
		public event SelTypeChangedEventHandler SelectedTypeChanged;
		public event SelSchemeChangedEventHandler SelectedSchemeChanged;
		public event ProgressChangedEventHandler ProgressChanged;

		#endregion

		#region Constants

		/// <summary>
		/// A scheme is an .xslt file with a companion .dio file of the same base name; ReadScheme
		/// returns null when the .dio is absent.
		/// </summary>
		private const string SchemeExt = ".xslt";
		private const string DescriptionExt = ".dio";

		#endregion

		#region Variables

		/// <summary>
		/// Read by SortBookmarks during the next non-XLS report and then reset to None, so a chosen
		/// order applies to one report only.
		/// </summary>
		public BookmarkSortingTypes BookmarkSortingType = BookmarkSortingTypes.None;

		/// <summary>
		/// Maps each type name, which Open takes from a scheme subdirectory's name, to that
		/// directory's schemes; SelectedScheme searches it to recover the type of a scheme.
		/// </summary>
		SchemesMap _collection = new SchemesMap();

		/// <summary>
		/// SelectedScheme keeps these two in step by recomputing _type, while setting SelectedType
		/// alone leaves _scheme as it is.
		/// </summary>
		string _type = null;
		Scheme _scheme = null;

		private WizardReport.ReportMode _mode;
		/// <summary>
		/// Thread created by Proceed. Abort and ReportThread act on the latest one, and it stays
		/// null until the first Proceed.
		/// </summary>
		private System.Threading.Thread _report = null;

		/// <summary>
		/// Re-initialized by each ReportTo to map the per-node increments from SaveBinaryRecurrent
		/// onto the 10 to 70 percent band.
		/// </summary>
		private ProgressScaler progressScaler = new ProgressScaler();

		string _target = "";

		private System.Windows.Forms.Form reportForm;

		/// <summary>
		/// Set by Proceed and cleared by OnAborted, OnReported and OnFailed once their handlers
		/// have returned.
		/// </summary>
		private bool messagelock = false;
		private bool includeCaseInfo = true;
		private bool includeAttachments = true;
		private bool includeProductInfo = true;
		private bool includeEmptyTables = true;
		private bool openAfterGeneration = true;
		private bool ifNeedBack = false;

		/// <summary>
		/// A new instance is created by every ReportTo, so ReportMutex returns null before the
		/// first report and a different object after each one.
		/// </summary>
		private System.Threading.Mutex threadmutex;

		#endregion

		#region Constructor
		/// <summary>
		/// These assignments repeat the field initializers. IncludeEmptyTables, OpenAfterGeneration
		/// and IfNeedBack keep the values from their initializers alone.
		/// </summary>
		public WizardReportManager()
		{
			// default property values
			IncludeCaseInfo = true;
			IncludeAttachments = true;
			IncludeProductInfo = true;
		}
		#endregion

		#region Exported Properties

		public bool MessageLock
		{
			get
			{
				return this.messagelock;
			}
		}

		public System.Threading.Thread ReportThread
		{
			get
			{
				return this._report;
			}
		}

		public string SelectedType
		{
			get { return _type; }
			// Raises SelectedTypeChanged on every assignment, even when the value is unchanged,
			// and does not touch _scheme.
			set
			{
				_type = value;
				OnSelectedTypeChanged(_type);
			}
		}

		public System.Threading.Mutex ReportMutex
		{
			get
			{
				return this.threadmutex;
			}
		}

		public Scheme SelectedScheme
		{
			get { return _scheme; }
			// The type is cleared first and then set to the first map key whose collection
			// contains the scheme. A null scheme, or one found in no collection, leaves the type
			// null. _scheme is stored before either event fires, and SelectedTypeChanged is raised
			// before SelectedSchemeChanged, so type handlers already see the new scheme.
			set
			{
				_scheme = value;
				_type = null;
				if (value != null)
				{
					string[] keys = _collection.Keys;
					foreach (string name in keys)
					{
						FilesCollection c = _collection[name];
						if (c.Contains(value))
						{
							_type = name;
							break;
						}
					}
				}

				OnSelectedTypeChanged(_type);
				OnSelectedSchemeChanged(value);
			}
		}

		public WizardReport.ReportMode Mode
		{
			get { return _mode; }
			// Raises ModeChanged on every assignment. Report treats only ReportMode.Selected as a
			// checked-items-only report; every other mode takes the whole tree.
			set
			{
				_mode = value;
				OnModeChanged(_mode);
			}
		}

		public string Target
		{
			get { return _target; }
			// Report passes this value as the first ReportSettings argument. TargetChanged fires
			// on every assignment.
			set
			{
				_target = value;
				OnTargetChanged(_target);
			}
		}

		public bool IncludeCaseInfo
		{
			get {return includeCaseInfo;}
			set {includeCaseInfo = value;}
		}

		/// <summary>
		/// Report combines this flag with the scheme's WithoutAttachments, so a scheme can turn
		/// attachments off even when this property is true.
		/// </summary>
		public bool IncludeAttachments
		{
			get {return includeAttachments;}
			set {includeAttachments = value;}
		}

		public bool IncludeProductInfo
		{
			get {return includeProductInfo;}
			set {includeProductInfo = value;}
		}

		public bool OpenAfterGeneration
		{
			get {return openAfterGeneration;}
			set {openAfterGeneration = value;}
		}

		public bool IfNeedBack
		{
			get {return ifNeedBack;}
			set {ifNeedBack = value;}
		}

		public bool IncludeEmptyTables
		{
			get {return includeEmptyTables;}
			set {includeEmptyTables = value;}
		}

		#endregion

		#region Export Service - fill simcard acq data
		private void AddToDevideAcqInfo()
		{
			foreach (Model.Data.TreeItem node in Common.Model.Root) 
			{
				foreach (KeyValuePair<Model.Data.PropertyCell, Model.Data.PropertyCell> property in node.Properties) 
				{
					if (property.Key.ToString() == "[internal]AcqResult")
					{
					}
				}
			}
		}
		#endregion

		#region Exported methods
		#region Report methods

		/// <summary>
		/// Shows the form from the GUI factory modally and disposes it once the dialog closes.
		/// </summary>
		public void ShowDialog(System.Windows.Forms.Form parentForm)
		{
			Common.Manager.SelectedNode = Common.Manager.SelectedNode;
			reportForm = Manager.GUIFactory.CreateReportForm();
			reportForm.ShowDialog(parentForm);
			reportForm.Dispose();
		}

		/// <summary>
		/// Thread entry started by Proceed. Reads _scheme for the file path and flags, so a null
		/// scheme ends in the Failed path through the catch below. After ReportTo returns, progress
		/// is set to 100 and Reported is raised; an abort or an exception instead raises Aborted or
		/// Failed and returns early.
		/// </summary>
		private void Report()
		{
			OnReporting(); 

			OnProgressChanged(0, "");
			try
			{
				AddToDevideAcqInfo();

				// create report settings
				ReportSettings settings = new ReportSettings(this._target, this._scheme.File.FullName,
					this._mode == WizardReport.ReportMode.Selected, this._type, Common.ResourceManager.GetString("Application.Name.Full"),
					this.IncludeCaseInfo, this.IncludeAttachments && !this._scheme.WithoutAttachments, this.IncludeProductInfo,
					this._scheme.ShowUnparsed, this._scheme.SaveBinaryNodeTypes, this.IncludeEmptyTables);
				this.ReportTo(false, settings);
			}
			catch (System.Threading.ThreadAbortException)
			{
				// ResetAbort cancels the pending abort so the thread can raise Aborted and return
				// normally; without it, the runtime rethrows the abort at the end of the catch
				// block.
				System.Threading.Thread.ResetAbort();
				OnAborted();
				return;
			}
			catch (Exception ex)
			{
				OnFailed(false, ex.Message);

				return;
			}

			OnProgressChanged(100, "");
			OnReported();
		}

		/// <summary>
		/// Works depth first, removing subdirectories before the directory's own files and the
		/// directory itself. A file that cannot be deleted is traced and skipped. Directory.Delete
		/// then fails on the directory that is not empty, and the outer catch traces that too, so
		/// this method does not throw.
		/// </summary>
		private void DeleteSubDirectories(string dirName)
		{
			try 
			{
				if (Directory.Exists(dirName)) 
				{
					string[] dirms = Directory.GetDirectories(dirName);
					foreach (string dirm in dirms) 
					{
						this.DeleteSubDirectories(dirm);
					}

					// Remove all files from directory
					string[] files = Directory.GetFiles(dirName);
					foreach(string fileName in files) 
					{
						try 
						{
							File.Delete(fileName);
						}
						catch (Exception ex) 
						{
							System.Diagnostics.Trace.WriteLine("DeleteFiles:");
							System.Diagnostics.Trace.WriteLine(ex.Message, ex.StackTrace);
						}
					}

					// Remove directory
					Directory.Delete(dirName);
				}
			}

			catch (Exception ex) 
			{
				System.Diagnostics.Trace.WriteLine("DeleteSubDirectories:");
				System.Diagnostics.Trace.WriteLine(ex.Message, ex.StackTrace);
			}
		}

		/// <summary>
		/// Removes the side folder, the .xml unless saveXml is set, and the file at htmlFile.
		/// ReportTo calls it on every failure and, for PDF, again in its finally block.
		/// </summary>
		private void ClearAllFiles(string dirName, bool saveXml, string xmlFile, string htmlFile)
		{
			if (Directory.Exists(dirName)) DeleteSubDirectories(dirName);
			if (!saveXml)
			{
				if (File.Exists(xmlFile))
				{
					File.Delete(xmlFile);
				}
			}
			if (File.Exists(htmlFile))
			{
				File.Delete(htmlFile);
			}
		}

		/// <summary>
		/// Reads the binary, writes it as a JPEG under a unique name in dirName, and writes nothing
		/// when the binary is empty. Every failure is traced instead of thrown, so one unreadable
		/// image does not stop the report.
		/// </summary>
		private void SaveGaleryImage(ReportBinaryNode parentNode, Model.Data.Binary binary, string dirName, string htmlDirName) 
		{
			MemoryStream convertedInnerStream = null;
			Stream binaryStream = Stream.Null;
			try
			{
				binaryStream = binary.ToStream();
				if (binaryStream.Length != 0)
				{
					// The data is copied into a memory stream that stays open while the Image uses
					// it; the finally block closes it only after the using block has disposed the
					// image.
					convertedInnerStream = new MemoryStream();
					Utils.Utils.Copy(binaryStream, convertedInnerStream);

					using (System.Drawing.Image image = System.Drawing.Image.FromStream(convertedInnerStream, false, false))
					{
						string fileName = DSUtils.CreateUniqueFileName(binary, dirName, true);
						fileName = dirName + Path.DirectorySeparatorChar + fileName;

						// if raw image format .TIFF - save is as .JPEG
						if ( image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Tiff) ) 
						{
							// convert .TIFF to .JPEG
							System.Drawing.Bitmap convertableBitmap = new System.Drawing.Bitmap(image);
							convertableBitmap.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
							convertableBitmap.Dispose();
						}
						else 
						{
							// save as it is
							image.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
						}
						image.Dispose();
					}
				}
			}
			catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine("[EXEPTION]: Failed in SaveBinaryRecurrent. {0}", e.Message);
				System.Diagnostics.Trace.WriteLine("[EXEPTION]: Failed in SaveBinaryRecurrent StackTrace. {0}", e.StackTrace);
			}
			finally
			{
				// Stream.Null marks a stream that was never opened, so only a real stream gets
				// closed.
				if (binaryStream != Stream.Null)
				{
					binaryStream.Close();
				}

				if (convertedInnerStream != null)
				{
					convertedInnerStream.Close();
				}
			}
		}

		/// <summary>
		/// Walks the report tree and stores link names on the nodes while it writes their data into
		/// dirName. In a PDF report, a binary node with Graphics data is saved as a JPEG. Other
		/// binaries get a raw file plus a .txt preview, and qualifying tables go through SaveGrid.
		/// Only Root, Device and Subroot nodes are descended, so children of tables and binaries
		/// are never visited.
		/// </summary>
		private void SaveBinaryRecurrent(ReportTreeNode parentNode, ReportSettings settings, string dirName, string htmlDirName) 
		{
			// in mutex block
			threadmutex.WaitOne();
			progressScaler.Increment();

			// A node qualifies when the settings list its node type for binary saving, or when it
			// is a table of any type.
			if (settings.NeedSaveNodeBinary(parentNode.NodeType) || parentNode is ReportTableNode)
			{
				// save binary
				if ( parentNode.Meaning == Model.Data.Meaning.Binary )
				{
					Model.Data.Binary binary = parentNode.TreeItem as Model.Data.Binary;
					if (GetReportType(settings.Type) == Reports.ReportType.PDF && binary != null && binary.DataType == Model.Data.DataType.Graphics )
					{
						this.SaveGaleryImage((parentNode as ReportBinaryNode), binary, dirName, htmlDirName);
					}
					else
					{
						this.SaveValue(parentNode, parentNode.TreeItem, dirName, htmlDirName);
					}
				}
					// save table that includes binary data
				else if ( parentNode.Meaning == Model.Data.Meaning.Table )
				{
					this.SaveGrid(parentNode as ReportTableNode, dirName, htmlDirName);
				}
			}

			threadmutex.ReleaseMutex();
			// in mutex block

			// proccess child nodes
			if (parentNode.Meaning == Model.Data.Meaning.Root ||
				parentNode.Meaning == Model.Data.Meaning.Device ||
				parentNode.Meaning == Model.Data.Meaning.Subroot)
			{
				foreach(ReportTreeNode chNode in parentNode.Nodes)
				{
					this.SaveBinaryRecurrent(chNode, settings, dirName, htmlDirName);
				}
			}
		}

		private void SaveGrid(ReportTableNode grid, string dirName, string htmlDirName)
		{
			// rowInd advances only for rows that were kept, which keeps it aligned with grid.Rows.
			int rowInd = 0;
			int modelRowCount = 0;
			foreach(Model.Data.Row countedRow in (Model.Data.Table)((ReportTableNode)grid).TreeItem)
			{
				modelRowCount++;
			}
			// When the grid holds fewer rows than the table, FillTable kept only checked rows.
			bool allRows = grid.Rows.Count == modelRowCount;
			// Report rows and cells are matched to model rows and cells by position. grid.Rows[n]
			// must correspond to the nth included row of the table.
			foreach(Model.Data.Row treeItemRow in (Model.Data.Table)((ReportTableNode)grid).TreeItem)
			{
				if (!allRows && ((Model.Data.AbstractItemModel)treeItemRow).CheckState != Model.Data.CheckState.Checked)
				{
					continue;
				}
				ReportRow row = grid.Rows[rowInd];

				int colInd = 0;
				// Cells are matched by column position, so each grid row must hold at least as
				// many cells as its model row.
				foreach(Model.Data.Cell treeItemCell in treeItemRow)
				{
					ReportCell cell = row.Values[colInd];
					SaveValueCell(grid, cell, treeItemCell, dirName, htmlDirName);
					colInd++;
				}
				rowInd++;
			}
		} // private void SaveGrid

		/// <summary>
		/// The unique name is stored on the attachment before the copy starts, so it is set even
		/// when the copy fails. Failures are traced and rethrown; ReportTo then removes the side
		/// folder and the report fails.
		/// </summary>
		private void SaveAttachment(ReportAttachment attachment, string dirName)
		{
			string TMP_LinkFilePath = String.Empty;
			attachment.UniqueFileName = DSUtils.CreateUniqueFileName(attachment.FileName, dirName, "", true);
			TMP_LinkFilePath = dirName + Path.DirectorySeparatorChar + attachment.UniqueFileName;
			Stream cellWriter = Stream.Null;
			Stream cellStream = Stream.Null;
			try
			{
				cellWriter = new FileStream(TMP_LinkFilePath, FileMode.Create);
				cellStream = attachment.Attachment.ToStream();
				Utils.Utils.Copy(cellStream, cellWriter);
			}
			catch(Exception ex)
			{
				Tracer.WriteLine(ex.Message, "Message");
				Tracer.WriteLine(ex.StackTrace, "StackTrace");
				throw;
			}
			finally
			{
				if (cellWriter != Stream.Null)
				{
					cellWriter.Close();
				}

				if (cellStream != Stream.Null)
				{
					cellStream.Close();
				}
			}
		}

		/// <summary>
		/// String cells become an RTF file named after the table's tree item. Binary-typed cells
		/// get a raw file plus a .txt preview. cell.Link gets a file name relative to dirName. The
		/// method returns the full path written, or an empty string for any other data type.
		/// </summary>
		private string SaveValueCell(ReportTableNode grid, ReportCell cell, Model.Data.AbstractItemModel item, string dirName, string htmlDirName)
		{
			string wriRout = String.Empty;

			if (item.DataType == Model.Data.DataType.String)
			{
				cell.Link = DSUtils.CreateUniqueFileName((grid).TreeItem, dirName, ".rtf", true);
				wriRout = dirName + Path.DirectorySeparatorChar + cell.Link;

				Model.Data.Cell stringCell = item as Model.Data.Cell;
				string value = stringCell.ToStringRTF();
				
				// An existing file at this path is left untouched, and cell.Link still points to
				// it.
				if (!File.Exists(wriRout))
				{
					StreamWriter cellWriter = null;
					try
					{
						cellWriter = new StreamWriter(wriRout);
						cellWriter.Write(value);
						cellWriter.Close();
					}
					catch(Exception ex)
					{
						Tracer.WriteLine("Error saving RTF value.");
						Tracer.WriteLine(string.Format("Message : {0}, Stack trace : {1}", ex.Message, ex.StackTrace));
						throw;
					}
					finally
					{
						if (cellWriter != null)
						{
							cellWriter.Close();
						}
					}
				}
			}
			else if (Model.Data.Utils.ModelUtils.IsBinaryType(item.DataType))
			{
				// The .txt name is made unique from the item's name and then its extension is
				// dropped, so the raw file and its preview share one base name. For example, a
				// base of X gives the raw file X and the preview X.txt.
				string sourceFileName = DSUtils.CreateUniqueFileName((grid).TreeItem, dirName, true);
				string txtFileName = DSUtils.CreateUniqueFileName(sourceFileName, dirName, ".txt", true);

				sourceFileName = Path.GetFileNameWithoutExtension(txtFileName);
				cell.Link = sourceFileName;
				wriRout = dirName + Path.DirectorySeparatorChar + cell.Link;
				SaveStreamToDisk(item, wriRout);
			}

			else
				wriRout = "";
			return wriRout;
		} // private string SaveValueCell

		/// <summary>
		/// Writes the raw bytes to fileName and a converted preview to fileName plus .txt, in
		/// chunks of 250 bytes, with CRLF after each chunk's preview. An input of 600 bytes is read
		/// as 250, 250 and 100 bytes, giving three preview lines. Nothing is written when fileName
		/// already exists. An item that is neither a Cell nor a Binary reads from Stream.Null, so
		/// both files are created and the preview holds one converted empty chunk and one line
		/// break.
		/// </summary>
		private void SaveStreamToDisk(Model.Data.AbstractItemModel item, string fileName)
		{
			Stream fileStreamTxt = Stream.Null;
			Stream fileStreamCell = Stream.Null;
			if (!File.Exists(fileName))
			{
				Stream inputStream = Stream.Null;
				try
				{
					if (item is Model.Data.Cell)
					{
						inputStream = (item as Model.Data.Cell).ToStream();
					}
					else if (item is Model.Data.Binary)
					{
						inputStream = (item as Model.Data.Binary).ToStream();
					}
					
					fileStreamTxt = new FileStream(fileName + ".txt", FileMode.OpenOrCreate, FileAccess.Write);
					fileStreamCell = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write);

					int length = 250;
					byte[] rawData = new Byte[length];
					byte[] newLine = new Byte[] {0x0D, 0x0A};

					do
					{
						int actuallyRead = inputStream.Read(rawData, 0, rawData.Length);
						fileStreamCell.Write(rawData, 0, actuallyRead);

						// A short final chunk is copied into an array of exactly its length, so
						// ConvertByte does not see bytes left over from the previous read.
						byte[] readData = rawData;
						if (actuallyRead < rawData.Length)
						{
							readData = new byte[actuallyRead];
							Array.Copy(rawData, readData, actuallyRead);
						}
						byte[] rawDataPreview = DSUtils.ConvertByte(readData);
						fileStreamTxt.Write(rawDataPreview, 0, rawDataPreview.Length);
						fileStreamTxt.Write(newLine, 0, newLine.Length);
					}
					while (inputStream.Position < inputStream.Length);
				}
				catch(Exception ex)
				{
					Tracer.WriteLine("Error saving binary value.");
					Tracer.WriteLine(string.Format("Message : {0}, Stack trace : {1}", ex.Message, ex.StackTrace));
					throw;
				}
				finally
				{
					// Both output files are closed before the input stream. An error is traced,
					// and it is rethrown only after this cleanup has run.
					Utils.FileSystemUtils.CloseStream(fileStreamCell);
					Utils.FileSystemUtils.CloseStream(fileStreamTxt);
					if (inputStream != Stream.Null)
					{
						inputStream.Close();
					}
				}
			}
		} // private void SaveStreamToDisk

		/// <summary>
		/// Node-level counterpart of the binary branch of SaveValueCell: it sets node.Link to the
		/// shared base name and writes the raw file and its preview. Non-binary items write nothing
		/// and return an empty string.
		/// </summary>
		private string SaveValue(ReportTreeNode node, Model.Data.AbstractItemModel item, string dirName, string htmlDirName) 
		{
			string wriRout = String.Empty;

			if (Model.Data.Utils.ModelUtils.IsBinaryType(item.DataType))
			{
				string sourceFileName = DSUtils.CreateUniqueFileName((node).TreeItem, dirName, true);
				string txtFileName = DSUtils.CreateUniqueFileName(sourceFileName, dirName, ".txt", true);

				sourceFileName = Path.GetFileNameWithoutExtension(txtFileName);
				node.Link = sourceFileName;
				wriRout = dirName + Path.DirectorySeparatorChar + node.Link;
				SaveStreamToDisk(item, wriRout);
			}

			else
				wriRout = "";
			return wriRout;
		}


		/// <summary>
		/// Maps a type string to ReportType without regard to case, so "pdf" and "Pdf" both give
		/// PDF. Null, empty and unknown strings give nothing, because a switch on a null string
		/// falls through to default.
		/// </summary>
		private Reports.ReportType GetReportType(string strType) 
		{
			Reports.ReportType reportType = Reports.ReportType.nothing;

			if (!string.IsNullOrEmpty(strType))
			{
				strType = strType.ToUpper();
			}

			switch (strType) 
			{
				case "PDF":  reportType = Reports.ReportType.PDF;  break;
				case "HTML": reportType = Reports.ReportType.HTML; break;
				case "TEXT": reportType = Reports.ReportType.TEXT; break;
				case "CSV":  reportType = Reports.ReportType.CSV;  break;
				case "XLS":  reportType = Reports.ReportType.XLS;  break;
				case "XML":  reportType = Reports.ReportType.XML;  break;
				default:     reportType = Reports.ReportType.nothing; break;
			}
			return reportType;
		}

		/// <summary>
		/// Adds metrics-file and embed-file attributes to the first font element, pointing at font
		/// files under the startup path's fonts folder, and saves the file in place. The file must
		/// contain a font element. Appending an attribute whose name is already present replaces
		/// the old one, so repeated runs do not duplicate the attributes. Clearing XmlResolver
		/// stops external DTDs and entities from being fetched.
		/// </summary>
		private void TuneUserConfig(string configPath)
		{
			System.Xml.XmlDocument userConfigXml = new System.Xml.XmlDocument();
			userConfigXml.XmlResolver = null;
			userConfigXml.Load(configPath);

			System.Xml.XmlNodeList fonts = userConfigXml.GetElementsByTagName("font");
			System.Xml.XmlAttribute metricsAttr = userConfigXml.CreateAttribute("metrics-file");
			metricsAttr.Value = System.Windows.Forms.Application.StartupPath + @"\fonts\arialuni.xml";
			fonts[0].Attributes.Append(metricsAttr);
			System.Xml.XmlAttribute embedAttr = userConfigXml.CreateAttribute("embed-file");
			embedAttr.Value = System.Windows.Forms.Application.StartupPath + @"\fonts\arialuni.ttf";
			fonts[0].Attributes.Append(embedAttr);
						
			userConfigXml.Save(configPath);
		}

		/// <summary>
		/// Create XML file from objects.
		/// </summary>
		/// <param name="node">StorageTreeNode</param>
		private void CreateXMLFile(string applicationName, ReportTreeNode node, string fileName)
		{					
			// Serializes the tree with XmlSerializer, then reloads the written file to add
			// ProductName and the process's current directory, as Path, to the first element named
			// Node. The file stream is closed before the reload so the file can be read back.
			FileStream file;
			file = File.Create(fileName);
			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(ReportTreeNode));
			serializer.Serialize(file, node);
			file.Close();

			System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
			xmlDoc.Load(fileName);
			System.Xml.XmlNodeList elements = xmlDoc.GetElementsByTagName("Node");
			System.Xml.XmlAttribute attrProductName = xmlDoc.CreateAttribute("ProductName");
			attrProductName.Value = applicationName;
			elements[0].Attributes.Append(attrProductName);
			System.Xml.XmlAttribute attrImageDir = xmlDoc.CreateAttribute("Path");
			attrImageDir.Value = Directory.GetCurrentDirectory();
			elements[0].Attributes.Append(attrImageDir);
			xmlDoc.Save(fileName);
		}
		#endregion
		#region Attachments

		private List<ReportAttachment> GetAttachments() 
		{
			// Wraps every model attachment in a ReportAttachment and returns an empty list when
			// there are none.
			List<ReportAttachment> attachments = new List<ReportAttachment>();
			foreach (Model.Data.Attachment attachment in Common.Model.Components.Attachments)
			{
				attachments.Add(new ReportAttachment(attachment));
			}
			return attachments;
		}
		#endregion
		#region CaseInfo
		/// <summary>
		/// Get CaseInfo node with report settings
		/// </summary>
		/// <param name="reportType">Report type</param>
		/// <returns>CaseInfo node</returns>
		private ReportTableNode GetCaseInfo(Reports.ReportType reportType) 
		{
			// Returns null when the case-info component or its data is missing. Otherwise it
			// builds a table of 15 rows, each holding a localized label cell and the matching
			// value cell.
			if (Common.Model.Components.CaseInfo == null)
			{
				return null;
			}

			Model.Data.CaseInfo caseInfo = Common.Model.Components.CaseInfo.GetCaseInfo();
			if (caseInfo == null)
			{
				return null;
			}

			ReportTableNode caseInfoNode = new ReportTableNode();

			ReportRow newRow = new ReportRow();
			newRow.Values.Add(new ReportCell(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.CaseNumber")));
			newRow.Values.Add(new ReportCell(caseInfo.CASE_NUMBER));
			caseInfoNode.AddRow(newRow);

			newRow = new ReportRow();
			newRow.Values.Add(new ReportCell(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.PropertyEvidenceNumber")));
			newRow.Values.Add(new ReportCell(caseInfo.EVIDENCE_NUMBER));
			caseInfoNode.AddRow(newRow);

			newRow = new ReportRow();
			newRow.Values.Add(new ReportCell(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.CompanyAgency")));
			newRow.Values.Add(new ReportCell(caseInfo.COMPANY));
			caseInfoNode.AddRow(newRow);

			newRow = new ReportRow();
			newRow.Values.Add(new ReportCell(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.DeviceInfo")));
			newRow.Values.Add(new ReportCell(caseInfo.DEVICE_INFORMATION));
			caseInfoNode.AddRow(newRow);

			newRow = new ReportRow();
			newRow.Values.Add(new ReportCell(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Examiner")));
			newRow.Values.Add(new ReportCell(caseInfo.EXAMINER));
			caseInfoNode.AddRow(newRow);

			newRow = new ReportRow();
			newRow.Values.Add(new ReportCell(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Address1")));
			newRow.Values.Add(new ReportCell(caseInfo.ADDRESS1));
			caseInfoNode.AddRow(newRow);

			newRow = new ReportRow();
			newRow.Values.Add(new ReportCell(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Address2")));
			newRow.Values.Add(new ReportCell(caseInfo.ADDRESS2));
			caseInfoNode.AddRow(newRow);

			newRow = new ReportRow();
			newRow.Values.Add(new ReportCell(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.City")));
			newRow.Values.Add(new ReportCell(caseInfo.CITY));
			caseInfoNode.AddRow(newRow);

			newRow = new ReportRow();
			newRow.Values.Add(new ReportCell(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.State")));
			newRow.Values.Add(new ReportCell(caseInfo.STATE));
			caseInfoNode.AddRow(newRow);

			newRow = new ReportRow();
			newRow.Values.Add(new ReportCell(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Zip")));
			newRow.Values.Add(new ReportCell(caseInfo.ZIP));
			caseInfoNode.AddRow(newRow);

			newRow = new ReportRow();
			newRow.Values.Add(new ReportCell(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Country")));
			newRow.Values.Add(new ReportCell(caseInfo.COUNTRY));
			caseInfoNode.AddRow(newRow);

			newRow = new ReportRow();
			newRow.Values.Add(new ReportCell(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Phone")));
			newRow.Values.Add(new ReportCell(caseInfo.PHONE));
			caseInfoNode.AddRow(newRow);

			newRow = new ReportRow();
			newRow.Values.Add(new ReportCell(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Fax")));
			newRow.Values.Add(new ReportCell(caseInfo.FAX));
			caseInfoNode.AddRow(newRow);

			newRow = new ReportRow();
			newRow.Values.Add(new ReportCell(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Email")));
			newRow.Values.Add(new ReportCell(caseInfo.EMAIL));
			caseInfoNode.AddRow(newRow);

			newRow = new ReportRow();
			newRow.Values.Add(new ReportCell(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.ExaminerInfo")));
			newRow.Values.Add(new ReportCell(caseInfo.EXAMINERINFO));
			caseInfoNode.AddRow(newRow);

			return caseInfoNode;
		}
		#endregion

		#region ProductInfo
		private Model.Data.ProductInfo GetProductInfo() 
		{
			return this.CreateProductInfo();
		}

		/// <summary>
		/// A new ProductInfo is built on each call from the application's product name and version
		/// and the Application.URL resource string.
		/// </summary>
		private Model.Data.ProductInfo CreateProductInfo() 
		{
			Model.Data.ProductInfo productInfo = new Model.Data.ProductInfo();
			productInfo.ProductName = System.Windows.Forms.Application.ProductName;
			productInfo.ProductVersion = System.Windows.Forms.Application.ProductVersion;
			productInfo.ProductSite = Common.ResourceManager.GetString("Application.URL");
			return productInfo;
		}

		#endregion

		#region Bookmarks

		private void SortBookmarks(Model.Data.Components.BookmarksComponent bookmarks)
		{
			// Calls the component's sort that matches BookmarkSortingType, and None leaves the
			// order as it is. The type is reset afterwards, so the next report sorts only if it is
			// set again.
			switch(this.BookmarkSortingType)
			{
				case BookmarkSortingTypes.None: /*do nothing*/ break;
				case BookmarkSortingTypes.ByName: bookmarks.SortByName(); break;
				case BookmarkSortingTypes.ByNodeName: bookmarks.SortByNodeName(); break;
				case BookmarkSortingTypes.ByDescription: bookmarks.SortByDescription(); break;
				case BookmarkSortingTypes.BySelection: bookmarks.SortBySelection(); break;
				case BookmarkSortingTypes.ByCreationTime: bookmarks.SortByCreationTime(); break;
				case BookmarkSortingTypes.ByLastEditedTime: bookmarks.SortByLastEditedTime(); break;
			}
			this.BookmarkSortingType = BookmarkSortingTypes.None;
		}

		private List<ReportBookmark> GetBookmarks() 
		{
			// Sorts first, then wraps each model bookmark in the order the component yields them.
			// The result is never null.
			SortBookmarks(Common.Model.Components.Bookmarks);
			List<ReportBookmark> bookmarks = new List<ReportBookmark>();
			foreach (Model.Data.Bookmark bookmark in Common.Model.Components.Bookmarks)
			{
				bookmarks.Add(new ReportBookmark(bookmark));
			}
			return bookmarks;
		}
		#endregion

		// перелинковка контентов unparsed
		private void ApplyUnparsedLinks(ExportLibrary.ReportTreeNode storageNode)
		{
			// In every table titled exactly Unparsed, the link of each binary-typed cell is
			// replaced with the ASCII text of its converted bytes. The method then recurses into
			// every child node, whatever its meaning, so nested Unparsed tables are handled too.
			if (storageNode.Title == "Unparsed" && storageNode.Meaning == Model.Data.Meaning.Table)
			{
				ReportTableNode tableNode = storageNode as ReportTableNode;
				foreach(ReportRow tr in tableNode.Rows)
				{
					foreach(ReportCell tdTitle in tr.Values)
					{
						if (Model.Data.Utils.ModelUtils.IsBinaryType(tdTitle.Type))
						{
							Stream cellStream = Stream.Null;
							try
							{
								cellStream = tdTitle.ToStream();
								// The whole cell is read into one buffer sized by the stream's
								// Length.
								byte[] rawData = new Byte[cellStream.Length];
								cellStream.Read(rawData, 0, rawData.Length);

								byte[] rawDataPreview = DSUtils.ConvertByte(rawData);

								tdTitle.Link = System.Text.Encoding.ASCII.GetString(rawDataPreview, 0, rawDataPreview.Length);
							}
							finally
							{
								if (cellStream != Stream.Null)
								{
									cellStream.Close();
								}
							}
						}
					}
				}
			}

			foreach(ReportTreeNode child in storageNode.Nodes)
			{
				ApplyUnparsedLinks(child);
			}
		}

		/// <summary>
		/// Splits the given string into array of strings.
		/// </summary>
		/// <param name="stringInput">String to split.</param>
		/// <param name="font">Font to calc.</param>
		/// <param name="stringMaxWidth">Max width.</param>
		/// <returns></returns>
		private List<string> SplitStringByWidth(string stringInput, System.Drawing.Font font, int stringMaxWidth)
		{
			// Splits text into pieces that each measure under stringMaxWidth pixels. For text that
			// is too wide, the prefix grows one character at a time until it reaches the width and
			// is then shortened by one. The piece is cut just after the prefix's last splitter;
			// when no splitter lies past index 0, the cut is at the width itself. Example: if
			// "alpha beta g" is the longest prefix that fits, its last space is at index 10, so
			// "alpha beta " is emitted and "gamma" carries on. Text that fits, or empty text, is
			// emitted whole.
			char[] splitters = {' ', '.', ',', ';', ':', '!', '?', ')', '\n' };
			List<string> result = new List<string>();
			do
			{
				System.Drawing.Size strSz = System.Windows.Forms.TextRenderer.MeasureText(stringInput, font);
				if (strSz.Width > stringMaxWidth)
				{
					string subStr = stringInput;
					int i = 0;
					do
					{
						i++;
						subStr = stringInput.Substring(0, i);
						strSz = System.Windows.Forms.TextRenderer.MeasureText(subStr, font);
					}
					while (strSz.Width < stringMaxWidth);

					i--;
					subStr = stringInput.Substring(0, i);
					int spaceIdx = subStr.LastIndexOfAny(splitters);
					if (spaceIdx > 0)
					{
						spaceIdx ++;
						subStr = stringInput.Substring(0, spaceIdx);
						stringInput = stringInput.Substring(spaceIdx);
					}
					else
					{
						stringInput = stringInput.Substring(i);
					}
					result.Add(subStr);
				}
				else
				{
					result.Add(stringInput);
					break;
				}
			}while(stringInput != null && stringInput.Length > 0);

			return result;
		}

		/// <summary>
		/// Formats the CaseInfo node by inserting additional records for long textual data.
		/// </summary>
		/// <param name="caseInfoNode">CaseInfo node.</param>
		private ReportTableNode FormatCaseInfoNode(ReportTableNode caseInfoNode)
		{
			// A null node is returned as it is. Otherwise each case-info row becomes one or more
			// rows: the first holds the label and the first piece of the value's Link text, and
			// each further piece gets its own row under the shared empty label cell. A value split
			// into three pieces gives three rows. Widths are measured in 10 pt Arial Unicode MS
			// against a limit of 325 pixels.
			if (caseInfoNode == null)
			{
				return caseInfoNode;
			}

			ReportTableNode resultNode = new ReportTableNode();

			ReportCell emptyCell = new ReportCell(String.Empty);
			ReportCell spltCell = null;

			System.Drawing.Font font = new System.Drawing.Font("Arial Unicode MS", 10, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);

			foreach(ReportRow row in caseInfoNode.Rows)
			{
				ReportRow resultRow = new ReportRow();
				resultNode.Rows.Add(resultRow);
				// Column 0 holds the label and column 1 holds the value, so every case-info row
				// needs both cells.
				resultRow.Values.Add(row.Values[0]);

				string cellValue = row.Values[1].Link;
				List<string> splittedValues = SplitStringByWidth(cellValue, font, 325);

				bool first = true;
				foreach(string case325Str in splittedValues)
				{
					spltCell = new ReportCell(case325Str);
					if (first)
					{
						resultRow.Values.Add(spltCell);
						first = false;
					}
					else
					{
						resultRow = new ReportRow();
						resultNode.Rows.Add(resultRow);
						resultRow.Values.Add(emptyCell);
						resultRow.Values.Add(spltCell);
					}
				} // foreach
			} // foreach

			return resultNode;
		}

		private int GetItemsCount(ReportTreeNode root)
		{
			// Counts the node and all of its descendants, and null counts as 0. A root with two
			// children, each having one child, gives 1 + 2 + 2 = 5.
			if (root == null)
			{
				return 0;
			}
			int resCount = 1;
			foreach(ReportTreeNode chNode in root.Nodes)
			{
				resCount += GetItemsCount(chNode);
			}
			return resCount;
		}

		void progressScaler_ProgressChanged(int progress)
		{
			// Forwards ProgressScaler's callback to ProgressChanged with null text.
			OnProgressChanged(progress, null);
		}

		/// <summary>
		/// CreateFolderGrid compares these values by name through ToString, so they are passed as
		/// the strings fileSystem and gallery.
		/// </summary>
		private enum ReportFolderTypes
		{
			fileSystem = 1,
			gallery    = 2
		};
		/// <summary>
		/// Iterates node's children tree and creates grid from binary nodes, contained in the 'File System' folder.
		/// </summary>
		/// <param name="rootNode">Root report node with access to all nodes.</param>
		private void CreateFolderGrid(ref ReportTreeNode rootNode, string folderName, string type)
		{
			// For each device, finds every child titled FILE SYSTEM or containing FILESYSTEM,
			// ignoring case. Its binary descendants are turned into a grid through ExportCallback,
			// and the grid becomes a new child of the device. Grids are collected first and
			// attached after the loops, so the device's Nodes is not changed while it is being
			// enumerated. A device with two matching folders makes Dictionary.Add throw
			// ArgumentException.
			Dictionary<ReportTreeNode, ReportTreeNode> folderNodes = new Dictionary<ReportTreeNode, ReportTreeNode>();
			foreach (ReportTreeNode deviceNode in rootNode.Nodes)
			{
				foreach (ReportTreeNode child in deviceNode.Nodes)
				{
					if (child.Title.ToUpper() == "FILE SYSTEM" ||
						child.Title.ToUpper().Contains("FILESYSTEM"))
					{
						//create gallery root and value for grid
						if (!child.Title.ToUpper().Contains("~~~###FILE SYSTEM###~~~"))
						{
							// сохранить имя папки для которой провелось получение базовго имени (необходимо для веб-отчета)
							string backUpChildTitle = child.Title;

							List<ReportColumn> fileColumns = new List<ReportColumn>();
							Dictionary<ReportRow, ReportTreeNode> files = ExportCallback.GetBinaryNode(child.TreeItem, backUpChildTitle, ref fileColumns);

							// фильтрация
							if (type.Equals(ReportFolderTypes.gallery.ToString()))
							{
								foreach(ReportRow row in files.Keys)
								{
									ReportTreeNode currentTreeNode = null;
									files.TryGetValue(row, out currentTreeNode);
									if (currentTreeNode != null && currentTreeNode.Meaning == Model.Data.Meaning.Binary)
									{
										ReportProperties properties = currentTreeNode.Property;
										bool hasName = false;
										if (properties != null)
										{
											foreach (ReportRow propertyRow in properties.Rows)
											{
												hasName = propertyRow.Values[0].Title.Equals("Name");
												break;
											}
										}
										if (!hasName)
										{
											ReportRow currentTreeNodeRow = new ReportRow();
											currentTreeNodeRow.Values.Add(new ReportCell("Name"));
											currentTreeNodeRow.Values.Add(new ReportCell(currentTreeNode.Title));
											if (properties == null)
											{
												properties = new ReportProperties();
												currentTreeNode.Property = properties;
											}
											properties.Rows.Add(currentTreeNodeRow);
										}
									}
								}
								RemoveBinariesFromGalery(files);
							}
							ReportTableNode dataProvider = ExportCallback.ConvertToGridValue(files.Keys, fileColumns);
							ReportTreeNode gridTreeNode = dataProvider;
							gridTreeNode.Title = backUpChildTitle;
							gridTreeNode.NodeType = Model.Data.IconType.Grid;
							// folderName replaces the title set just above. The file-system pass
							// then appends the folder's own title; a folder titled SIM FileSystem,
							// for example, gives "~~~###File System###~~~SIM FileSystem".
							gridTreeNode.Title = folderName;
							if (type.Equals(ReportFolderTypes.fileSystem.ToString()))
							{
								gridTreeNode.Title += backUpChildTitle;
							}
							folderNodes.Add(deviceNode, gridTreeNode);
						}
					}
				}
			}

			foreach (ReportTreeNode folder in folderNodes.Keys)
			{
				ReportTreeNode fileSystemRootNode = null;
				if (folderNodes.TryGetValue(folder, out fileSystemRootNode) && fileSystemRootNode != null)
				{
					folder.Nodes.Add(fileSystemRootNode);
				}
			}
		}

		private void RemoveBinariesFromGalery(Dictionary<ReportRow, ReportTreeNode> files)
		{
			// Drops every row whose node is a binary without the Image icon. The rows are
			// collected first because a Dictionary cannot be changed while it is enumerated. Each
			// remaining binary row gets the node's full base name as the link in its first cell
			// and Graphics as the type of its fifth cell, so every such row needs at least five
			// cells.
			List<ReportRow> forRemoving = new List<ReportRow>();
			foreach (ReportRow row in files.Keys)
			{
				ReportTreeNode currentTreeNode = null;
				files.TryGetValue(row, out currentTreeNode);
				if (currentTreeNode != null && currentTreeNode.Meaning == Model.Data.Meaning.Binary && currentTreeNode.NodeType != Model.Data.IconType.Image)
				{
					forRemoving.Add(row); 
				}
			}

			foreach (ReportRow row in forRemoving)
			{
				files.Remove(row);
			}

			foreach (ReportRow row in files.Keys)
			{
				ReportTreeNode currentTreeNode = null;
				files.TryGetValue(row, out currentTreeNode);
				if (currentTreeNode != null && currentTreeNode.Meaning == Model.Data.Meaning.Binary)
				{
					row.Values[0].Link = currentTreeNode.TreeItem.GetPath().FullBaseName;
					row.Values[4].Type = Model.Data.DataType.Graphics;
				}

			}
		}
		/// <summary>
		/// Saves temporary image used in .PDF report.
		/// </summary>
		/// <param name="dirName">Output directory name.</param>
		private void SaveTemporaryImage(string dirName) 
		{
			// Recreates dirName/Internal/ and writes five images from the resources into it.
			// ImageFormat.Jpeg.ToString() returns Jpeg, so the border image BorderTop, for
			// example, is loaded from the resource Report.BorderTop.JPEG and saved as
			// BorderTop.JPEG.
			string tempFileName = dirName + Path.DirectorySeparatorChar + "Internal" + Path.DirectorySeparatorChar;
			Utils.FileSystemUtils.DeleteDirectory(tempFileName);
			Directory.CreateDirectory(tempFileName);

			// save temporary .jpg images used in report
			SaveInternalGraphics(tempFileName, "BorderBottom", System.Drawing.Imaging.ImageFormat.Jpeg);
			SaveInternalGraphics(tempFileName, "BorderTop", System.Drawing.Imaging.ImageFormat.Jpeg);
			SaveInternalGraphics(tempFileName, "BorderLeft", System.Drawing.Imaging.ImageFormat.Jpeg);
			SaveInternalGraphics(tempFileName, "BorderRight", System.Drawing.Imaging.ImageFormat.Jpeg);
			SaveInternalGraphics(tempFileName, "Logo", System.Drawing.Imaging.ImageFormat.Jpeg);
		}
		private void SaveInternalGraphics(string internalDir, string fileName, System.Drawing.Imaging.ImageFormat format) 
		{
			string friendlyFormatName = format.ToString().ToUpper();
			string name = DSUtils.CreateUniqueFileName(fileName, internalDir, "." + friendlyFormatName, true);
			// The image is saved under internalDir with the fixed name, so it replaces any earlier
			// file of that name.
			using (System.Drawing.Image img = Common.ResourceManager.GetImage("Report." + fileName + "." + friendlyFormatName))
			{
				img.Save(internalDir + fileName + "." + friendlyFormatName, format);
				img.Dispose();
			}
		}
		#endregion

		#region Report nodes

		public ReportTreeNode GetStorageRootNode(Model.Data.Storage.IStorageModel model, bool isSelected, bool saveAll, ReportSettings settings) 
		{
			// isSelected picks the tree of checked items (GetSelectedTree) over the whole tree
			// (GetLiveTree). saveAll keeps every child whatever its type.
			ReportTreeNode node = null;
			if (isSelected)
			{
				node = GetSelectedTree(model.Root, saveAll, settings);
			}
			else
			{
				node = this.GetLiveTree(model.Root, saveAll, settings);
			}

			return node;
		}
		private ReportTreeNode GetSelectedTree(Model.Data.TreeItem rootNode, bool saveAll, ReportSettings settings)
		{
			// The root's table rows are filtered to Checked ones unless saveAll is set. Every
			// child in any state other than Unchecked is added, so partly checked children are
			// kept.
			ReportTreeNode reportRootNode = ConvertToReportNode(rootNode, saveAll);
			if (((Model.Data.AbstractItemModel)rootNode).Properties != null)
			{
				reportRootNode.Property = new ReportProperties(((Model.Data.AbstractItemModel)rootNode).Properties);
			}
			foreach (Model.Data.TreeItem child in rootNode)
			{
				if (((Model.Data.AbstractItemModel)child).CheckState != Model.Data.CheckState.Unchecked)
				{
					reportRootNode.Nodes.Add(GetSelected(child, saveAll, settings));
				}
			}
			return reportRootNode;
		}

		/// <summary>
		/// Converts TreeItem to ReportNode.
		/// </summary>
		/// <param name="node">TreeItem node.</param>
		/// <returns>ReportNode node.</returns>
		private ReportTreeNode ConvertToReportNode(Model.Data.TreeItem node, bool all)
		{
			// Chooses the report node class from the model node's meaning: a table becomes a
			// ReportTableNode with rows copied by FillTable, a binary becomes a ReportBinaryNode,
			// and anything else a plain ReportTreeNode. Each title is the node's full base path
			// name. With all set to false, only Checked table rows are copied.
			ReportTreeNode reportTreeNode = null;
			if (node.Meaning == Model.Data.Meaning.Table)
			{
				reportTreeNode = new ReportTableNode(node.GetPath().FullBaseName, node.Icon, node);
				FillTable(reportTreeNode as ReportTableNode, node as Model.Data.Table, all);
			}
			else if (node.Meaning == Model.Data.Meaning.Binary)
			{
				reportTreeNode = new ReportBinaryNode(node.GetPath().FullBaseName, node.Icon, node);
			}
			else
			{
				reportTreeNode = new ReportTreeNode(node.GetPath().FullBaseName, node.Icon, node.Meaning, node);
			}
			return reportTreeNode;
		}

		private ReportTreeNode GetSelected(Model.Data.TreeItem node, bool saveAll, ReportSettings settings) 
		{
			// Here table rows are always filtered to Checked ones, whatever saveAll says. Under
			// Root, Device and Subroot nodes, a child that is not Unchecked is kept if saveAll is
			// set, or if it is a phone book or communication container that kept children. A table
			// child is also kept, and so is a child whose type is listed for binary saving. Nodes
			// with any other meaning end the descent.
			ReportTreeNode reportNode = ConvertToReportNode(node, false);
			if (((Model.Data.AbstractItemModel)node).Properties != null)
			{
				reportNode.Property = new ReportProperties(((Model.Data.AbstractItemModel)node).Properties);
			}
			if (node.Meaning == Model.Data.Meaning.Root ||
				node.Meaning == Model.Data.Meaning.Device ||
				node.Meaning == Model.Data.Meaning.Subroot)
			{
				foreach (Model.Data.TreeItem child in node)
				{
					if (((Model.Data.AbstractItemModel)child).CheckState != Model.Data.CheckState.Unchecked)
					{
						ReportTreeNode reportChildNode = GetSelected(child, saveAll, settings);
						if (saveAll ||
							((reportChildNode.NodeType == Model.Data.IconType.PhoneBookContainer  
							|| reportChildNode.NodeType == Model.Data.IconType.Communication)
							&& reportChildNode.Nodes.Count > 0) ||
							(reportChildNode.Meaning == Model.Data.Meaning.Table || settings.NeedSaveNodeBinary(reportChildNode.NodeType)))
						{
							reportNode.Nodes.Add(reportChildNode);
						}
					}
				}
			}
			return reportNode;
		}

		private ReportTreeNode GetLiveTree(Model.Data.TreeItem rootNode, bool saveAll, ReportSettings settings)
		{
			// The full-tree counterpart of GetSelectedTree: check states are ignored, tables keep
			// all their rows, and the root adds every child without the type filter.
			ReportTreeNode reportRootNode = ConvertToReportNode(rootNode, true);
			if (((Model.Data.AbstractItemModel)rootNode).Properties != null)
			{
				reportRootNode.Property = new ReportProperties(((Model.Data.AbstractItemModel)rootNode).Properties);
			}
			foreach (Model.Data.TreeItem child in rootNode)
			{
				ReportTreeNode reportChildNode = GetLive(child, saveAll, settings);
				reportRootNode.Nodes.Add(reportChildNode);
			}
			return reportRootNode;
		}

		private ReportTreeNode GetLive(Model.Data.TreeItem rootNode, bool saveAll, ReportSettings settings)
		{
			// Applies the same keep rule as GetSelected but ignores check states and copies every
			// table row.
			ReportTreeNode reportNode_ = ConvertToReportNode(rootNode, true);
			ReportTreeNode reportNode = reportNode_;
			if (((Model.Data.AbstractItemModel)rootNode).Properties != null)
			{
				reportNode.Property =  new ReportProperties(((Model.Data.AbstractItemModel)rootNode).Properties);
			}
			if (((Model.Data.AbstractItemModel)rootNode).Meaning == Model.Data.Meaning.Root ||
				((Model.Data.AbstractItemModel)rootNode).Meaning == Model.Data.Meaning.Device ||
				((Model.Data.AbstractItemModel)rootNode).Meaning == Model.Data.Meaning.Subroot)
			{
				foreach (Model.Data.TreeItem child in rootNode)
				{
					ReportTreeNode reportChildNode = GetLive(child, saveAll, settings);
					if (saveAll ||
						((reportChildNode.NodeType == Model.Data.IconType.PhoneBookContainer
						|| reportChildNode.NodeType == Model.Data.IconType.Communication)
						&& reportChildNode.Nodes.Count > 0) ||
						(reportChildNode.Meaning == Model.Data.Meaning.Table || settings.NeedSaveNodeBinary(reportChildNode.NodeType)))
					{
						if (reportChildNode != null)
						{
							reportNode.Nodes.Add(reportChildNode);
						}
						else
						{
							reportNode.Nodes.Add(ConvertToReportNode(child, saveAll));
						}
					}
				}
			}
			return reportNode;
		}

		private void FillTable(ReportTableNode resultTable, Model.Data.Table table, bool all)
		{
			// Copies the column headers and the rows to keep, then replaces resultTable.Rows as a
			// whole. With all set to false, only Checked rows are copied; SaveGrid relies on this
			// to line model rows up with grid rows.
			List<ReportRow> rows = new List<ReportRow>();

			foreach (Model.Data.Column treeItemColumn in table.Header) 
			{
				ReportColumn column = new ReportColumn(((object)treeItemColumn.Cell).ToString(), (Model.Data.Cell)treeItemColumn.Cell);
				resultTable.Columns.Add(column);
			}

			foreach (Model.Data.Row treeItemRow in (Model.Data.TreeItem)table) 
			{
				if (all || ((Model.Data.AbstractItemModel)treeItemRow).CheckState == Model.Data.CheckState.Checked) 
				{
					ReportRow row = new ReportRow();
					foreach (Model.Data.Cell treeItemCell in treeItemRow) 
					{
						ReportCell cell = new ReportCell(((object)treeItemCell).ToString(), treeItemCell);

						row.Values.Add(cell);
					}
					
					rows.Add(row);
				}
			}

			resultTable.Rows = rows;
		}

		#endregion

		#region Post-process xml file

		private void ChangeInvalidCharsInXML(string xmlFile)
		{
			// The file is rewritten line by line into a .tmp file beside it and then swapped in,
			// so the original is replaced only after the whole pass has finished. WriteLine
			// rewrites each line end with the platform's newline.
			string tmpFile = xmlFile + ".tmp";
			string orFile = xmlFile;

			using (TextWriter outFile = new StreamWriter(tmpFile))
			{
				using (TextReader inFile = new StreamReader(orFile))
				{
					string str = inFile.ReadLine();
					while (str != null)
					{
						if (str.IndexOf("&#x") >= 0)
						{
							// Strips every "&#x...;" character reference on the line and leaves
							// one space in its place. For example, "a&#x1;b" finds the reference
							// at index 1, removes five characters to give "ab", then inserts a
							// space to give "a b". The loop repeats until no reference is left on
							// the line.
							for (int ind = str.IndexOf("&#x"); ind != str.Length && ind >= 0; str = str.Insert(ind, " "), ind = str.IndexOf("&#x"))
							{
								int i = "&#x".Length;
								while (str[i + ind] != ';')
								{
									i ++;
								}
								str = str.Remove(ind, i+1);
							}
						}

						outFile.WriteLine(str);
						str = inFile.ReadLine();
					}
					inFile.Close();
					outFile.Close();
				}
			}
			// File.Move does not overwrite an existing target, so the original is deleted first.
			System.IO.File.Delete(orFile);
			System.IO.File.Move(tmpFile, orFile);
		}

		#endregion

		#region Exported ReportTo
		/// <summary>
		/// Exports data to report.
		/// </summary>
		/// <param name="saveXml">True if saving xml is needed; otherwise-false.</param>
		/// <param name="settings">Report settings.</param>
		public void ReportTo(bool saveXml, ReportSettings settings)
		{
#region Initialization

			// Any file already at the output path is deleted before the run starts.
			threadmutex = new System.Threading.Mutex(false);

			if (File.Exists(settings.FileName))
				File.Delete(settings.FileName);

			string fileBaseNameWithoutExtension = Path.GetFileNameWithoutExtension(settings.FileName);
			string dirName = Path.GetDirectoryName(settings.FileName);

			string fileFullBaseName = dirName + Path.DirectorySeparatorChar + fileBaseNameWithoutExtension;

#endregion
			// XLS is generated straight from the model by ExcelReportGenerator and returns before
			// the try block, so none of the cleanup below runs for it.
			if (GetReportType(settings.Type) == Reports.ReportType.XLS)
			{
				ExcelReportGenerator report = new ExcelReportGenerator(fileFullBaseName + ".xls");
				ExportCallback callback = new ExportCallback(Common.Model, settings);
				report.GenerateReport(callback);
				return;
			}

			// fill aditional info libraries
			List<ReportBookmark> bookmarks = this.GetBookmarks();
			ReportTableNode caseInfoNode = settings.IncludeCaseInfo ? this.GetCaseInfo(GetReportType(settings.Type)) : null;
			List<ReportAttachment> attachments = settings.IncludeAttachments ? this.GetAttachments() : null;
			Model.Data.ProductInfo productInfo = settings.IncludeProductInfo ? this.GetProductInfo() : null;
			ReportTreeNode modelRootNode = null;

			string fileFullName = fileFullBaseName + ".xml";
			string htmlFileFullName = String.Empty;
			// The report is written under the target's name, which carries the type's extension.
			string htmlFullFileName = settings.FileName;

			// Example: for FileName C:\out\case.pdf and type PDF, the XML is C:\out\case.xml and
			// the side folder is C:\out\case.PDF Files. The folder name written into the tree is
			// case.PDF Files, except for PDF, where it is the full path.
			string dirNameToPass = fileFullBaseName + "." + settings.Type + " Files";
			string xmlFileDirectoryName = Path.GetFileNameWithoutExtension(settings.FileName) + "." + settings.Type + " Files";

			if (GetReportType(settings.Type) == Reports.ReportType.PDF)
			{
				xmlFileDirectoryName = dirNameToPass;
			}

			try 
			{
#region progressScaler Part1 = 10%
				// The side folder is recreated empty on every run.
				Utils.FileSystemUtils.DeleteDirectory(dirNameToPass);
				Directory.CreateDirectory(dirNameToPass);

				if (GetReportType(settings.Type) == Reports.ReportType.XML)
				{
					// An XML report keeps its intermediate .xml, so the finally block does not
					// delete it.
					saveXml = true;
				}

				OnProgressChanged(5, null);
				// create model tree from logic tree
				if (GetReportType(settings.Type) == Reports.ReportType.PDF)
				{
					// The third argument acts as saveAll: a PDF keeps every node when image
					// binaries are to be saved, and other types do so when galleries are.
					modelRootNode = this.GetStorageRootNode(this.model_, settings.IsSelected, settings.NeedSaveNodeBinary(Model.Data.IconType.Image), settings);
				}
				else
				{
					modelRootNode = this.GetStorageRootNode(this.model_, settings.IsSelected, settings.NeedSaveNodeBinary(Model.Data.IconType.Gallery), settings);
				}

				if (settings.ShowUnparsed)
				{
					ApplyUnparsedLinks(modelRootNode);
				}

				// to save header extension results into model tree
				if (modelRootNode.Property == null)
				{
					modelRootNode.Property = new ReportProperties((Model.Data.Properties)null);
				}
				modelRootNode.Link = xmlFileDirectoryName;

				modelRootNode.ReportSettings = new ExportLibrary.Settings();
				modelRootNode.ReportSettings.ShowEmptyTables = settings.IncludeEmptyTables;
				
				// The marker rows carry the absolute side-folder path and the folder name used for
				// links into the serialized XML.
				ReportRow dirNameRowToPass = new ReportRow();
				dirNameRowToPass.Values.Add(new ReportCell("~~~###DIRNAME###~~~"));
				dirNameRowToPass.Values.Add(new ReportCell(dirNameToPass));
				ReportRow htmlDirNameRowToPass = new ReportRow();
				htmlDirNameRowToPass.Values.Add(new ReportCell("~~~###HTMLDIRNAME###~~~"));
				htmlDirNameRowToPass.Values.Add(new ReportCell(xmlFileDirectoryName));
				modelRootNode.Property.Rows.Add(dirNameRowToPass);
				modelRootNode.Property.Rows.Add(htmlDirNameRowToPass);

				if (bookmarks != null) 
				{
					modelRootNode.Bookmarks = bookmarks;
				}
				if (caseInfoNode != null) 
				{
					// необходима разбивка для длинных текстов в .pdf  
					if (GetReportType(settings.Type) == Reports.ReportType.PDF) 
					{
						modelRootNode.CaseInfos.Add(FormatCaseInfoNode(caseInfoNode));
					}
					else
					{
						modelRootNode.CaseInfos.Add(caseInfoNode);
					}
				}

				if (productInfo != null) 
				{
					modelRootNode.ProductInfo = new ReportProductInfo(productInfo);
				}

				if (attachments != null)
				{
					modelRootNode.Attachments = attachments;
				}

				OnProgressChanged(10, null);
#endregion
#region progressScaler Part2 = 60%

				// save binary recurrently
				progressScaler.Initialize(GetItemsCount(modelRootNode), 10, 70, new ProgressScaler.ProgressChangedEventHandler(this.progressScaler_ProgressChanged));
				// Binary saving fills the progress band from 10 to 70, scaled by the node count.
				this.SaveBinaryRecurrent(modelRootNode, settings, dirNameToPass, xmlFileDirectoryName);

				//save attachments
				if (attachments != null)
				{
					foreach (ReportAttachment attach in attachments)
					{
						// Attachments go into the same side folder as the node files, each under
						// its own unique name.
						this.SaveAttachment(attach, dirNameToPass);
					}
				}


				OnProgressChanged(70, null);
#endregion
#region progressScaler Part3 = 25%
				// 3) post-process nodes
				if (GetReportType(settings.Type) == Reports.ReportType.PDF)
				{
					// PDF only: border and logo images go into the Internal folder, then the
					// file-system pass and the gallery pass add grid nodes to each device.
					SaveTemporaryImage(dirNameToPass);

					{
						// create folders: file system and simcard file system
						this.CreateFolderGrid(ref modelRootNode, "~~~###File System###~~~", ReportFolderTypes.fileSystem.ToString());

						// create gallery (gallery and device gallery)
						this.CreateFolderGrid(ref modelRootNode, "~~~###Gallery###~~~", ReportFolderTypes.gallery.ToString());
					}
				}

				// save to .xml
				this.CreateXMLFile(settings.AppName, modelRootNode, fileFullName);
				// проход по полученному файлу с целью замены не валидных символов
				this.ChangeInvalidCharsInXML(fileFullName);

				OnProgressChanged(75, null);
#endregion
				// save userconfig xml with fonts dependencies (shipped beside the program's assembly, which
				// is the startup folder when the program runs itself)
				string configPath = Path.Combine(Path.GetDirectoryName(typeof(WizardReportManager).Assembly.Location), "fonts", "userconfig.xml");
				TuneUserConfig(configPath);
				OnProgressChanged(80, null);

				// A null result from the creator is turned into an exception, so the catch below
				// clears the files.
				Reports.IReport newReport = Export.CreatorDS.Create(GetReportType(settings.Type)); // HTML | PDF report through report library
				if (newReport != null)
				{
					newReport.SetConfiguration(settings.XslFile, fileFullName, htmlFullFileName, configPath);
					newReport.Generate();
				}
				else
				{
					Foundation.Diagnostics.Tracer.WriteLine("Error generate report. Report type undefined: type = ", settings.Type.ToString());
					throw new Exception("Error generate report. Report type undefined");
				}
			}

			catch (System.IO.FileNotFoundException ex) 
			{
				// Every failure clears the side folder, the .xml unless saveXml is set, and the
				// output file, and then rethrows to Report.
				ClearAllFiles(dirNameToPass, saveXml, fileFullName, htmlFullFileName);
				throw ex;
			}

			catch (System.Threading.ThreadAbortException ex) 
			{
				// An abort requested through Abort arrives here, cleans up the same way, and
				// reaches Report, which resets it.
				ClearAllFiles(dirNameToPass, saveXml, fileFullName, htmlFullFileName);
				throw ex;
			}

			catch (Exception ex) 
			{
				ClearAllFiles(dirNameToPass, saveXml, fileFullName, htmlFullFileName);
				throw ex;
			}

			finally 
			{
				// For PDF the side folder is removed after every run, successful or not; other
				// types keep it beside the output.
				if (GetReportType(settings.Type) == Reports.ReportType.PDF)
				{
					ClearAllFiles(dirNameToPass, saveXml, fileFullName, htmlFileFullName);
				}
				// The intermediate .xml survives only when saveXml is true. Report passes false,
				// so among reports started there only XML reports keep it.
				if (!saveXml && File.Exists(fileFullName))
				{
					File.Delete(fileFullName);
				}

				// restore after ESC operation
				Common.Model.OnEnableCancelButton(true);
			}
		}

		#endregion

		/// <summary>
		/// True when no child of the model root is in any state other than Unchecked, which
		/// includes the case of a root with no children.
		/// </summary>
		public bool IsEmptyRootNodes()
		{
			foreach (Model.Data.TreeItem child in Common.Model.Root)
			{
				if (((Model.Data.AbstractItemModel)child).CheckState != Model.Data.CheckState.Unchecked)
				{
					return false;
				}
			}
			return true;
		}
		#region Operations
		/// <summary>
		/// Clears the previous schemes, then treats each direct subdirectory as a report type named
		/// after the directory. Every .xslt with a .dio companion becomes a scheme, and a directory
		/// that yields none is left out. For example, a folder PDF holding b.xslt, b.dio and c.xslt
		/// gives type PDF with one scheme. Schemes are sorted by Name with String.CompareTo, which
		/// depends on the culture. An exception is only traced and ends the scan, and Opened is
		/// raised in every case.
		/// </summary>
		public void Open(string Directory)
		{
			Close();

			try
			{
				DirectoryInfo info = new DirectoryInfo(Directory);
				if (info.Exists)
				{
					foreach (DirectoryInfo dir in info.GetDirectories())
					{
						FileInfo[] files = dir.GetFiles('*' + SchemeExt);
						List<Scheme> schemes = new List<Scheme>();
						foreach (FileInfo t in files)
						{
							Scheme scheme = ReadScheme(t);
							if (scheme != null)
							{
								schemes.Add(scheme);
							}
						}

						schemes.Sort(delegate(Scheme s1, Scheme s2)
						             	{
						             		return s1.Name.CompareTo(s2.Name);
						             	});
						if (schemes.Count > 0)
						{
							_collection[dir.Name] = new FilesCollection(schemes);
							OnOpening(dir.Name, schemes);
						}
					}
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.Message);
			}
			finally
			{
				OnOpened();
			}
		}

		/// <summary>
		/// Reads the first dio element of the companion file. Its name attribute replaces the file
		/// name as the description, save_binary_node_types is a comma-separated list, and the three
		/// flags default to false. With no dio element, the scheme keeps the file name and empty
		/// text. A flag other than true or false, in any case, makes Convert.ToBoolean throw
		/// FormatException, which ends Open's scan.
		/// </summary>
		protected Scheme ReadScheme(FileInfo f)
		{
			string schemeDescription = f.Name;
			string schemeText = "";
			string[] saveBinaryNodeTypes = null;
			bool showUnparsed = false;
			bool hideAttachments = false;
			bool includeEmptyTables = false;

			string dioFileName = Path.ChangeExtension(f.FullName, DescriptionExt);
			if (File.Exists(dioFileName))
			{
				FileStream stream = new FileStream(dioFileName, FileMode.Open, FileAccess.Read);
				System.Xml.XmlDocument xmlD = new System.Xml.XmlDocument();
				xmlD.XmlResolver = null;
				xmlD.Load(stream);
				stream.Close();

				System.Xml.XmlNodeList nodes = xmlD.GetElementsByTagName("dio");
				if (nodes.Count > 0)
				{
					System.Xml.XmlNode node = nodes.Item(0);
					System.Xml.XmlAttribute xAttr = node.Attributes["name"];
					if (xAttr != null)
					{
						schemeDescription = xAttr.Value;
					}
					xAttr = node.Attributes["save_binary_node_types"];
					if (xAttr != null)
					{
						saveBinaryNodeTypes = xAttr.Value.Split(',');
					}
					xAttr = node.Attributes["show_unparsed"];
					if (xAttr != null)
					{
						showUnparsed = Convert.ToBoolean(xAttr.Value);
					}
					xAttr = node.Attributes["without_attachments"];
					if (xAttr != null)
					{
						hideAttachments = Convert.ToBoolean(xAttr.Value);
					}
					xAttr = node.Attributes["include_empty_tables"];
					if (xAttr != null)
					{
						includeEmptyTables = Convert.ToBoolean(xAttr.Value);
					}
					schemeText = node.InnerText;
				}

				return new
					Scheme(schemeDescription, schemeText, f, saveBinaryNodeTypes, showUnparsed, hideAttachments, includeEmptyTables);
			}
			return null;
		}

		/// <summary>
		/// Stores the model for ReportTo, sets MessageLock and starts Report on a new thread at
		/// below-normal priority. It returns at once, and the outcome arrives through the events.
		/// </summary>
		public void Proceed(Model.Data.Storage.IStorageModel model)
		{
			this.model_ = model;

			this.messagelock = true;

			this._report = new System.Threading.Thread(new System.Threading.ThreadStart(Report));
			this._report.Priority = System.Threading.ThreadPriority.BelowNormal;
			this._report.Start();
		}
		
		private Model.Data.Storage.IStorageModel model_;

		/// <summary>
		/// Calls Thread.Abort on the report thread; ReportTo cleans up, and Report resets the abort
		/// and raises Aborted. Requires an earlier Proceed, since _report is null before that.
		/// </summary>
		public void Abort()
		{
			this._report.Abort();
		}

		/// <summary>
		/// Clearing SelectedScheme raises SelectedTypeChanged and SelectedSchemeChanged with null
		/// before the map is emptied and Closed is raised.
		/// </summary>
		public void Close()
		{
			this.SelectedScheme = null;
			this._collection.Clear();
			OnClosed();
		}
		#endregion
		#region Event invocators
		/// <summary>
		/// The lock is cleared after the handlers return, so handlers still see MessageLock as
		/// true; OnReported and OnFailed follow the same order.
		/// </summary>
		protected virtual void OnAborted()
		{
			if (Aborted != null)
				Aborted();

			this.messagelock = false;
		}

		protected virtual void OnReporting()
		{
			if (Reporting != null)
				Reporting();
		}

		public virtual void OnReported()
		{
			if (Reported != null)
				Reported();

			this.messagelock = false;
		}

		public virtual void OnFailed(bool result, string text)
		{
			if (Failed != null)
				Failed(result, text);

			this.messagelock = false;
		}

		protected virtual void OnOpening(string Name, List<Scheme> Schemes)
		{
			if (Opening != null)
				Opening(Name, Schemes);
		}

		protected virtual void OnOpened()
		{
			if (Opened != null)
				Opened();
		}

		protected virtual void OnClosed()
		{
			if (Closed != null)
				Closed();
		}

		protected virtual void OnTargetChanged(string Target)
		{
			if (TargetChanged != null)
				TargetChanged(Target);
		}

		protected virtual void OnSelectedTypeChanged(string Type)
		{
			if (SelectedTypeChanged != null)
				SelectedTypeChanged(Type);
		}

		protected virtual void OnSelectedSchemeChanged(Scheme Scheme)
		{
			if (SelectedSchemeChanged != null)
				SelectedSchemeChanged(Scheme);
		}

		protected virtual void OnModeChanged(WizardReport.ReportMode Mode)
		{
			if (ModeChanged != null)
				ModeChanged(Mode);
		}

		/// <summary>
		/// During a report this is called from the report thread, so handlers run there.
		/// </summary>
		protected virtual void OnProgressChanged(Int32 progress, String text)
		{
			if (ProgressChanged != null)
				ProgressChanged(progress, text);
		}
		#endregion
	}
}
