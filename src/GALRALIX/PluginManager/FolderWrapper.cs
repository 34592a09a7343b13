namespace GALRALIX.PluginManager
{
	using System;
	using System.Collections.Generic;
	using Model.Data;
	using Model.Data.Storage;
	using Tracer = Foundation.Diagnostics.Tracer;

	/// <summary>
	/// Folder node (the device node or a folder under it) as the plug-in sees it.
	/// </summary>
	public class FolderWrapper : INodeWrapper
	{
		/// <summary>
		/// Wrappers of the nodes created through this folder; kept so their delegates stay alive.
		/// </summary>
		private List<INodeWrapper> children_ = new List<INodeWrapper>();

		public FolderWrapper(IStorageModel model, TreeItem treeNode, FolderWrapper parent)
			: base(model, treeNode, parent)
		{
			this.callbacks_ = new FolderCallbacks();
			this.InitCallbacks();
			this.Callbacks.CreateFolder = this.delegatesPool_.AddDelegate(new FolderCallbacks.CreateFolderEventHandler(this.OnCreateFolder));
			this.Callbacks.CreateTable = this.delegatesPool_.AddDelegate(new FolderCallbacks.CreateTableEventHandler(this.OnCreateTable));
			this.Callbacks.CreateBinary = this.delegatesPool_.AddDelegate(new FolderCallbacks.CreateBinaryEventHandler(this.OnCreateBinary));
		}

		public FolderCallbacks Callbacks
		{
			get { return this.callbacks_ as FolderCallbacks; }
		}

		private int OnCreateFolder(IntPtr This, string name, out FolderCallbacks folderCallbacks)
		{
			try
			{
				TreeItem node = this.currentModel_.Factory.CreateTreeNode(this.treeNode_, name, Meaning.Folder);
				FolderWrapper wrapper = new FolderWrapper(this.currentModel_, node, this);
				this.children_.Add(wrapper);
				folderCallbacks = wrapper.Callbacks;
				return 0;
			}
			catch (Exception e)
			{
				Tracer.WriteLine("<OnCreateFolder> [ERROR]: %s", e.Message);
				folderCallbacks = null;
				return 1;
			}
		}

		private int OnCreateTable(IntPtr This, string name, int columnCount, IntPtr columnNames, out TableCallbacks tableCallbacks)
		{
			try
			{
				TreeItem node = this.currentModel_.Factory.CreateTreeNode(this.treeNode_, name, Meaning.Table);
				TableWrapper wrapper = new TableWrapper(this.currentModel_, node, this, ReadStrings(columnCount, columnNames));
				this.children_.Add(wrapper);
				tableCallbacks = wrapper.Callbacks;
				return 0;
			}
			catch (Exception e)
			{
				Tracer.WriteLine("<OnCreateTable> [ERROR]: %s", e.Message);
				tableCallbacks = null;
				return 1;
			}
		}

		private int OnCreateBinary(IntPtr This, string name, out BinaryCallbacks binaryCallbacks)
		{
			try
			{
				TreeItem node = this.currentModel_.Factory.CreateTreeNode(this.treeNode_, name, Meaning.Binary);
				BinaryWrapper wrapper = new BinaryWrapper(this.currentModel_, node, this);
				this.children_.Add(wrapper);
				binaryCallbacks = wrapper.Callbacks;
				return 0;
			}
			catch (Exception e)
			{
				Tracer.WriteLine("<OnCreateBinary> [ERROR]: %s", e.Message);
				binaryCallbacks = null;
				return 1;
			}
		}
	}
}
