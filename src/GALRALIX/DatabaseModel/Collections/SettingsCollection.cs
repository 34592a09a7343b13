using System.Collections;
using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.DatabaseModel.Collections
{
	using Settings = GALRALIX.DatabaseModel.Database.Settings;

	/// <summary>
	/// Settings of the nodes and rows of the tree, flattened in the order View.UpdateSettings
	/// walks them.
	/// </summary>
	public class SettingsCollection : CollectionBase
	{
		public Settings this[int index]
		{
			get { return (Settings)List[index]; }
			set { List[index] = value; }
		}

		public int Add(Settings settings)
		{
			return List.Add(settings);
		}
	}
}
