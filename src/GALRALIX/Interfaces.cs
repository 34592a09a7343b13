/*
 * Declares a general container contract with a count, single and range add, remove and remove-all,
 * all on plain objects. Typed containers for command bars, command bar items, status bar items and
 * views build on it, each adding an integer indexer and typed Add and Remove overloads.
 */
namespace GALRALIX {
    public interface IContainer {
        int Count { get; }
        void Add(object value);
        void AddRange(object[] collection);
        void Remove(object value);
        void RemoveAll();
    }

    public interface IContainerItem {
        object Value { get; set; }
    }

    public interface ICommandBar : IContainer {
        ICommandBarItem this[int index] { get; set; }
        void Add(ICommandBarItem commandBar);
        void Remove(ICommandBarItem commandBar);
    }

    public interface ICommandBarContainer : IContainer {
        ICommandBar this[int index] { get; set; }
        void Add(ICommandBar commandBar);
        void Remove(ICommandBar commandBar);
    }

    public interface IStatusBar : IContainer {
        IStatusBarItem this[int index] { get; set; }
        void Add(IStatusBarItem statusBarItem);
        void Remove(IStatusBarItem statusBarItem);
    }

    public interface IViewContainer : IContainer {
        IView this[int index] { get; set; }
        void Add(IView view);
        void Remove(IView view);
    }
}
