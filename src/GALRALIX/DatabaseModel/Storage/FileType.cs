namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// Element kinds of a compound file, with the values of ole32's STGTY.
	/// </summary>
	public enum FileType
	{
		Storage = 1,
		Stream = 2,
		LockBytes = 3,
		Property = 4
	}
}
