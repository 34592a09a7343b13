using System;

namespace Model.Data
{
	/// <summary>
	/// Text cell used for property names and values and for column titles.
	/// </summary>
	public class PropertyCell : Cell
	{
		public PropertyCell(string text)
			: base(DataType.Text)
		{
			SetData(text == null ? string.Empty : text);
		}

		public PropertyCell(DataType type, byte[] data)
			: base(type)
		{
			data_ = data;
		}
	}
}
