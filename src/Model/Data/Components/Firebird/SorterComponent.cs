using System;
using System.Collections.Generic;
using System.IO;
using Model.Data.Sorter;
using Model.Data.Storage.Firebird;

namespace Model.Data.Components.Firebird
{
	/// <summary>
	/// Sorter results kept in the case database: categories and sorted items are read on first
	/// use after a case is opened, thumbnails each time they are asked for. Changes are written
	/// at once and saved with the case.
	/// </summary>
	public class SorterComponent : Model.Data.Sorter.SorterComponent
	{
		private StorageModel model_ = null;
		private bool loaded_ = false;

		public void SetModel(StorageModel model)
		{
			model_ = model;
		}

		public void Reset()
		{
			Clear();
			loaded_ = false;
		}

		private void Load()
		{
			if (!loaded_ && model_ != null && model_.IsOpen)
			{
				loaded_ = true;
				foreach (Category category in FirebirdCaseWrapper.LoadSorter(model_, this))
				{
					base.AddCategory(category.CategoryType, category.Name).Nodes.AddRange(category.Nodes);
				}
			}
		}

		public override Category AddCategory(CategoryType categoryType, string name)
		{
			Load();
			Category category = base.AddCategory(categoryType, name);
			FirebirdCaseWrapper.SetSorterCategory(model_, category);
			return category;
		}

		public override Category GetCategory(CategoryType categoryType)
		{
			Load();
			return base.GetCategory(categoryType);
		}

		public override bool Add(NodeLink nodeLink)
		{
			Load();
			if (!base.Add(nodeLink))
			{
				return false;
			}
			FirebirdCaseWrapper.InsertSorterLink(model_, nodeLink, null);
			return true;
		}

		public override void DeleteNode(int nodeID)
		{
			Load();
			base.DeleteNode(nodeID);
			FirebirdCaseWrapper.DeleteSorterLinks(model_, nodeID);
		}

		public override void ClearNodes()
		{
			Load();
			base.ClearNodes();
			FirebirdCaseWrapper.ClearSorterLinks(model_);
		}

		public override bool ContainsStream(string id)
		{
			return FirebirdCaseWrapper.ReadSorterStream(model_, id) != null;
		}

		public override Stream GetReadStream(string id)
		{
			byte[] data = FirebirdCaseWrapper.ReadSorterStream(model_, id);
			if (data == null)
			{
				throw new FileNotFoundException("Sorter stream not found.", id);
			}
			return new MemoryStream(data, false);
		}

		protected override void SetStream(string id, byte[] data)
		{
			FirebirdCaseWrapper.WriteSorterStream(model_, id, data);
		}

		public override IEnumerator<Category> GetEnumerator()
		{
			Load();
			return base.GetEnumerator();
		}
	}
}
