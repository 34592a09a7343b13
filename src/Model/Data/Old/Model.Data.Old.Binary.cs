/*
 * Represents a leaf item in the data tree, backed by one node of the old database. Each instance
 * gets a random id and builds its tree path from that id and its title, placed under the parent's
 * path. It takes the node's hashes when the node holds a Value. The item has no children: the
 * child and fetch operations throw, and its content is read through a stream over the node's
 * value. Properties are built from the node on first access and then reused.
 */
namespace Model.Data.Old
{
	using System;
	using System.IO;
	using System.Collections.Generic;

	using Foundation;
	using GALRALIX.DatabaseModel.Database;

	using Model.Data.Storage.Old;

	public class Binary : Model.Data.Binary
	{
		#region Private data members
		private StorageModel		model_ = null;
		private GALRALIX.DatabaseModel.Database.Node		node_;
		/// <summary>
		/// One Random is shared by all instances and locked on each use, because Random is not
		/// thread-safe.
		/// </summary>
		private static readonly Random	random_ = new Random();
		#endregion
		
		public Binary(StorageModel model, GALRALIX.DatabaseModel.Database.Node node, Model.Data.TreeItem parent, string title) : base(parent)
		{
			model_	= model;
			node_	= node;

			// Create Uniq ID
			lock (random_)
				this.id_ = random_.Next() + this.ToString().Length;

			treePath_ = new TreePath(id_, title);
			// SetName is handled by an empty method, so renaming the path has no other effect
			// here.
			treePath_.SetName +=new TreePath.SetNameEventHandler(TreePath_SetName);
			// The path is attached under the parent's path, so the parent must not be null.
			treePath_.AddParent(parent.GetPath());

			if (node.DataEntity is Value)
				hashes_ = (node.DataEntity as Value).Hash;
		}

		/// <summary>
		/// Same as the public constructor, but it also sets the icon and check state; the type
		/// argument is not used here.
		/// </summary>
		protected Binary(StorageModel model, GALRALIX.DatabaseModel.Database.Node node, Model.Data.TreeItem parent, string title,
							IconType icon, DataType type, CheckState state)
		: base(parent)
		{
			model_		= model;
			node_		= node;
			icon_		= icon;
			checkState_	= state;

			// Create Uniq ID
			lock (random_)
				this.id_ = random_.Next() + this.ToString().Length;

			treePath_ = new TreePath(id_, title);
			treePath_.SetName +=new TreePath.SetNameEventHandler(TreePath_SetName);
			treePath_.AddParent(parent.GetPath());

			if (node.DataEntity is Value)
				hashes_ = (node.DataEntity as Value).Hash;
		}

		/// <summary>
		/// Public factory over the protected constructor.
		/// </summary>
		public static Binary FromData(StorageModel model, GALRALIX.DatabaseModel.Database.Node node, Model.Data.TreeItem parent, string title,
			 							IconType icon, DataType type, CheckState state)
		{
			return new Binary(model,node,parent,title, icon, type, state);
		}

		public override /*virtual*/ bool HasChildren()
		{
			throw new NotImplementedException();
		}

		public override /*virtual*/ void AddChild(AbstractItemModel child)
		{
			throw new NotImplementedException();
		}
		
		public override /*virtual*/ void RemoveChild(AbstractItemModel child)
		{
			throw new NotImplementedException();
		}
		
		public override /*virtual*/ Model.Data.TreePath GetPath()
		{
			return treePath_;
		}
		
		public override /*virtual*/ AbstractItemModel ExpandPath(TreePath path)
		{
			throw new NotSupportedException();
		}
		
		public override /*virtual*/ bool CanFetchMore()
		{
			throw new NotImplementedException();
		}

		public override /*virtual*/ void FetchMore(out AbstractItemModel model)
		{
			throw new NotImplementedException();
		}

		protected override /*virtual*/ IEnumerator<AbstractItemModel> GetCustomEnumerator()
		{
			throw new NotImplementedException();
		}
		
		/// <summary>
		/// Returns Stream.Null when the node has no data entity; otherwise returns a ValueStream
		/// over the node's entity taken as a Value.
		/// </summary>
		public override  /*virtual*/ System.IO.Stream ToStream()
		{
			Stream	stream = Stream.Null;
			if (node_.DataEntity!= null)
			{
				stream = new ValueStream(node_.DataEntity as Value);
			}

			return stream;
		}
		
		public override  /*virtual*/ void Commit()
		{
		}
		
		private void TreePath_SetName(string name)
		{
		}
		
		public GALRALIX.DatabaseModel.Database.Node Node
		{
			get {
				return node_;
			}
		}

		public override /*virtual*/ Hashes Hashes
		{
			get {
				return null;
			}
			set  {
				hashes_ = value;
			}
		}

		public override /*virtual*/ InternalInfo InternalInfo
		{
			get {
				return null;
			}
			set  {
				throw new NotSupportedException();
			}
		}

		public override /*virtual*/ int SubItemsCount
		{
			get {
				return 0;
			}
		}
		
		public override /*virtual*/ IconType Icon
		{
			get {
				return icon_;
			}
			set  {
				icon_ = value;
			}
		}
		
		/// <summary>
		/// Built from the node on the first read and cached; setting it is not supported.
		/// </summary>
		public override /*virtual*/ Model.Data.Properties Properties
		{
			get {
				if (properties_ == null) {
					properties_ = new Model.Data.Old.Properties(node_);
				}
				
				return properties_;
			}
			set {
				throw new NotImplementedException();
			}
		}

		public override /*virtual*/ CheckState CheckState
		{
			get {
				return checkState_;
			}
			set {
				checkState_ = value;
			}
		}
	}
}
