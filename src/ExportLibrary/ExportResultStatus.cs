namespace ExportLibrary
{
	/// <summary>
	/// Result of one IExportCallback request. OK and Ok are the same value under the two spellings
	/// the callers use; EndOfList means there is nothing more to hand out.
	/// </summary>
	public enum ExportResultStatus
	{
		OK = 0,
		Ok = OK,
		EndOfList = 1
	}
}
