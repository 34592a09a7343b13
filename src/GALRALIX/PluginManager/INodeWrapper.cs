namespace GALRALIX.PluginManager
{
	using System;
	using System.Runtime.InteropServices;
	using Model.Data;
	using Model.Data.Storage;
	using Tracer = Foundation.Diagnostics.Tracer;

	/// <summary>
	/// Binds a case node to the callback table the plug-in uses to fill it. The wrapper keeps the
	/// delegates behind the table alive, so it must live as long as native code may call them.
	/// </summary>
	public abstract class INodeWrapper
	{
		protected IStorageModel currentModel_;
		protected TreeItem treeNode_;
		protected FolderWrapper parent_;
		protected INodeCallbacks callbacks_;
		protected Foundation.DelegatesPool delegatesPool_ = new Foundation.DelegatesPool();

		protected INodeWrapper(IStorageModel model, TreeItem treeNode, FolderWrapper parent)
		{
			currentModel_ = model;
			treeNode_ = treeNode;
			parent_ = parent;
		}

		public TreeItem TreeNode
		{
			get { return treeNode_; }
		}

		public FolderWrapper Parent
		{
			get { return parent_; }
		}

		/// <summary>
		/// Property a plug-in sets to "1" on a binary it could only partly acquire, and to "0"
		/// once a continued acquisition completed it.
		/// </summary>
		public const string PartialAcquisitionProperty = "[internal]PartialAcquisition";

		/// <summary>
		/// Fills the callbacks every node shares; callbacks_ must be created first.
		/// </summary>
		protected void InitCallbacks()
		{
			callbacks_.SetPropertyPointer = delegatesPool_.AddDelegate(new NodeCallbacks.SetPropertyEventHandler(OnSetProperty));
		}

		private int OnSetProperty(IntPtr This, string name, string value)
		{
			try
			{
				// Setting a property again replaces its value, so a plug-in can clear a mark it set.
				treeNode_.Properties.Update(name, value == null ? string.Empty : value);
				return 1;
			}
			catch (Exception e)
			{
				Tracer.WriteLine("<OnSetProperty> [ERROR]: %s", e.Message);
				return 0;
			}
		}

		/// <summary>
		/// Reads count UTF-16 strings from a native array of string pointers.
		/// </summary>
		protected static string[] ReadStrings(int count, IntPtr strings)
		{
			string[] result = new string[count];
			for (int i = 0; i < count; i++)
			{
				IntPtr str = Marshal.ReadIntPtr(strings, i * IntPtr.Size);
				result[i] = (str == IntPtr.Zero) ? string.Empty : Marshal.PtrToStringUni(str);
			}
			return result;
		}
	}
}
