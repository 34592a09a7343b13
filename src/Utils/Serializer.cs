using System;
using System.Xml.Serialization;

namespace Utils
{
	/// <summary>
	/// XML serializer for one type, used to read back what XmlSerializer wrote.
	/// </summary>
	public class Serializer : XmlSerializer
	{
		public Serializer(Type type) : base(type)
		{
		}
	}
}
