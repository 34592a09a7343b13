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

		/// <summary>
		/// A binary that stands for more than its bytes (a map, a file).
		/// </summary>
		public Binary(TreeItem parent, Meaning meaning, DataType dataType)
			: base(parent, meaning, dataType)
		{
		}

		public abstract Stream ToStream();
	}
}
