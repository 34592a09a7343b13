using System;
using System.Collections.Generic;

using Model.Data.Storage.Firebird;

namespace Model.Data.Firebird
{
	/// <summary>
	/// Properties of an item of the main case storage, read from the case database on first
	/// use; every change is written at once.
	/// </summary>
	public class Properties : Model.Data.Properties
	{
		private StorageModel model_;
		private int itemId_;
		private bool loaded_ = false;
		private List<int> ids_ = new List<int>();

		public Properties(StorageModel model, int itemId)
		{
			model_ = model;
			itemId_ = itemId;
		}

		public override int Count
		{
			get
			{
				Load();
				return properties_.Count;
			}
		}

		public override void Add(PropertyCell name, PropertyCell value)
		{
			Load();
			int id = FirebirdCaseWrapper.AddProperty(model_, itemId_, properties_.Count, name, value);
			ids_.Add(id);
			properties_.Add(new KeyValuePair<PropertyCell, PropertyCell>(name, value));
			model_.Changed(false);
		}

		public override void Update(string name, string value)
		{
			Load();
			for (int i = 0; i < properties_.Count; i++)
			{
				if (properties_[i].Key.ToString() == name)
				{
					properties_[i].Value.SetData(value);
					FirebirdCaseWrapper.UpdateProperty(model_, ids_[i], properties_[i].Value);
					model_.Changed(false);
					return;
				}
			}
			Add(new PropertyCell(name), new PropertyCell(value));
		}

		public override void Clear()
		{
			Load();
			FirebirdCaseWrapper.ClearProperties(model_, itemId_);
			properties_.Clear();
			ids_.Clear();
			model_.Changed(false);
		}

		public override void Load()
		{
			if (loaded_)
			{
				return;
			}
			loaded_ = true;
			FirebirdCaseWrapper.LoadProperties(model_, itemId_, properties_, ids_);
		}

		protected override IEnumerator<KeyValuePair<PropertyCell, PropertyCell>> GetCustomEnumerator()
		{
			Load();
			return new List<KeyValuePair<PropertyCell, PropertyCell>>(properties_).GetEnumerator();
		}
	}
}
