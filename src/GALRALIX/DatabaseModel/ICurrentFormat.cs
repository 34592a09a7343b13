namespace GALRALIX.DatabaseModel
{
	/// <summary>
	/// The case operations of the format the model works with.
	/// </summary>
	public interface ICurrentFormat
	{
		void New(string name);
		void Open(string name);
		void Close();
		void Save(string name);
		void SaveAs(string oldName, string newName);
		void Rollback();
	}
}
