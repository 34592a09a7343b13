/*
 * Writes report content to plain files. Tables become tab-separated UTF-16 text, and binary values
 * and attachments are copied byte for byte, each optionally with an XML hash file beside it. Every
 * written file and the prepared directory are registered with an ExportFileManager, so
 * RollbackOperation can delete everything the export produced. PrepareExport creates the target
 * directory; the writing methods do not create it. Init, Finish and CompleteOperation do nothing.
 */
#region Using directives

using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Serialization;


using GALRALIX.DatabaseModel.Disk;
using ExportLibrary;
using Model.Data;
using Utils;

#endregion

namespace GALRALIX
{
	#region SimpleExportStrategy class
	/// <summary>
	/// Provide base functionality for export report.
	/// </summary>
	public class SimpleExportStrategy : ExportStrategy
	{


		#region Private members
		/// <summary>
		/// When true, each exported value and attachment also gets a serialized Hashes file named
		/// after it with the hash extension.
		/// </summary>
		private bool createHashFiles_;
		private ExportFileManager exportFileManager_;

		#endregion

		#region Ctor
		public SimpleExportStrategy(bool createHashFiles)
		{
			createHashFiles_ = createHashFiles;
			exportFileManager_ = new ExportFileManager();
		}

		private SimpleExportStrategy()
		{

		}
		#endregion

		#region Public functions overrides
		public override void ExportGrid(ReportTableNode grid, string path, string fileName)
		{
			TextWriter textStream = null;
			string fullFileName = path + System.IO.Path.DirectorySeparatorChar + fileName;
			try
			{
				// The path is registered before the file is opened, so a rollback also removes a
				// partly written file.
				exportFileManager_.AddFile(fullFileName);
				// false overwrites any existing file. Encoding.Unicode writes UTF-16 with a
				// byte-order mark.
				textStream = new StreamWriter(fullFileName, false, Encoding.Unicode);

				// A grid with no columns still leaves an empty file behind.
				if (grid.Columns.Count < 1)
				{
					textStream.Close();
					return;
				}

				// write column's names
				int i = 0;
				// Each title is wrapped in quotes and followed by a tab, except the last, which
				// ends the line. For example, columns A and B give "A"<tab>"B".
				for (i = 0; i < grid.Columns.Count - 1; i++)
				{
					textStream.Write("\"" + ((ReportCell)grid.Columns[i]).Title + "\"" + gridseparator);
				}
				textStream.WriteLine("\"" + ((ReportCell)grid.Columns[grid.Columns.Count - 1]).Title + "\"");

				// write row's values
				foreach (ReportRow gridRow in grid.Rows)
				{
					// Each binary cell is also saved to its own file through CheckAndSaveValue,
					// while its text form goes into the grid row.
					for (i = 0; i < gridRow.Values.Count - 1; i++)
					{
						CheckAndSaveValue(gridRow.Values[i].Cell, path);
						textStream.Write("\"" + gridRow.Values[i].ToString() + "\"" + gridseparator);
					}
					CheckAndSaveValue(gridRow.Values[gridRow.Values.Count - 1].Cell, path);
					textStream.WriteLine("\"" + gridRow.Values[gridRow.Values.Count - 1].ToString() + "\"");
				}

			}
			catch (Exception e)
			{
				Trace.WriteLine("ExportGrid: Creating file Stream  failed.");
				Trace.WriteLine("ExportGrid: Path = " + path + " FileName = " + fileName);

				Trace.WriteLine(e.Message + e.StackTrace);
				// The failure is traced, then rethrown with its stack intact, so the caller can
				// roll back.
				throw;
			}
			finally
			{
				if (textStream != null)
					textStream.Close();
			}
		}

