using System;
using System.Collections.Generic;
using System.IO;

using Model.Data.Storage.Firebird;

namespace Model.Data.Firebird
{
	/// <summary>
	/// Binary item of the main case storage; its bytes are kept in the item's row of the case
	/// database and read whole by ToStream.
	/// </summary>
	public class Binary : Model.Data.Binary
	{
		private StorageModel model_;

		public Binary(StorageModel model, int id, Model.Data.TreeItem parent, string title, DataType dataType, IconType icon)
			: this(model, id, parent, title, Meaning.Binary, dataType, icon)
		{
		}

		public Binary(StorageModel model, int id, Model.Data.TreeItem parent, string title, Meaning meaning, DataType dataType, IconType icon)
			: base(parent, meaning, dataType)
		{
			model_ = model;
			id_ = id;
			icon_ = icon;
			treePath_ = new TreePath(id, title);
			if (parent != null)
			{
				treePath_.AddParent(parent.GetPath());
			}
			treePath_.SetName += new TreePath.SetNameEventHandler(TreePath_SetName);
		}

		public override Stream ToStream()
		{
			byte[] data = FirebirdCaseWrapper.ReadBinary(model_, id_);
			return new MemoryStream(data == null ? new byte[0] : data, false);
		}

		/// <summary>
		/// Replaces the content, its kind (image or plain binary, from the first bytes) and its
		/// hashes.
		/// </summary>
		internal void SetData(byte[] data)
		{
			dataType_ = FirebirdCaseWrapper.DetectDataType(data);
			hashes_ = FirebirdCaseWrapper.ComputeHashes(data);
			FirebirdCaseWrapper.WriteBinary(model_, id_, data, dataType_, hashes_);
		}

		public override bool HasChildren()
		{
			return false;
		}

		public override void AddChild(AbstractItemModel child)
		{
			throw new NotSupportedException("A binary has no children.");
		}

		public override void RemoveChild(AbstractItemModel child)
		{
			throw new NotSupportedException("A binary has no children.");
		}

		public override AbstractItemModel ExpandPath(TreePath path)
		{
			throw new NotSupportedException();
		}

		public override void Commit()
		{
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
			throw new NotSupportedException("A binary has no children.");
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
			return new List<AbstractItemModel>().GetEnumerator();
		}

		private void TreePath_SetName(string name)
		{
			FirebirdCaseWrapper.UpdateItem(model_, id_, FirebirdCaseWrapper.ItemTitle, name);
		}
	}
}
