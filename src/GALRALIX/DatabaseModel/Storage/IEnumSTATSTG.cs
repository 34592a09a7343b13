namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// Walks the elements of a storage one STATSTG at a time.
	/// </summary>
	public interface IEnumSTATSTG
	{
		void Next(uint celt, out STATSTG rgelt, out int pceltFetched);
		void Reset();
		void Close();
	}
}
