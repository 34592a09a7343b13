namespace Model.Data.Link2
{
	/// <summary>
	/// The phone family whose Link2 parser reads a device node (ModelUtils.DetectPlugin). Stored
	/// in the workspace as its number, so the values must not change.
	/// </summary>
	public enum PluginIdEnum
	{
		NONE = 0,
		LGWindows = 1,
		SamsungLG = 2,
		RIMLowLevel = 3,
		RIMBackup = 4,
		Android = 5,
		GSMCardReader = 6,
		iPhone = 7,
		MotorolaPhones = 8,
		MotorolaiDen = 9,
		SanyoSCP7400 = 10,
		Siemens = 11,
		Nokia = 12,
		SymbianJP = 13,
		Samsung = 14,
		PalmPreWebOS = 15,
		PalmPhysical = 16,
		WindowsMobile = 17,
		SonyEricsson = 18
	}
}
