using System;
using System.Collections.Generic;
using System.IO;

namespace Model.Data
{
	/// <summary>
	/// A binary that is not in the case tree: bytes cut out of another binary (for example an
	/// image found inside it by the sorter), shown under that binary's id, name and icon. It has
	/// no children and nothing to commit.
	/// </summary>
	public class VirtualBinary : Binary
	{
		private readonly byte[] data_;
		private readonly Binary source_;

		public VirtualBinary(MemoryStream data, Binary source, DataType dataType)
			: base(source != null ? source.Parent as TreeItem : null, dataType)
		{
			data_ = data != null ? data.ToArray() : new byte[0];
			source_ = source;
			if (source != null)
			{
				id_ = source.ID;
				treePath_ = source.GetPath();
				icon_ = source.Icon;
				hashes_ = null;
			}
		}

		/// <summary>
		/// The binary the bytes come from (null if none).
		/// </summary>
		public Binary Source
		{
			get { return source_; }
		}

		public override Meaning Meaning
		{
			get { return Meaning.File; }
		}

		public long Length
		{
			get { return data_.Length; }
		}

		public override Stream ToStream()
		{
			return new MemoryStream(data_, false);
		}

		public override int SubItemsCount
		{
			get { return 0; }
		}

		public override bool CanFetchMore()
		{
			return false;
		}

		public override void FetchMore(out AbstractItemModel model)
		{
			model = null;
		}

		public override bool HasChildren()
		{
			return false;
		}

		public override void AddChild(AbstractItemModel child)
		{
			throw new NotSupportedException("A virtual binary has no children.");
		}

		public override void RemoveChild(AbstractItemModel child)
		{
			throw new NotSupportedException("A virtual binary has no children.");
		}

		public override AbstractItemModel ExpandPath(TreePath path)
		{
			return null;
		}

		public override void Commit()
		{
		}

		protected override IEnumerator<AbstractItemModel> GetCustomEnumerator()
		{
			return new List<AbstractItemModel>().GetEnumerator();
		}
	}
}
