namespace Model.Data
{
	/// <summary>
	/// Data the program keeps about an item for itself: the id of the plug-in that acquired it.
	/// </summary>
	public class InternalInfo
	{
		private int pluginId_;

		public InternalInfo(int pluginId)
		{
			pluginId_ = pluginId;
		}

		public int PluginId
		{
			get { return pluginId_; }
		}
	}
}