		public override void ExportValue(AbstractItemModel value, string path, string fileName)
		{
			// Stream.Null marks a stream as not opened, so the finally block closes only the
			// streams that were actually opened.
			Stream cellStream = Stream.Null;
			Stream targetStream = Stream.Null;
			Stream hashStream = Stream.Null;
			string fullFileName = path + System.IO.Path.DirectorySeparatorChar + fileName;
			string hashFileName = fullFileName + hashext;

			try
			{
				exportFileManager_.AddFile(fullFileName);

				// Only Cell and Binary values can be exported. Anything else throws
				// NotImplementedException, which is traced and rethrown.
				if (value is Cell)
				{
					cellStream = (value as Cell).ToStream();
				}
				else if (value is Binary)
				{
					cellStream = (value as Binary).ToStream();
				}
				else
				{
					throw new NotImplementedException();
				}

				targetStream = new FileStream(fullFileName, FileMode.Create, FileAccess.Write);
				GALRALIX.DatabaseModel.Disk.Utils.Copy(cellStream, targetStream);
				// Closed before hashing, so the hash reads the whole file and no open writer locks it.
				targetStream.Close();
				targetStream = Stream.Null;

				if (createHashFiles_)
				{
					exportFileManager_.AddFile(hashFileName);
					// The hash is computed from the file just written to disk.
					Hashes h = Utils.Utils.getHashes(fullFileName, false);
					hashStream = new FileStream(hashFileName, FileMode.Create, FileAccess.Write);

					XmlSerializer ser = new XmlSerializer(typeof(Hashes));
					ser.Serialize(hashStream, h);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("ExportValue: Creating files Streams failed.");
				Trace.WriteLine("ExportValue: Path = " + path + " FileName = " + fileName);
				Trace.WriteLine(e.Message + e.StackTrace);

				throw;
			}
			finally
			{
				if (cellStream != Stream.Null)
				{
					cellStream.Close();
					cellStream=Stream.Null;
				}
				if (targetStream != Stream.Null)
				{
					targetStream.Close();
					targetStream=Stream.Null;
				}
				if (hashStream != Stream.Null)
				{
					hashStream.Close();
					hashStream=Stream.Null;
				}
			}
		}

		public override void ExportValue(AbstractItemModel value, string path)
		{
			string nameWithoutExt = string.Empty;

			if (value is Cell)
			{
				nameWithoutExt = "Cell";
			}
			else if (value is Binary)
			{
				// Cells are named "Cell" and binaries use their base name. CreateUniqueFileName is
				// given no extension and picks a name not yet used in path.
				nameWithoutExt = (value as Binary).GetPath().FullBaseName;
			}
			else
			{
				throw new NotImplementedException();
			}

			// unique name must not include extension always.
			string fileName = DSUtils.CreateUniqueFileName(nameWithoutExt, 
				path, "", false);
			ExportValue(value, path, fileName);
		}

		/// <summary>
		/// Export attachment into the file.
		/// </summary>
		public override void ExportAttachment(ReportAttachment attachment,string path, string fileName)
		{

			Stream sourceStream = Stream.Null;
			Stream targetStream = Stream.Null;
			Stream hashStream = Stream.Null;
			string fullFileName = path + System.IO.Path.DirectorySeparatorChar + fileName;
			string hashFileName = fullFileName + hashext;

			try
			{
				exportFileManager_.AddFile(fullFileName);

				// The source stream stays open after copying, because the hash below is computed
				// from it.
				sourceStream = attachment.Attachment.ToStream();

				targetStream = new FileStream(fullFileName, FileMode.Create, FileAccess.Write);

				GALRALIX.DatabaseModel.Disk.Utils.Copy(sourceStream, targetStream);

				if (createHashFiles_)
				{
					exportFileManager_.AddFile(hashFileName);
					// The hash is taken from the source stream rewound to the start, not from the
					// written file. This needs a seekable stream, since setting Position on one
					// that cannot seek throws NotSupportedException.
					sourceStream.Position = 0;
					Hashes h = Utils.Utils.getHashes(sourceStream, false);
					hashStream = new FileStream(hashFileName, FileMode.Create, FileAccess.Write);

					XmlSerializer ser = new XmlSerializer(typeof(Hashes));
					ser.Serialize(hashStream, h);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("ExportAttachment: Creating files Streams failed.");
				Trace.WriteLine("ExportAttachment: Path = " + path + " FileName = " + fileName);
				Trace.WriteLine(e.Message + e.StackTrace);
                throw;
			}
			finally
			{
				if (sourceStream != Stream.Null)
				{
					sourceStream.Close();
					sourceStream=Stream.Null;
				}
				if (targetStream != Stream.Null)
				{
					targetStream.Close();
					targetStream=Stream.Null;
				}
				if (hashStream != Stream.Null)
				{
					hashStream.Close();
					hashStream=Stream.Null;
				}
			}

		}

		public override void Init(string fullPath, int formatID)
		{
			
		}

		public override void Finish()
		{
		}

		public override void CompleteOperation()
		{
		}

		public override void RollbackOperation()
		{
			// Deletes every file and directory registered so far, then empties the manager's
			// lists.
			exportFileManager_.DeleteAll();
		}
		public override void PrepareExport(string path)
		{
			DirectoryInfo dir = new DirectoryInfo(path);
			// The path is registered before it is created. DirectoryInfo.Create does nothing if
			// the directory already exists, yet the path is still registered for rollback.
			exportFileManager_.AddDirectory(path);
			dir.Create();
		}
		#endregion

		public override string CorrectName(ArrayList nodeNameList, string nodeName)
		{
			// Returns nodeName after DSUtils.CorrectFileName, which makes it usable as a file
			// name.
			nodeName = DSUtils.CorrectFileName((string)nodeName.Clone());
			return nodeName;
		}
	}
	#endregion
}
