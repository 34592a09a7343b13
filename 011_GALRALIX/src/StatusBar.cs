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
		/// The indexer and Count read this list, but Add and Remove change only Controls, so this
		/// list stays empty unless the indexer setter fills it.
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
			// Each item must be a Control or the cast throws.
			Controls.Add((Control)statusBarItem);
		}

        public void Add(object value)
        {
            Controls.Add((Control)value);
        }

        public void AddRange(object[] containerItem)
        {
            // This works only when the array really is a Control[], not an object[] that happens
            // to hold controls.
            Controls.AddRange((Control[])containerItem);
        }

		public void Remove(IStatusBarItem statusBarItem)
		{
			Controls.Remove((Control)statusBarItem);
		}

        public void Remove(object value)
        {
            Controls.Remove((Control)value);
        }

		public void RemoveAll()
		{
			Controls.Clear();
		}

		
		#endregion
	}
}
