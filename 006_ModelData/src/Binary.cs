using System;
using System.IO;

namespace Model.Data
{
	/// <summary>
	/// Leaf tree item that holds a file's bytes; ToStream reads them.
	/// </summary>
	public abstract class Binary : TreeItem
	{
		public Binary(TreeItem parent)
			: base(parent, Meaning.Binary, DataType.Binary)
		{
		}

		public Binary(TreeItem parent, DataType dataType)
			: base(parent, Meaning.Binary, dataType)
		{
		}

		public abstract Stream ToStream();
	}
}
