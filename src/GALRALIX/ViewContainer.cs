using System.Collections;
using System.Windows.Forms;

namespace GALRALIX
{
	/// <summary>
	/// The panel of the main window that holds the views. It also keeps the list of views added
	/// to it; a view that is a control is placed on the panel as well.
	/// </summary>
	public class ViewContainer : Panel, IViewContainer
	{
		private ArrayList items = new ArrayList();

		public ViewContainer()
		{
		}

		public IView this[int index]
		{
			get
			{
				return (IView)items[index];
			}
			set
			{
				items[index] = value;
			}
		}

		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		public void Add(IView view)
		{
			Add((object)view);
		}

		public void Add(object value)
		{
			items.Add(value);
			Control control = value as Control;
			if (control != null)
			{
				Controls.Add(control);
			}
		}

		public void AddRange(object[] collection)
		{
			foreach (object value in collection)
			{
				Add(value);
			}
		}

		public void Remove(IView view)
		{
			Remove((object)view);
		}

		public void Remove(object value)
		{
			items.Remove(value);
			Control control = value as Control;
			if (control != null)
			{
				Controls.Remove(control);
			}
		}

		public void RemoveAll()
		{
			foreach (object value in items.ToArray())
			{
				Remove(value);
			}
		}
	}
}
