/*
 * Holds the data types the comparison view draws and a loader for one stored case. Set, TreeItem
 * and NullTreeItem describe one side of a compared row: its text, icon and open state, plus the
 * connector data that ComparerView.UpdateLines fills in. ComparableTree opens a case file through
 * a ModelPool and reuses a model already open on that path; on Close it closes the model only if
 * it owns it.
 */
using System;
using Model.Data;
using Model.Data.Storage;

namespace GALRALIX.Comparer.Logic
{
    /// <summary>
    /// An ArrayList that refuses values already present by Contains, with Add returning -1 for them
    /// instead of an index; only Add makes this check, so Insert and AddRange do not.
    /// </summary>
    public class Set : System.Collections.ArrayList
    {
        public Set()
        {
        }


        //---------------------------------------------------------
        public override int Add(object value)
        {
            if (!Contains(value))
                return base.Add(value);
            return -1;

        }
    }
	/// <summary>
	/// One side of a compared row. Ovner points back to the row and its Deep, and
	/// ComparerView.UpdateLines writes Deeps and NextExist for drawing connectors.
	/// </summary>
	public class TreeItem
	{
        /// <summary>
        /// The last three names are aliases: Sheet equals None, Closed equals Collapsed and
        /// NotExpanded equals Expanded, so a switch on this enum sees only three values.
        /// </summary>
        public enum State
        {
            Expanded,
            Collapsed,
            None,
            Sheet = None,
            Closed = Collapsed,
            NotExpanded = Expanded
        };
        private Set deeps_ = new Set();
        private bool nextExist_ = false;
        private string text_ = string.Empty;
        private TreeItem.State state_ = State.None;
        private int imageIndex_;
        private object tag_;
        private TreeLine ovner_;

        public TreeItem(string text) : this(text, TreeItem.State.None)
        {
        }
        public TreeItem(string text, TreeItem.State state) : this(text, state, 0)
        {
        }
        public TreeItem(string text, TreeItem.State state, int imageIndex)
        {
            text_ = text;
            state_ = state;
            imageIndex_ = imageIndex;
        }
        /// <summary>
        /// Only a Collapsed item opens; an item in None stays None.
        /// </summary>
        public void Expand()
        {
            if (state_ == State.Collapsed)
                state_ = State.Expanded;
        }
        public void Collapse()
        {
            if (state_ == State.Expanded)
                state_ = State.Collapsed;
        }
        /// <summary>
        /// On an item in None this changes nothing, since Expand leaves it as it is.
        /// </summary>
        public void InvertState()
        {
            if (state_ == State.Expanded)
                Collapse(); 
            else
                Expand();
        }
        public virtual bool IsNull
        {
            get { return false; }
        }
        public bool NextExist 
        {
            get { return nextExist_; }
            set { nextExist_ = value; }
        }
        public Set Deeps
        {
            get { return deeps_; }
        }
        public string Text
        {
            get { return text_; }
        }
        public TreeItem.State ItemState
        {
            get { return state_; }
        }
        public int ImageIndex
        {
            get { return imageIndex_; }
        }
        public TreeLine Ovner
        {
            get { return ovner_; }
            set { ovner_ = value; }
        }
        public object Tag
        {
            get { return tag_; }
            set { tag_ = value; }
        }

    }
	/// <summary>
	/// Placeholder for a side that has no counterpart: its text is empty, and IsNull being true
	/// makes the view skip its icon and branch stub.
	/// </summary>
	public class NullTreeItem : TreeItem
	{
		public NullTreeItem() : base(string.Empty){}
		public override bool IsNull
		{
			get { return true;}
		}
	}
    /// <summary>
    /// Keeps one storage model open for a case file together with its root; modelCanBeClosed_
    /// records whether Close may close that model and remove it from the pool.
    /// </summary>
    public class ComparableTree 
    {
        private Model.Data.TreeItem root_ = null;
        private IStorageModel model_ = null;
        private ModelPool modelPool_ = null;
        private string fileName_ = string.Empty;
        private bool modelCanBeClosed_ = true;

        public ComparableTree(IStorageModel model, bool modelCanBeClosed, ModelPool modelPool)
        {
            this.modelCanBeClosed_ = modelCanBeClosed;
            this.model_ = model;
            this.modelPool_ = modelPool;
        }
        public void Open(string fileName)
        {
            bool canBeClosed = this.modelCanBeClosed_;
            if (this.fileName_ != fileName)
            {
                // A model already open on this path is reused without reopening.
                if (this.model_ != null && fileName == this.model_.GetPath())
                {
                    this.root_ = this.model_.Root;
                }
                else
                {
                    // The old model is released first, which also clears model_, so a new model is
                    // created below unless the pool's first item matches.
                    this.Close();

                    this.modelCanBeClosed_ = true;
                    // Only the pool's first item is checked; a match is shared with the pool and
                    // so marked as not closable.
                    if (this.modelPool_.Items.Count > 0)
                    {
                        IStorageModel itemInCache = this.modelPool_.Items[0];
                        if (itemInCache.GetPath() == fileName)
                        {
                            this.modelCanBeClosed_ = false;
                        }
                    }

                    if (this.modelCanBeClosed_)
                    {
                        if (null == this.model_)
                            this.model_ = this.modelPool_.New(ModelPool.ModelTypes.MssqlSide);
                        // A failed open throws, leaving root_ null and fileName_ empty after the
                        // Close above.
                        if (!this.modelPool_.Open(ref this.model_, fileName))
                            throw new Exception("Error opening case");
                    }
                    else
                    {
                        this.model_ = this.modelPool_.Items[0];
                    }
                    this.root_ = this.model_.Root;
                }

                this.fileName_ = fileName;
            }
            else
            {
                this.modelCanBeClosed_ = canBeClosed;
            }
        }
        public void Close()
        {
            // Nothing is closed when no root was loaded or the model is shared, and the fields are
            // cleared either way.
            if (this.root_ != null)
                if (this.modelCanBeClosed_)
                {
                    this.model_.Close();
                    this.modelPool_.Remove(this.model_);
                }
            this.model_ = null;
            this.root_ = null;
            this.fileName_ = string.Empty;
        }
        public Model.Data.TreeItem Root
        {
            get {return this.root_;}
        }
        public string FileName
        {
            get {return this.fileName_;}
        }
        /// <summary>
        /// True once a case has been opened and not closed since.
        /// </summary>
        public bool Exist
        {
            get { return this.root_ != null; }
        }
    }
}
