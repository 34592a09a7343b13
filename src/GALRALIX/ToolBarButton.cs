/*
 * A Windows Forms toolbar button that also acts as an ICommandBarItem container, keeping child
 * items in an untyped list and exposing its Tag as Value.
 */
using System.Collections;
using System.Windows.Forms;

namespace GALRALIX
{
	public class ToolBarButton : System.Windows.Forms.ToolBarButton, ICommandBarItem
	{
		/// <summary>
		/// Holds children of any type, but the indexer casts on read, so an entry added through
		/// Add(object) that is not an ICommandBarItem throws InvalidCastException when indexed.
		/// </summary>
		private ArrayList items = new ArrayList();

		public ToolBarButton() : base() {;}

		#region Implementation of ICommandBarItem
		public ICommandBarItem this[int index]
		{
			get
			{
				return (ICommandBarItem)items[index];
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

		public object Value
		{
			get
			{
				return Tag;
			}
			set
			{
				Tag = value;
			}
		}

		public void Add(ICommandBarItem containerItem)
		{
			items.Add(containerItem);
		}

		public void Add(object value)
		{
			items.Add(value);
		}

		public void AddRange(object[] containerItem)
		{
			items.AddRange(containerItem);
		}

		public void Remove(ICommandBarItem containerItem)
		{
			items.Remove(containerItem);
		}

		public void Remove(object value)
		{
			items.Remove(value);
		}

		public void RemoveAll()
		{
			items.Clear();
		}
		#endregion
	}
}
