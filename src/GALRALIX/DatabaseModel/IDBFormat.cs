using GALRALIX.DatabaseModel.Database;

namespace GALRALIX.DatabaseModel
{
	/// <summary>
	/// The files of a case on disk: version, data, view and their backups.
	/// </summary>
	public interface IDBFormat
	{
		bool VersionControl(string name);
		void SaveVersion(string sFileName);
		void DeleteFiles(string name);
		void Cleanup(string name);
		Node OpenData(string name);
		View OpenView(string name);
		void CloseData(Node root);
		void CloseView();
		string SaveAsObsolete(string name);
		void UnSaveObsolete(string name);
	}
}
