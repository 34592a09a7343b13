namespace GALRALIX
{
	/// <summary>
	/// A view page of the main window: it refills itself from the model and redraws on request.
	/// </summary>
	public interface IView
	{
		bool IsCustomHidden { get; set; }

		void Repopulate();

		void ReDraw();
	}
}
