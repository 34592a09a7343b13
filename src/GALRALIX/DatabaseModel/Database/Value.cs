using System;
using System.IO;
using System.Xml.Serialization;

namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// A single value: a text, number or date in Data, or the binary content of a locked leaf
	/// node, which is kept in the "NAME.binary" stream of the node's storage and read through
	/// ValueStream.
	/// </summary>
	public class Value : DataEntity
	{
		private Node node_;
		private string name_ = string.Empty;
		private DataType type_ = DataType.Text;
		private StorageType storageType_ = StorageType.Internal;
		private object data_;
		private global::Model.Data.Hashes hash_ = new global::Model.Data.Hashes();

		public Value()
		{
		}

		public Value(Node node)
		{
			node_ = node;
		}

		/// <summary>
		/// Binary data goes straight to the node's ".binary" stream and is not kept in memory; any
		/// other data is kept as the value.
		/// </summary>
		public Value(byte[] data, DataType type, Node node)
		{
			node_ = node;
			type_ = type;
			if (type == DataType.Binary && node != null && node.Wrapper != null)
			{
				Stream stream = node.Wrapper.GetWriteStream(node.PhisicalName + ".binary");
				try
				{
					stream.Write(data, 0, data.Length);
				}
				finally
				{
					stream.Close();
				}
			}
			else
				Data = data;
		}

		[XmlIgnore]
		public Node Node
		{
			get { return node_; }
			set { node_ = value; }
		}

		public string Name
		{
			get { return name_; }
			set { name_ = value; }
		}

		public DataType Type
		{
			get { return type_; }
			set { type_ = value; }
		}

		public StorageType StorageType
		{
			get { return storageType_; }
			set { storageType_ = value; }
		}

		/// <summary>
		/// Strings, numbers, dates, booleans and byte arrays are kept as they are; anything else
		/// is kept as its text, so every value can be written as XML.
		/// </summary>
		public object Data
		{
			get { return data_; }
			set
			{
				if (value == null || value is string || value is byte[] || value is DateTime || value is bool ||
				    value is int || value is uint || value is long || value is ulong || value is short ||
				    value is ushort || value is byte || value is double || value is float || value is decimal)
					data_ = value;
				else
					data_ = value.ToString();
			}
		}

		/// <summary>
		/// The text of the value, as shown and as property names are compared.
		/// </summary>
		[XmlIgnore]
		public string Link
		{
			get { return ToString(); }
		}

		[XmlIgnore]
		public global::Model.Data.Hashes Hash
		{
			get { return hash_; }
			set { hash_ = value; }
		}

		public override string ToString()
		{
			if (data_ == null)
				return string.Empty;
			if (data_ is byte[])
				return BitConverter.ToString((byte[])data_);
			return data_.ToString();
		}

		public override object Clone()
		{
			Value value = new Value(node_);
			DataEntity entity = value;
			CopyTo(ref entity);
			value.name_ = name_;
			value.type_ = type_;
			value.storageType_ = storageType_;
			value.data_ = data_ is byte[] ? ((byte[])data_).Clone() : data_;
			return value;
		}
	}
}
