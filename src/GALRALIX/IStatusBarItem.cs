namespace GALRALIX
{
	/// <summary>
	/// An item of the status bar (a panel) that can hold sub-items of its own.
	/// </summary>
	public interface IStatusBarItem : IContainer, IContainerItem
	{
		IStatusBarItem this[int index] { get; set; }
		void Add(IStatusBarItem statusBarItem);
		void Remove(IStatusBarItem statusBarItem);
	}
}
