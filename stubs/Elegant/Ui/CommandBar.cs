// Stand-in for the command-bar interfaces of the commercial Elegant.Ui library (not served).
// GALRALIX.ToolBar implements ICommandBar and IContainer; the members are the ones that class provides.
namespace Elegant.Ui
{
	/// <summary>An item that can be placed on a command bar.</summary>
	public interface ICommandBarItem
	{
	}

	/// <summary>A container of command-bar items.</summary>
	public interface IContainer
	{
		int Count { get; }
		void Add(object value);
		void AddRange(object[] containerItem);
		void Remove(object value);
		void RemoveAll();
	}

	/// <summary>A command bar: an indexed container of command-bar items.</summary>
	public interface ICommandBar
	{
		ICommandBarItem this[int index] { get; set; }
		void Add(ICommandBarItem containerItem);
		void Remove(ICommandBarItem containerItem);
	}
}
