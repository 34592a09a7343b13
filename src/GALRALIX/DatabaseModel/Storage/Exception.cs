namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// Failure of the old case storage. The message is a resource key; the optional parameter is
	/// the file or element it is about.
	/// </summary>
	public class Exception : global::Model.Utils.ModelException
	{
		public Exception(string key) : base(key, null)
		{
		}

		public Exception(string key, string param) : base(key, param)
		{
		}
	}
}
