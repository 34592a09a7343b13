using System;
using Model.Data;

namespace ExportLibrary
{
	/// <summary>
	/// Everything one report run needs from the wizard: output and scheme files, the mode, the
	/// report type (the scheme folder name) and the switches read from the scheme's description.
	/// </summary>
	public class ReportSettings
	{
		private string fileName_;
		private string xslFile_;
		private bool isSelected_;
		private string type_;
		private string appName_;
		private bool includeCaseInfo_;
		private bool includeAttachments_;
		private bool includeProductInfo_;
		private bool showUnparsed_;
		private string[] saveBinaryNodeTypes_;
		private bool includeEmptyTables_;

		public ReportSettings(string fileName, string xslFile, bool isSelected, string type, string appName,
			bool includeCaseInfo, bool includeAttachments, bool includeProductInfo, bool showUnparsed,
			string[] saveBinaryNodeTypes, bool includeEmptyTables)
		{
			fileName_ = fileName;
			xslFile_ = xslFile;
			isSelected_ = isSelected;
			type_ = type;
			appName_ = appName;
			includeCaseInfo_ = includeCaseInfo;
			includeAttachments_ = includeAttachments;
			includeProductInfo_ = includeProductInfo;
			showUnparsed_ = showUnparsed;
			saveBinaryNodeTypes_ = saveBinaryNodeTypes;
			includeEmptyTables_ = includeEmptyTables;
		}

		public string FileName
		{
			get { return fileName_; }
		}

		public string XslFile
		{
			get { return xslFile_; }
		}

		public bool IsSelected
		{
			get { return isSelected_; }
		}

		public string Type
		{
			get { return type_; }
		}

		public string AppName
		{
			get { return appName_; }
		}

		public bool IncludeCaseInfo
		{
			get { return includeCaseInfo_; }
		}

		public bool IncludeAttachments
		{
			get { return includeAttachments_; }
		}

		public bool IncludeProductInfo
		{
			get { return includeProductInfo_; }
		}

		public bool ShowUnparsed
		{
			get { return showUnparsed_; }
		}

		public bool IncludeEmptyTables
		{
			get { return includeEmptyTables_; }
		}

		/// <summary>
		/// True when the scheme lists the node's icon type among the types whose binaries are saved
		/// (the .dio "save_binary_node_types" names, without case). Names are compared by value, so
		/// the two spellings of one icon type (Image and Gallery, Folder and FileSystem ...) match.
		/// </summary>
		public bool NeedSaveNodeBinary(IconType nodeType)
		{
			if (saveBinaryNodeTypes_ == null)
			{
				return false;
			}
			foreach (string type in saveBinaryNodeTypes_)
			{
				IconType listed;
				if (Enum.TryParse<IconType>(type.Trim(), true, out listed) && listed == nodeType)
				{
					return true;
				}
			}
			return false;
		}
	}
}
