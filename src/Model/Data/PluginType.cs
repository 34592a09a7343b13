namespace Model.Data
{
	/// <summary>
	/// Kind of plug-in the loader reports.
	/// </summary>
	public enum PluginType
	{
		ACQUISITION = 0,
		CSI = 1,
		IMAGE = 2,
		SIMCLONER = 3,
	}
}
