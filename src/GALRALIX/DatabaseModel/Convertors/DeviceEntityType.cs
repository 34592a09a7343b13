namespace GALRALIX.DatabaseModel.Convertors
{
	/// <summary>
	/// Kind of an entity of a legacy backup. LoadedEntity.GetType has no kind to give and returns
	/// null.
	/// </summary>
	public class DeviceEntityType
	{
	}
}
