using System;

namespace Model.Data
{
	/// <summary>
	/// Base of every item of the case model: tree items, rows, cells, headers and columns.
	/// It keeps the parent, what the item means, what kind of model item it is and what its data
	/// is, together with the check state and the property list.
	/// </summary>
	public abstract class AbstractItemModel
	{
		protected AbstractItemModel parent_;
		protected Meaning meaning_;
		protected ModelType modelType_;
		protected DataType dataType_;
		protected CheckState checkState_ = CheckState.Unchecked;
		protected Properties properties_ = null;
		protected bool incrementalMode_ = false;

		public AbstractItemModel(AbstractItemModel parent, Meaning meaning, ModelType modelType, DataType dataType)
		{
			parent_ = parent;
			meaning_ = meaning;
			modelType_ = modelType;
			dataType_ = dataType;
		}

		public virtual AbstractItemModel Parent
		{
			get { return parent_; }
		}

		public virtual Meaning Meaning
		{
			get { return meaning_; }
		}

		public ModelType ModelType
		{
			get { return modelType_; }
		}

		public virtual DataType DataType
		{
			get { return dataType_; }
		}

		public virtual CheckState CheckState
		{
			get { return checkState_; }
			set { checkState_ = value; }
		}

		public virtual Properties Properties
		{
			get { return properties_; }
			set { properties_ = value; }
		}

		/// <summary>
		/// In incremental mode the children are fetched in portions through CanFetchMore and
		/// FetchMore instead of all at once.
		/// </summary>
		public bool IncrementalMode
		{
			get { return incrementalMode_; }
		}

		public void SetIncrementalMode(bool mode)
		{
			incrementalMode_ = mode;
		}

		public abstract int SubItemsCount { get; }

		public abstract bool CanFetchMore();

		public abstract void FetchMore(out AbstractItemModel model);
	}
}
