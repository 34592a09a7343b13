namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// One storage of a compound file, whatever the platform behind it.
	/// </summary>
	public interface IStorage
	{
		System.IO.Stream CreateStream(string name, uint grfMode);
		System.IO.Stream OpenStream(string name, uint grfMode);
		IStorage CreateStorage(string name, uint grfMode);
		IStorage OpenStorage(string name, uint grfMode);
		void DestroyElement(string name);
		IEnumSTATSTG EnumElements();
		STATSTG Stat(uint grfStatFlag);
		void Close();
	}
}
