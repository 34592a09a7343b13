/*
 * Builds an archive from exported report content. Init(fullPath, formatID) must run first because
 * it creates nodeList_, and then PrepareExport, ExportGrid, ExportValue and ExportAttachment queue
 * FileNode entries into that list. CompleteOperation registers the archive file for rollback and
 * passes four callbacks and the item count to the native Initialize in ExportWrapper.dll. It then
 * calls BeginArchiving, and the native side asks, by item index, for each entry's relative path,
 * size, folder flag and data stream. Finish ends archiving, closes the nodes and streams that were
 * opened, and empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Model.Data;
using ExportLibrary;
using Utils;

namespace GALRALIX
{
	
public class ArchiveExportStrategy : ExportStrategy
{
	/// <summary>
	/// Callback table marshalled to Initialize; every delegate receives a zero-based index into
	/// nodeList_.
	/// </summary>
	public struct Functions
	{
		/// <summary>
		/// size is the native buffer's capacity in bytes; writtenBytes reports how many bytes were
		/// copied, or 0 when none were.
		/// </summary>
		public delegate void TGetItemPath(uint index, IntPtr path, int size, ref int writtenBytes);

		public TGetItemPath GetItemPath;

		public delegate void TGetItemSize(uint index, out ulong size);

		public TGetItemSize GetItemSize;

		public delegate void TGetStream(uint index, out IntPtr inStream);

		public TGetStream GetStream;

		public delegate void TGetIsFolderInfo(uint index, ref int isFolder);

		public TGetIsFolderInfo GetIsFolderInfo;
	}
	
	[DllImport("ExportWrapper.dll")]
	public static extern void Initialize([MarshalAsAttribute(UnmanagedType.LPWStr)]string path, int formatID, int itemCount,Functions funcs);
	
	[DllImport("ExportWrapper.dll")]
	public static extern int BeginArchiving();
	
	[DllImport("ExportWrapper.dll")]
	public static extern void EndArchiving(); 
	
	private string archivePath_=String.Empty;
	/// <summary>
	/// Kept in a field so the delegates given to native code stay referenced for as long as this
	/// strategy lives.
	/// </summary>
	private Functions funcs_;
	private bool createHashFiles_;
	private int formatID_;
	private List<FileNode> nodeList_;
	/// <summary>
	/// fileNode_ and refToStream_ are sized to nodeList_.Count in Init() and indexed the same way;
	/// slot i holds what GetStream last opened for item i, until Finish releases it.
	/// </summary>
	private FileNode[] fileNode_ = null;
	private ExportEngine exportEngine_;
	/// <summary>
	/// Counts successful GetStream calls and is reported to the export engine as the progress
	/// position.
	/// </summary>
	private int progressIndex_;
	private Utils.TransferStream[] refToStream_ = null;
	/// <summary>
	/// Records files created on disk so RollbackOperation can delete them; Init() adds the archive
	/// path.
	/// </summary>
	private ExportFileManager exportFileManager_;


	public ArchiveExportStrategy(ExportEngine exportEngine, bool createHashFiles)
	{
		exportEngine_ = exportEngine;
		createHashFiles_ = createHashFiles;
		exportFileManager_ = new ExportFileManager();
	}

	private ArchiveExportStrategy()
	{
		
	}
	
	/// <summary>
	/// Writes the item's path, relative to archivePath_, as a NUL-terminated UTF-16 string. With
	/// archivePath_ C:\out and node path C:\out\Reports\a.txt, the result is Reports\a.txt plus
	/// NUL: 14 chars, 28 bytes. If that exceeds size, nothing is copied.
	/// </summary>
	public void GetPath(uint index, IntPtr path, int size,ref int writtenBytes)
	{
		try
		{
			// If CheckAbort throws, the catch reports 0 bytes written, just as the other callbacks
			// report zero values on failure.
			Common.WizardExportManager.CheckAbort();
			
			FileNode node = (FileNode)nodeList_[(int)index];
			string cathname = node.Path;
			
			string tmp = cathname.Replace(archivePath_, "").TrimStart(new char[] {'\\'});
			
			tmp = tmp + "\0";
			UnicodeEncoding unicode = new UnicodeEncoding();
			byte[] pathBytes = unicode.GetBytes(tmp);
			if (pathBytes.Length > size)
				writtenBytes = 0;
			else
			{
				Marshal.Copy(pathBytes, 0, path, pathBytes.Length);
				
				writtenBytes = pathBytes.Length;
			}
		}
		catch(Exception e)
		{
			Trace.WriteLine("Callback \"GetPath\" Exception :");
			Trace.WriteLine(e.Message + e.StackTrace);
			writtenBytes = 0;
		}
	}
	public void GetItemSize(uint index,out ulong size)
	{
		
		try
		{
			Common.WizardExportManager.CheckAbort();
			
			FileNode node = (FileNode)nodeList_[(int)index];
			size = (ulong)node.Length;
		}
		catch(Exception e)
		{
			Trace.WriteLine("Callback \"GetItemSize\" Exception :");
			Trace.WriteLine(e.Message + e.StackTrace);
			size = 0;
		}
	}
	/// <summary>
	/// Returns a native stream pointer over item index, or IntPtr.Zero on failure. Any node or
	/// TransferStream left from an earlier request for the same index is closed first, so repeated
	/// requests don't stack open streams. The node is stored before the abort check, so Finish
	/// still closes it if CheckAbort throws.
	/// </summary>
	public void GetStream(uint index, out IntPtr inStream)
	{
		try
		{
			if (fileNode_[index] != null)
			{
				fileNode_[index].Close();
				fileNode_[index] = null;
			}	
			
			fileNode_[index] = (FileNode)nodeList_[(int)index];
			fileNode_[index].Open();
		
			if (refToStream_[index] != null)
			{
				refToStream_[index].Dispose();
				refToStream_[index] = null;
			}
			
			Common.WizardExportManager.CheckAbort();
			refToStream_[index] = new TransferStream((System.IO.Stream)fileNode_[index].Stream);
			inStream = refToStream_[index].NativeStream;
			// Progress advances once per stream handed out, not per byte read.
			exportEngine_.OnProgressChanged(progressIndex_++,null);
		}
		catch(Exception e)
		{
			Trace.WriteLine("Callback \"GetStream\" Exception :");
			Trace.WriteLine(e.Message + e.StackTrace);
			inStream = IntPtr.Zero;
		}
	}
	/// <summary>
	/// Native code expects an int: 1 for folder nodes such as those from PrepareExport, and 0
	/// otherwise or on error.
	/// </summary>
	public void GetIsFolderInfo(uint index, ref int isFolder)
	{
		
		try
		{
			Common.WizardExportManager.CheckAbort();
			
			FileNode node = (FileNode)nodeList_[(int)index];
			isFolder = node.IsFolder ? 1 : 0;
		}
		catch(Exception e)
		{
			Trace.WriteLine("Callback \"GetIsFolderInfo\" Exception :");
			Trace.WriteLine(e.Message + e.StackTrace);
			isFolder = 0;
		}
	}	
	
	/// <summary>
	/// Called by CompleteOperation after all export calls, since Initialize fixes the item count at
	/// nodeList_.Count.
	/// </summary>
	public void Init()
	{
		exportFileManager_.AddFile(archivePath_);
		
		funcs_ = new Functions();
		
		funcs_.GetItemPath = new Functions.TGetItemPath(GetPath);
		funcs_.GetItemSize = new Functions.TGetItemSize(GetItemSize);
		funcs_.GetStream = new Functions.TGetStream(GetStream);
		funcs_.GetIsFolderInfo = new Functions.TGetIsFolderInfo(GetIsFolderInfo);
		Initialize(archivePath_,formatID_,nodeList_.Count,funcs_);
		
		refToStream_ =  new TransferStream[nodeList_.Count];
		
		fileNode_ = new FileNode[nodeList_.Count];
		
		
		progressIndex_ = 0;
	}

	public override void Init(string fullPath, int formatID)
	{
		archivePath_=fullPath;
		formatID_ = formatID;
		
		nodeList_ =  new List<FileNode>();
		
	}

	
	/// <summary>
	/// Writes the grid as tab-separated text, each title and value in double quotes, with a header
	/// line of column titles. Columns A, B and a row 1, 2 give "A"\t"B" then "1"\t"2".
	/// </summary>
	public override void ExportGrid(ReportTableNode grid, string path, string filename)
	{
		try
		{
			MemoryStream tmpStream = new MemoryStream();
			// The encoding is UTF-16, so StreamWriter writes a byte order mark before the text.
			TextWriter writer = new StreamWriter(tmpStream,Encoding.Unicode);
			
			// A grid with no columns produces no file.
			if (grid.Columns.Count<1)
			{
				writer.Close();
				return;
			}
			
			for(int i=0; i<grid.Columns.Count-1; i++)
			{
				writer.Write("\"" + ((ReportCell)grid.Columns[i]).Title + "\"" + "\t");
			}
			writer.WriteLine("\"" + ((ReportCell)grid.Columns[grid.Columns.Count-1]).Title + "\"");
			
			foreach (ReportRow row in grid.Rows)
			{
				for(int i=0; i<row.Values.Count-1; i++)
				{
					// Each cell is passed to CheckAndSaveValue with the same path before its text
					// is written.
					CheckAndSaveValue(row.Values[i].Cell, path);
					writer.Write("\"" + row.Values[i].ToString() + "\"" + "\t");
				}
				CheckAndSaveValue(row.Values[row.Values.Count-1].Cell, path);
				writer.WriteLine("\"" + row.Values[row.Values.Count-1].ToString() + "\"");
			}
			// The writer is flushed rather than closed, because closing a StreamWriter also closes
			// the MemoryStream the node reads. The position is then rewound so reading starts at
			// byte 0.
			writer.Flush();
			tmpStream.Position = 0;
			
			FileNode node = FileNode.CreateFileNodeAsFile( path + System.IO.Path.DirectorySeparatorChar + filename, tmpStream);
			
			nodeList_.Add(node);

			Trace.WriteLine("ExportGrid - Add Grid : name = ",
			                path + System.IO.Path.DirectorySeparatorChar +
			                filename);
		}
		catch(Exception e)
		{
			Trace.WriteLine("ExportGrid Exception :");
			Trace.WriteLine(e.Message + e.StackTrace);
		}
	}

	/// <summary>
	/// Queues value as file fileName under path. With createHashFiles_ set, its Hashes are
	/// serialized as XML into a sibling entry named fileName plus hashext, queued ahead of the
	/// value's entry. The node is closed before being queued; GetStream reopens it later.
	/// </summary>
	public override void ExportValue(AbstractItemModel value, string path, string fileName)
	{
		try
		{
			FileNode node = FileNode.CreateFileNodeAsFile( path + System.IO.Path.DirectorySeparatorChar + fileName, value);
			node.Open();
			
			if (createHashFiles_)
			{
				Hashes hashes = Utils.Utils.getHashes(node.Stream, false);
				MemoryStream stream = new MemoryStream();
				XmlSerializer serial = new XmlSerializer(typeof(Hashes));
				serial.Serialize(stream, hashes);
				stream.Position = 0;
				FileNode hashNode =FileNode.CreateFileNodeAsFile( path + System.IO.Path.DirectorySeparatorChar + fileName + hashext, stream);
				nodeList_.Add(hashNode);
			}
			
			node.Close();
			nodeList_.Add(node);
			Trace.WriteLine("ExportValue - Add Value : name = ", path + System.IO.Path.DirectorySeparatorChar + fileName);
		}
		catch(Exception e)
		{
			Trace.WriteLine("ExportValue Exception :");
			Trace.WriteLine(e.Message + e.StackTrace);
		}
	}

	/// <summary>
	/// Picks a base name and then delegates: "Cell" for cells, the path's FullBaseName for
	/// binaries. Any other type throws NotImplementedException, which is not caught here.
	/// </summary>
	public override void ExportValue(AbstractItemModel value, string path)
	{
		string suggestedFileName = String.Empty;
		
		if (value is Cell)
		{
			suggestedFileName = "Cell";
		}
		else
		if (value is Binary)
		{
			suggestedFileName = (value as Binary).GetPath().FullBaseName;
		}
		else
		{
			throw new NotImplementedException();
		}
		
		string fileName = DSUtils.CreateUniqueFileName(suggestedFileName, path, "",false);
		
		ExportValue(value, path, fileName);
	}

	/// <summary>
	/// Same flow as the three-argument ExportValue, with the data taken from the attachment's
	/// ToStream().
	/// </summary>
	public override void ExportAttachment(ReportAttachment attachment, string path, string fileName)
	{
		try
		{
			FileNode node = FileNode.CreateFileNodeAsFile( path + System.IO.Path.DirectorySeparatorChar + fileName, attachment.Attachment.ToStream());
			node.Open();
			
			if (createHashFiles_)
			{
				Hashes hashes = Utils.Utils.getHashes(node.Stream, false);
				// Not disposed here: the archiver reads the hash stream when the archive is written.
				MemoryStream stream = new MemoryStream();
				XmlSerializer serial = new XmlSerializer(typeof(Hashes));
				serial.Serialize(stream, hashes);
				stream.Position = 0;
				FileNode hashNode =FileNode.CreateFileNodeAsFile( path + System.IO.Path.DirectorySeparatorChar + fileName + hashext, stream);
				nodeList_.Add(hashNode);
			}
			
			node.Close();
			nodeList_.Add(node);
			
			
			Trace.WriteLine("ExportAttachment - Add Attachment : name = ", path + System.IO.Path.DirectorySeparatorChar + fileName);
		}
		catch(Exception e)
		{
			Trace.WriteLine("ExportAttachment Exception :");
			Trace.WriteLine(e.Message + e.StackTrace);
		}
	}
	
	/// <summary>
	/// Queues path as a folder entry backed by an empty stream.
	/// </summary>
	public override void PrepareExport(string path)
	{
		MemoryStream m = new MemoryStream();
	    nodeList_.Add(FileNode.CreateFileNodeAsFolder(path,m));
	}
	/// <summary>
	/// A nonzero result from BeginArchiving is traced and thrown as an exception; on that path
	/// Finish is not called.
	/// </summary>
	public override void CompleteOperation()
	{
		Init();
		int error = BeginArchiving();
		if (error != 0)
			{
				Trace.WriteLine("BeginArchiving failed : error = " + error);
				throw new Exception("Error archiving");
			}
		Finish();
	}
	
	/// <summary>
	/// Only Init() registers files with exportFileManager_, so before CompleteOperation there is
	/// nothing to delete.
	/// </summary>
	public override void RollbackOperation()
	{
		exportFileManager_.DeleteAll();
	}

	/// <summary>
	/// Returns a name that is unique within nodeNameList and records it there. If the cleaned name
	/// is already taken, " ( n )" is inserted before the extension, for n = 1, 2, and so on. With
	/// a.txt and a ( 1 ).txt already listed, the result is a ( 2 ).txt. The comparison is
	/// case-sensitive.
	/// </summary>
	public override string CorrectName(ArrayList nodeNameList, string nodeName)
	{
		string cleared = DSUtils.CorrectFileName((string)nodeName.Clone());
		
		string oldext = System.IO.Path.GetExtension(cleared);
		string tname = System.IO.Path.GetFileNameWithoutExtension(cleared);
		string resname = cleared;
		
		if (nodeNameList.Contains(cleared) == false)
			nodeNameList.Add(cleared);
		else
		{
			int nn=1;

			while (nodeNameList.Contains(resname))
			{
				resname = tname + " ( " + Convert.ToString(nn) + " )" + oldext;
				nn++;
			}
			nodeNameList.Add(resname);
		}
		return resname;
	}
	
	/// <summary>
	/// Streams are released only after EndArchiving, since GetStream gave their native pointers to
	/// the archiver. Arrays already null are skipped. Errors are traced, not rethrown.
	/// </summary>
	public override void Finish()
	{
		try
		{
			EndArchiving();
			
			if (fileNode_!=null)
			{
				for(int i=0;i<fileNode_.GetLength(0);i++)
				{
					if (fileNode_[i]!=null)
					{
						fileNode_[i].Close();
						fileNode_[i]=null;
					}
				}
				fileNode_=null;
			}
			if (refToStream_!=null)
			{
				for(int i=0;i<refToStream_.GetLength(0);i++)
				{
					if (refToStream_[i]!=null)
					{
						refToStream_[i].Dispose();
						refToStream_[i] = null;
					}
				}
				refToStream_=null;
			}
			nodeList_ = new List<FileNode>();
			GC.Collect();
		}
		catch(Exception e)
		{
			Trace.WriteLine("Finishing ExportArchiving failed ");
			Trace.WriteLine(e.Message + e.StackTrace);
		}
	}	
}
}
