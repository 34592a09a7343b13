using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Model.Data.Sorter
{
	/// <summary>
	/// The case's sorter results: the categories in id order with their sorted items, and the
	/// thumbnail streams keyed by name (GetWriteStream stores what is written when the stream is
	/// closed; GetReadStream returns a copy of it). Backends that keep the results in their
	/// storage override the members that read and change them.
	/// </summary>
	public class SorterComponent : IEnumerable<Category>
	{
		private SortedList<CategoryType, Category> categories_ = new SortedList<CategoryType, Category>();
		private Dictionary<string, byte[]> streams_ = new Dictionary<string, byte[]>();

		public delegate void ChangedEventHandler();
		public event ChangedEventHandler Changed;

		/// <summary>
		/// Adds the category if it is not there yet; an existing one keeps its items and takes
		/// the new name.
		/// </summary>
		public virtual Category AddCategory(CategoryType categoryType, string name)
		{
			lock (this)
			{
				Category category;
				if (!categories_.TryGetValue(categoryType, out category))
				{
					category = new Category(categoryType, name);
					categories_.Add(categoryType, category);
				}
				else
				{
					category.Name = name;
				}
				return category;
			}
		}

		public virtual Category GetCategory(CategoryType categoryType)
		{
			lock (this)
			{
				Category category;
				if (categories_.TryGetValue(categoryType, out category))
				{
					return category;
				}
				return null;
			}
		}

		/// <summary>
		/// Puts a sorted item into its category; returns false when that category is not known.
		/// </summary>
		public virtual bool Add(NodeLink nodeLink)
		{
			lock (this)
			{
				Category category = GetCategory(nodeLink.CategoryID);
				if (category == null)
				{
					return false;
				}
				category.Nodes.Add(nodeLink);
			}
			OnChanged();
			return true;
		}

		/// <summary>
		/// Removes every sorted item pointing at the case item with this id, with its thumbnail.
		/// </summary>
		public virtual void DeleteNode(int nodeID)
		{
			lock (this)
			{
				foreach (Category category in categories_.Values)
				{
					category.Nodes.RemoveAll(delegate (NodeLink link)
					{
						if (link.TreeNode != null && link.TreeNode.ID == nodeID)
						{
							RemoveStreams(link);
							return true;
						}
						return false;
					});
				}
			}
			OnChanged();
		}

		/// <summary>
		/// Empties the categories and drops the thumbnails; the categories themselves stay.
		/// </summary>
		public virtual void ClearNodes()
		{
			lock (this)
			{
				foreach (Category category in categories_.Values)
				{
					category.Nodes.Clear();
				}
				streams_.Clear();
			}
			OnChanged();
		}

		public void Clear()
		{
			lock (this)
			{
				categories_.Clear();
				streams_.Clear();
			}
			OnChanged();
		}

		public virtual bool ContainsStream(string id)
		{
			lock (this)
			{
				return streams_.ContainsKey(id);
			}
		}

		public virtual Stream GetReadStream(string id)
		{
			lock (this)
			{
				byte[] data;
				if (!streams_.TryGetValue(id, out data))
				{
					throw new FileNotFoundException("Sorter stream not found.", id);
				}
				return new MemoryStream(data, false);
			}
		}

		public Stream GetWriteStream(string id)
		{
			return new SorterWriteStream(this, id);
		}

		private void RemoveStreams(NodeLink link)
		{
			if (!string.IsNullOrEmpty(link.ThumbnailName))
			{
				streams_.Remove(link.ThumbnailName);
			}
			foreach (NodeLink sub in link.SubNodes)
			{
				RemoveStreams(sub);
			}
		}

		protected virtual void SetStream(string id, byte[] data)
		{
			lock (this)
			{
				streams_[id] = data;
			}
		}

		protected void OnChanged()
		{
			if (Changed != null)
			{
				Changed();
			}
		}

		public virtual IEnumerator<Category> GetEnumerator()
		{
			lock (this)
			{
				return new List<Category>(categories_.Values).GetEnumerator();
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Memory stream that hands its bytes to the component when closed.
		/// </summary>
		private class SorterWriteStream : MemoryStream
		{
			private SorterComponent owner_;
			private string id_;
			private bool stored_;

			public SorterWriteStream(SorterComponent owner, string id)
			{
				owner_ = owner;
				id_ = id;
			}

			protected override void Dispose(bool disposing)
			{
				if (!stored_)
				{
					stored_ = true;
					owner_.SetStream(id_, ToArray());
				}
				base.Dispose(disposing);
			}
		}
	}
}
