namespace GALRALIX.GUI.Interfaces
{
	/// <summary>
	/// The application as the entry point sees it: Run starts the main window and its message
	/// loop, Exit ends the loop.
	/// </summary>
	public interface IMainApp
	{
		void Run();

		void Exit();
	}
}
