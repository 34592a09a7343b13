namespace GALRALIX.MagicSorter
{
	/// <summary>
	/// A window that follows a sorting run it started itself (acquisition, stick import).
	/// </summary>
	public interface ISorterObserver
	{
		void OnSetMessage(string message);
		void OnInitProgress(int totalItems);
		void OnSetProgress(int items);
	}
}
