/*
 * A WinForms status-bar panel that also keeps its own list of child items and an arbitrary Value
 * object. Neither the list nor Value changes what the panel displays.
 */
using System.Collections;
using System.Windows.Forms;

namespace GALRALIX
{
	public class StatusBarPanel : System.Windows.Forms.StatusBarPanel,IStatusBarItem
	{
		#region Variables
		/// <summary>
		/// Untyped list: Add(object) and AddRange accept anything, but the indexer getter casts to
		/// IStatusBarItem, so reading an item that does not implement it throws
		/// InvalidCastException.
		/// </summary>
		private ArrayList items = new ArrayList();
		private object value_;
		#endregion		
		#region Interface methods
		public StatusBarPanel()
		{
		}

		#endregion
		
		#region IContainer Members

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

		public void Add(IStatusBarItem containerItem)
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

		public void Remove(IStatusBarItem containerItem)
		{
			items.Remove(containerItem);
		}

		/// <summary>
		/// ArrayList.Remove drops only the first matching entry and does nothing when the value is
		/// absent.
		/// </summary>
		public void Remove(object value)
		{
			items.Remove(value); 
		}

		public void RemoveAll()
		{
			items.Clear(); 
		}

		public int Count
		{
			get
			{
				return items.Count;
			}
		}
		
		/// <summary>
		/// Kept apart from the inherited Text; setting it does not update the panel's shown text.
		/// </summary>
		public object Value
		{
			get{return value_;}
			set{value_ = value;}
		}
		#endregion
	}
}
