using System;
using System.Collections;
using System.Collections.Generic;

namespace Model.Data
{
	/// <summary>
	/// Name/value list of an item's properties, kept in the order they were added.
	/// </summary>
	public class Properties : IEnumerable<KeyValuePair<PropertyCell, PropertyCell>>, IEnumerable
	{
		protected List<KeyValuePair<PropertyCell, PropertyCell>> properties_ = new List<KeyValuePair<PropertyCell, PropertyCell>>();

		public Properties()
		{
		}

		public virtual int Count
		{
			get { return properties_.Count; }
		}

		public virtual void Add(PropertyCell name, PropertyCell value)
		{
			properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(name, value));
		}

		/// <summary>
		/// Sets the value of the first property with the given name; a name not present is added.
		/// </summary>
		public virtual void Update(string name, string value)
		{
			foreach (KeyValuePair<PropertyCell, PropertyCell> pair in properties_)
			{
				if (pair.Key.ToString() == name)
				{
					pair.Value.SetData(value);
					return;
				}
			}
			Add(new PropertyCell(name), new PropertyCell(value));
		}

		public virtual void Clear()
		{
			properties_.Clear();
		}

		/// <summary>
		/// Reads the properties from the storage; the in-memory list has nothing to load.
		/// </summary>
		public virtual void Load()
		{
		}

		/// <summary>
		/// Value text of the first property with the given name, or null.
		/// </summary>
		public virtual string this[string name]
		{
			get
			{
				foreach (KeyValuePair<PropertyCell, PropertyCell> pair in this)
				{
					if (pair.Key.ToString() == name)
					{
						return pair.Value.ToString();
					}
				}
				return null;
			}
		}

		protected virtual IEnumerator<KeyValuePair<PropertyCell, PropertyCell>> GetCustomEnumerator()
		{
			return properties_.GetEnumerator();
		}

		public IEnumerator<KeyValuePair<PropertyCell, PropertyCell>> GetEnumerator()
		{
			return GetCustomEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetCustomEnumerator();
		}
	}
}
