namespace GALRALIX
{
	/// <summary>
	/// An item of a command bar (a toolbar button) that can hold sub-items of its own.
	/// </summary>
	public interface ICommandBarItem : IContainer, IContainerItem
	{
		ICommandBarItem this[int index] { get; set; }
		void Add(ICommandBarItem commandBarItem);
		void Remove(ICommandBarItem commandBarItem);
	}
}
