namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// An element of the storage could not be created or written.
	/// </summary>
	public class BadStorage : Exception
	{
		public BadStorage(string key, string name) : base(key, name)
		{
		}
	}
}
