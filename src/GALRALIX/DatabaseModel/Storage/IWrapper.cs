namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// A compound-file storage together with the list of the elements it has handled.
	/// </summary>
	public interface IWrapper
	{
		void OpenStorage(string workPath);
		void CreateStorage(string workPath);
		void CloseStorage();
		void EnumIStorageObject();
		IStorage CreateSubStorage(string name);
		IStorage OpenSubStorage(string name);
		System.IO.Stream GetReadStream(string name);
		System.IO.Stream GetWriteStream(string name);
		byte[] LoadFromStream(string name, global::Model.Data.ServiceEnum service);
		void SaveToStream(string name, byte[] data);
		void Delete(string name);
		IStorage Storage { get; }
		FileObjects FileObjectsCollection { get; }
	}
}
