using System.Collections;

namespace GALRALIX.DatabaseModel.Collections
{
	/// <summary>
	/// A list of strings, such as element names of a storage.
	/// </summary>
	public class StringCollection : CollectionBase
	{
		public string this[int index]
		{
			get { return (string)List[index]; }
			set { List[index] = value; }
		}

		public int Add(string value)
		{
			return List.Add(value);
		}

		public bool Contains(string value)
		{
			return List.Contains(value);
		}
	}
}
