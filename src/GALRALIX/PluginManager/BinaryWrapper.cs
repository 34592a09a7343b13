/*
 * Exposes a binary tree node to native code through three callbacks that hand out stream handles.
 * Each handle comes from a Utils.TransferStream wrapped around a stream from the model's factory.
 * A failure is logged and returned as IntPtr.Zero. The node's hashes start empty and take the
 * write stream's hashes only when that stream reports it has closed.
 */
namespace GALRALIX.PluginManager
{
    using System;
    using Model.Data;
    using Model.Data.Storage;
    using Tracer = Foundation.Diagnostics.Tracer;

    public class BinaryWrapper : INodeWrapper
    {
        public BinaryWrapper(IStorageModel model, TreeItem treeNode, FolderWrapper parent)
            : base(model, treeNode, parent)
        {
            this.callbacks_ = new BinaryCallbacks();
            // The base callback setup runs first, and then the binary-specific stream handlers are
            // registered through the delegate pool.
            this.InitCallbacks();
            this.Callbacks.GetWriteStream = this.delegatesPool_.AddDelegate(new BinaryCallbacks.GetStreamEventHandler(this.OnGetWriteStream));
            this.Callbacks.GetReadStream = this.delegatesPool_.AddDelegate(new BinaryCallbacks.GetStreamEventHandler(this.OnGetReadStream));
            this.Callbacks.GetReadStreamWithParam =
                this.delegatesPool_.AddDelegate(new BinaryCallbacks.GetStreamWithParamEventHandler(this.OnGetReadStreamWithParam));
            // Cleared here so the node holds no hashes until a write stream has finished.
            this.treeNode_.Hashes = Hashes.Empty;
        }

        private Utils.TransferStream writeStream_;
        private Utils.TransferStream readStream_;

        public GALRALIX.PluginManager.BinaryCallbacks Callbacks
        {
            get { return this.callbacks_ as BinaryCallbacks; }
        }

        /// <summary>
        /// The returned handle is the only link the native caller gets; the wrapper is kept in
        /// writeStream_ until the stream closes.
        /// </summary>
        private IntPtr OnGetWriteStream(IntPtr This)
        {
            try
            {
                this.writeStream_ = new Utils.TransferStream(this.currentModel_.Factory.CreateBinaryWriteStream(this.treeNode_ as Binary));
                this.writeStream_.StreamClosed += this.writeStream__StreamClosed;

                return this.writeStream_.NativeStream;
            }
            catch (System.Exception e)
            {
                Tracer.WriteLine("<OnGetWriteStream> [ERROR]: %s", e.Message);

                return IntPtr.Zero;
            }
        }

        private IntPtr OnGetReadStream(IntPtr This)
        {
            try
            {
                // Passing 0 here is the only difference from OnGetReadStreamWithParam, which
                // forwards the caller's cashSize instead.
                this.readStream_ = new Utils.TransferStream(this.currentModel_.Factory.CreateBinaryReadStream(this.treeNode_ as Binary, 0));

                return this.readStream_.NativeStream;
            }
            catch (System.Exception e)
            {
                Tracer.WriteLine("<OnGetReadStream> [ERROR]: %s", e.Message);

                return IntPtr.Zero;
            }
        }

        private IntPtr OnGetReadStreamWithParam(IntPtr This, uint cashSize)
        {
            try
            {
                this.readStream_ = new Utils.TransferStream(this.currentModel_.Factory.CreateBinaryReadStream(this.treeNode_ as Binary, cashSize));

                return this.readStream_.NativeStream;
            }
            catch (System.Exception e)
            {
                Tracer.WriteLine("<OnGetReadStream> [ERROR]: %s", e.Message);

                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Unsubscribes before dropping the reference, so the closed wrapper no longer calls back
        /// into this node.
        /// </summary>
        private void writeStream__StreamClosed()
        {
            this.writeStream_.StreamClosed -= this.writeStream__StreamClosed;
            this.treeNode_.Hashes = this.writeStream_.Hashes;
            this.writeStream_ = null;
        }
    }
}
