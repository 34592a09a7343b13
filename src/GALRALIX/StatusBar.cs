/*
 * A Windows Forms status bar that also keeps its own item list, which the IStatusBar indexer and
 * Count read. Each add or remove call changes both the Controls collection and that list, Controls
 * first. Every item must therefore be a Control, or the cast throws InvalidCastException before
 * either collection changes.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;

namespace GALRALIX
{
	/// <summary>
	/// Represents a list of StatusBarItem objects.
	/// </summary>
	public class StatusBar : System.Windows.Forms.StatusBar, IStatusBar, IContainer
	{
		/// <summary>
		/// The indexer and Count read this list. Add, AddRange, Remove and RemoveAll keep it in
		/// step with Controls.
		/// </summary>
		private ArrayList items = new ArrayList();
		public StatusBar()
		{
		}

		#region IStatusBar Members

		public IStatusBarItem this[int index]
		{
            get
            {
                return (IStatusBarItem)items[index];
            }
            // The setter replaces the entry only in the list. Controls keeps the control that was
            // added earlier.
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

		public void Add(IStatusBarItem statusBarItem)
		{
			Controls.Add((Control)statusBarItem);
			items.Add(statusBarItem);
		}

        public void Add(object value)
        {
            Controls.Add((Control)value);
            items.Add(value);
        }

        public void AddRange(object[] containerItem)
        {
            // The cast succeeds only if the array's runtime type is Control[] or derived from it.
            // A plain object[] holding controls throws InvalidCastException.
            Controls.AddRange((Control[])containerItem);
            items.AddRange(containerItem);
        }

		public void Remove(IStatusBarItem statusBarItem)
		{
			Controls.Remove((Control)statusBarItem);
			items.Remove(statusBarItem);
		}

        public void Remove(object value)
        {
            Controls.Remove((Control)value);
            items.Remove(value);
        }

		public void RemoveAll()
		{
			// Clears every child control, including any added to Controls by other means.
			Controls.Clear();
			items.Clear();
		}

		
		#endregion
	}
}
