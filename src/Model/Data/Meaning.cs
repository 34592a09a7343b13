namespace Model.Data
{
	/// <summary>
	/// What a tree item stands for. Names spelled two ways share one value.
	/// </summary>
	public enum Meaning
	{
		Undefined = 0,
		Invalid,
		Root,
		Case,
		CaseInfo,
		Device,
		// The export walks devices as folders (WizardExportManager.ExportNode).
		VirtualFolder = Device,
		Folder,
		folder = Folder,
		// The report walks a device's folders as sub-roots (WizardReportManager.GetLive) and the
		// export walks them as folders, so both names are the folder.
		Subroot = Folder,
		PhisicalFolder = Folder,
		// The Excel report walks folders as categories (ExportCallback.GetGridNodes/GetBinaryNode).
		Category = Folder,
		Directory,
		DIRECTORY = Directory,
		CustomFolder,
		FileSystemFolder,
		Container,
		// The workspace tree's names of the folder kinds it expands (MainTreeList.PopulateNode):
		// a folder is a list of items, a device a group of lists.
		ItemList = Folder,
		GroupList = Device,
		// Keeps its number (and those after it) as before the two names above were joined.
		Section = Container + 3,
		Bunch,
		Bundle,
		Table,
		TABLE = Table,
		// A grid as the report and export trees name it (ReportTableNode, ExportStrategy).
		GridValue = Table,
		Properties = Table,
		// The Excel report collects tables as list tables (ExportCallback.GetGridNodes).
		ListTable = Table,
		ItemsTable,
		xlsTable,
		Column,
		Binary,
		// A binary as the report and export trees name it (ReportBinaryNode, ExportStrategy).
		BinaryValue = Binary,
		Attribute = Binary,
		File,
		Files,
		Image,
		Map,
		Value,
		ValueItem,
		View,
		Tree,
		Raw,
		Unparsed,
		ParserData,
		SequentialData,
		AddressBook,
		Workbook,
		Worksheet,
		SIM_File,
		LOGS_FOLDER,
		LOG_FILE,
	}
}
