using System;
using System.Collections.Generic;

using Model.Data.Storage.Firebird;

namespace Model.Data.Firebird
{
	/// <summary>
	/// Table of the main case storage. The header and the rows are read from the case
	/// database on first use; the row count alone is read without loading the rows.
	/// </summary>
	public class Table : Model.Data.Table
	{
		private StorageModel model_;
		private Header header_ = null;
		private List<Model.Data.Row> rows_ = null;
		private int rowCount_ = -1;

		public Table(StorageModel model, int id, Model.Data.TreeItem parent, string title, Meaning meaning, IconType icon)
			: base(parent)
		{
			model_ = model;
			id_ = id;
			meaning_ = meaning;
			icon_ = icon;
			treePath_ = new TreePath(id, title);
			if (parent != null)
			{
				treePath_.AddParent(parent.GetPath());
			}
			treePath_.SetName += new TreePath.SetNameEventHandler(TreePath_SetName);
		}

		public override Header Header
		{
			get
			{
				if (header_ == null)
				{
					header_ = FirebirdCaseWrapper.LoadHeader(model_, this);
				}
				return header_;
			}
		}

		internal List<Model.Data.Row> Rows
		{
			get
			{
				if (rows_ == null)
				{
					rows_ = FirebirdCaseWrapper.LoadRows(model_, this);
					rowCount_ = rows_.Count;
				}
				return rows_;
			}
		}

		public override Model.Data.Row ItemAt(int index)
		{
			return Rows[index];
		}

		public override int SubItemsCount
		{
			get
			{
				if (rowCount_ < 0)
				{
					rowCount_ = FirebirdCaseWrapper.CountRows(model_, id_);
				}
				return rowCount_;
			}
		}

		public override bool HasChildren()
		{
			return SubItemsCount > 0;
		}

		/// <summary>
		/// Links a row created by the factory (already stored) as the last row.
		/// </summary>
		public override void AddChild(AbstractItemModel child)
		{
			int count = SubItemsCount;
			if (rows_ != null)
			{
				rows_.Add(child as Model.Data.Row);
			}
			rowCount_ = count + 1;
		}

		public override void RemoveChild(AbstractItemModel child)
		{
			throw new NotSupportedException("Rows are not removed from a table.");
		}

		public override AbstractItemModel ExpandPath(TreePath path)
		{
			throw new NotSupportedException();
		}

		public override void Commit()
		{
		}

		public override bool CanFetchMore()
		{
			return false;
		}

		public override void FetchMore(out AbstractItemModel model)
		{
			model = null;
			throw new NotSupportedException("All rows are loaded.");
		}

		public override IconType Icon
		{
			get { return icon_; }
			set
			{
				icon_ = value;
				FirebirdCaseWrapper.UpdateItem(model_, id_, FirebirdCaseWrapper.ItemIcon, (int)value);
			}
		}

		public override CheckState CheckState
		{
			get { return checkState_; }
			set
			{
				checkState_ = value;
				FirebirdCaseWrapper.UpdateItem(model_, id_, FirebirdCaseWrapper.ItemCheckState, (short)value);
			}
		}

		public override InternalInfo InternalInfo
		{
			get { return internalInfo_; }
			set
			{
				internalInfo_ = value;
				FirebirdCaseWrapper.UpdateItem(model_, id_, FirebirdCaseWrapper.ItemPluginId, value == null ? (object)null : value.PluginId);
			}
		}

		public override Hashes Hashes
		{
			get { return hashes_; }
			set
			{
				hashes_ = value;
				FirebirdCaseWrapper.UpdateHashes(model_, id_, value);
			}
		}

		public override Model.Data.Properties Properties
		{
			get
			{
				if (properties_ == null)
				{
					properties_ = new Properties(model_, id_);
				}
				return properties_;
			}
			set { properties_ = value; }
		}

		internal void SetLoaded(CheckState checkState, InternalInfo internalInfo, Hashes hashes)
		{
			checkState_ = checkState;
			internalInfo_ = internalInfo;
			hashes_ = hashes;
		}

		protected override IEnumerator<AbstractItemModel> GetCustomEnumerator()
		{
			return new List<AbstractItemModel>(Rows).GetEnumerator();
		}

		private void TreePath_SetName(string name)
		{
			FirebirdCaseWrapper.UpdateItem(model_, id_, FirebirdCaseWrapper.ItemTitle, name);
		}
	}
}
