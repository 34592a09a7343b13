using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using System;

using RennoVia.Controls.Common;

namespace RennoVia.Controls.Repeater
{
	#region RepeaterColumnCollection
	/// <summary>
	/// RepeaterColumnCollection holds a list of ReapeterColumns.
	/// </summary>
	public class RepeaterColumnCollection : CollectionWithEvents 
	{
		#region Operations

		/// <summary>
		/// Adds a ReapeterColumn to the list.
		/// </summary>
		/// <param name="value"></param>
		/// <return>Return the added RepeaterColumn.</return>
		public RepeaterColumn Add(RepeaterColumn value) 
		{
			this.List.Add(value);
			return value;
		}

		/// <summary>
		/// Adds a RepeaterColumn array to existing list
		/// </summary>
		/// <param name="values">RepeaterColumn arra</param>
		public void AddRange(RepeaterColumn[] values) 
		{
			// A null array throws before anything is added.
			for(int i = 0; i < values.Length; i ++) 
				this.Add(values[i]);
		}

		/// <summary>
		/// Removes a ReapeterColumn value.
		/// </summary>
		/// <param name="value">RepeaterColumn value to remove</param>
		public void Remove(RepeaterColumn value) 
		{
			this.List.Remove(value);
		}

		/// <summary>
		/// Inserts a RepeaterColumn value at specified index.
		/// </summary>
		/// <param name="index">Int. Where to insert value</param>
		/// <param name="value">RepeaterColumn value</param>
		public void Insert(int index, RepeaterColumn value) 
		{
			this.List.Insert(index, value);
		}

		/// <summary>
		/// Determines whether a value is exists in the list.
		/// </summary>
		/// <param name="value">RepeaterColumn</param>
		/// <returns>Return true, if value exists, otherwise return false.</returns>
		public bool Contains(RepeaterColumn value)
		{
			return this.List.Contains(value);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets a RepeaterColumn by index.
		/// </summary>
		/// <return>Return RepeaterColumn with given index.</return>
		public RepeaterColumn this[int index] 
		{
			get
			{
				// Only -1 and indexes at or past Count return null; any other negative index
				// reaches List and throws. So an index of -1, as IndexOf returns for a missing
				// column, yields null rather than an exception.
				if (index == -1 || index >= Count) 
					return null;
				return this.List[index] as RepeaterColumn;
			}
		}

		/// <summary>
		/// Gets a RepeaterColumn by specified name.
		/// </summary>
		public RepeaterColumn this[string name] 
		{
			get
			{
				RepeaterColumn result = null;
				// A null entry in the list would throw here when its Name is read.
				foreach(RepeaterColumn column in this.List)
				{
					// Names are compared with ordinal, case-sensitive string equality, and the
					// first match in list order wins, so a duplicate name later in the list is
					// never returned. A null name matches a column whose Name is null.
					if (column.Name == name) 
					{
						result = column;
						break;
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Gets index value for a specified RepeaterColumn value. 
		/// </summary>
		/// <param name="value">RepeaterColumn</param>
		/// <returns>Return index for given RepeaterColumn.</returns>
		public int IndexOf(RepeaterColumn value) 
		{
			return this.List.IndexOf(value);
		}
		#endregion
	}
	#endregion
}
