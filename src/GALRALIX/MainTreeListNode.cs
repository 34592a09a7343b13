#region Using directives

using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;

using GlacialComponents.Controls.GlacialTreeList;


using Model;
using Model.Data;
using Model.Utils;

#endregion

namespace GALRALIX
{
	/// <summary>
	/// Tree list node that is connected to model
	/// </summary>
	public class MainTreeListNode : GTLTreeNode
	{
		#region   Inner Types

		/// <summary>
		/// Indices of the columns of the tree list
		/// </summary>
		private enum ColumnIndex : int
		{
			/// <summary>
			/// Column that keeps all the stuff but the items count
			/// </summary>
			MainColumn = 0,
			/// <summary>
			/// Count of items in the DataView that links to this node (0 if the node is not DataTable)
			/// </summary>
			InItemsColumn = 1,
			/// <summary>
			/// Count of all items in the standard (static) case (0 if the node is not DataTable)
			/// </summary>
			TotalItemsColumn = 2,
		}

		#endregion

		#region Member Vars

		/// <summary>
		/// Real indepedent tree item
		/// </summary>
		private TreeItem node_;

		/// <summary>
		/// Count of private items for this node
		/// </summary>
		private int privateItems_;

		/// <summary>
		/// Count of items for this node
		/// </summary>
		private int items_;

		/// <summary>
		/// Member variable that indicates if the internal check in progress
		/// </summary>
		private bool internalCheck_;

        /// <summary>
        /// Flag that main node have been populated.
        /// </summary>
        private bool populated_ = false;

        #endregion

		/// <summary>
		/// Constructor of the class that takes model node with it
		/// </summary>
		/// <param name="node">TreeItem linked to this node</param>
		public MainTreeListNode( TreeItem node ) : base( new GTLSubItem[] { new GTLSubItem( node.GetPath().FullBaseName ) } )
		{
            // if empty directory icon is wrong, correct it. seems to be an error while looading
            if ( (node.Meaning == Model.Data.Meaning.Table) && ( node.Icon == IconType.None ) ) 
            {
                // A table node with no icon gets the empty-folder icon for the unselected state.
                // The selected state keeps the node's own icon.
                ImageIndex = ( int ) IconType.EmptyDir;
            }
            else
            {
                ImageIndex = ( int ) node.Icon;
            }

            SelectedImageIndex = ( int ) node.Icon;

			node_ = node;
            // The two CheckState enums are cast directly, so they must keep matching numeric
            // values.
            CheckState = ( System.Windows.Forms.CheckState ) node.CheckState;

            // items_ counts significant items in the whole subtree, and privateItems_ counts only
            // this node's own. The text shows them as "[own/all]".
            items_ = Common.Model.Factory.Utils.GetAllSignificantSubItems( node_ );
            privateItems_ = Common.Model.Factory.Utils.GetSignificantSubItems( node_ );

            SetSubItemsCount();

			Hook();
		}

		/// <summary>
		/// Count of all items for this node
		/// </summary>
		public int AllItemCount
		{
			get
			{
                // -1 marks a count that is not yet known. It is filled lazily from the table's row
                // count, or set to 1 for a node that is not a table.
                if ( items_ == -1 )
                {
                    if ( node_.Meaning == Model.Data.Meaning.Table )
                    {
                        items_ = ( node_ as Model.Data.Table ).SubItemsCount;
                    }
                    else
                    {
                        items_ = 1;
                    }
                }
				return items_;
			}
			set
			{
				items_ = value;
			}
		}

		/// <summary>
		/// Count of private items for this node
		/// </summary>
		public int NodeItemCount
		{
			get { return node_.SubItemsCount; }
		}

		/// <summary>
		/// Count of private subitems for this node
		/// </summary>
		public int NodeSubItemCount
		{
			get { return privateItems_; }
			set { privateItems_ = value; }
		}

		/// <summary>
		/// Property that returns real node
		/// </summary>
		public TreeItem Node
		{
			get { return node_; }
		}

		/// <summary>
		/// Gets or sets state of the node
		/// </summary>
		public virtual Model.Data.CheckState State
		{
			get { return ( Model.Data.CheckState ) CheckState; }
			set
			{
				CheckState = ( System.Windows.Forms.CheckState ) value;
				// Keeps the tree checkbox and the model node in step. Setting CheckState directly
				// does not update the model.
				node_.CheckState = value;
			}
		}

        /// <summary>
        /// Flag that node have been populated
        /// </summary>
        public bool IsPopulated
        {
            get
            {
                return populated_;
            }
            set
            {
                populated_ = value;
            }
        }

		/// <summary>
		/// Method that sets text of the node depending on the meaning of the node
		/// </summary>
		public void SetSubItemsCount()
		{
			// Line breaks in names are replaced with spaces so the node text stays on one line.
			Text = node_.GetPath().FullBaseName.Replace( '\n', ' ' );

			// A table or column with no own items shows only the total, for example "Calls [12]".
			// Otherwise both counts are shown, for example "[3/12]", and only "[3]" when the two
			// are equal.
			if( privateItems_ == 0 )
			{
				if ( node_.Meaning == Meaning.Table || node_.Meaning == Meaning.Column )
				{
					if( node_.Meaning == Meaning.Table && items_ > 0 )
					{
						int value = items_;
						Text = Text + " [" + value.ToString() + "]";
					}
					else
					{
						Text = Text + " [" + items_.ToString() + "]";
					}
					return;
				}
			}
			Text = Text + " [" + privateItems_.ToString();
			if( privateItems_ != items_ )
			{
				Text = Text + "/" + items_.ToString();
			}
			Text = Text + "]";
		}

        /// <summary>
        /// Methid that processes check action of underlying Node
        /// </summary>
        public void OnCheck()
        {
            // This stops the recursion caused by the CheckState changes this class makes itself.
            if ( internalCheck_ ) return;

            // A click that lands on the indeterminate state is turned into Unchecked, so the user
            // only ever sets checked or unchecked.
            if ( System.Windows.Forms.CheckState.Indeterminate == CheckState )
            {
                internalCheck_ = true;
                CheckState = System.Windows.Forms.CheckState.Unchecked;
                internalCheck_ = false;
            }
            Node.CheckState = ( Model.Data.CheckState ) CheckState;
            SetSubNodesState( ( Model.Data.CheckState ) CheckState );

            if ( null != ParentNode )
            {
                ( ParentNode as MainTreeListNode ).TopSetup( CheckState );
            }
        }

        /// <summary>
        /// Method for traversing tree till the root
        /// </summary>
        /// <param name="state">Actual state of nodes below</param>
        public void TopSetup( System.Windows.Forms.CheckState state )
        {
            // The parent's state is recomputed from its direct children and then passed up to the
            // root. Any indeterminate child, or a mix of checked and unchecked, gives
            // Indeterminate. With no children, the result is Unchecked.
            int checkedCount = 0;
            int uncheckedCount = 0;
            int indeterminedCount = 0;
            int count = 0;
            foreach( MainTreeListNode node in Nodes )
            {
                if ( node.CheckState == System.Windows.Forms.CheckState.Checked ) checkedCount++;
                if ( node.CheckState == System.Windows.Forms.CheckState.Unchecked ) uncheckedCount++;
                if ( node.CheckState == System.Windows.Forms.CheckState.Indeterminate ) indeterminedCount++;
                count++;
            }

            internalCheck_ = true;
            if ( indeterminedCount > 0 || ( checkedCount > 0 && uncheckedCount > 0 ) )
            {
                CheckState = System.Windows.Forms.CheckState.Indeterminate;
            }
            else if ( checkedCount > 0 )
            {
                CheckState = System.Windows.Forms.CheckState.Checked;
            }
            else
            {
                CheckState = System.Windows.Forms.CheckState.Unchecked;
            }
            internalCheck_ = false;
            Node.CheckState = ( Model.Data.CheckState ) CheckState;
            if ( null != ParentNode )
            {
                ( ParentNode as MainTreeListNode ).TopSetup( CheckState );
            }
        }

        /// <summary>
        /// Resets underlying Node checks
        /// </summary>
        public void ResetChecks()
        {
            // Only meaningful when Node is a Table. The checkbox follows the state of its rows.
            CheckState = RowsChecks( Node as Table );
            Node.CheckState = ( Model.Data.CheckState ) CheckState;
            if ( null != ParentNode )
            {
                ( ParentNode as MainTreeListNode ).TopSetup( CheckState );
            }
        }

        public void SetSubNodesState( Model.Data.CheckState state )
        {
            foreach ( GTLTreeNode node in Nodes )
            {
                MainTreeListNode n = node as MainTreeListNode;
                if ( n == null )
                {
                    // A child that is not a MainTreeListNode is a placeholder for a node that is
                    // not yet populated. This node is filled in and the call starts again over the
                    // real children.
                    MainTreeListNode parentNode = node.ParentNode as MainTreeListNode;
                    ( TreeList as MainTreeList ).PopulateNode( parentNode.Node, parentNode );
                    SetSubNodesState(state);
                    return;
                }
                // Both fields are set on each child: the model node and, through State, the tree
                // checkbox.
                n.node_.CheckState = state;
                n.State = state;
                n.SetSubNodesState( state );
            }
            if ( node_.Meaning == Meaning.Table )
            {
                foreach ( Row row in node_ as Table )
                {
                    row.CheckState = state;
                }
            }

            // Raised once for each node at every level of the recursion, not just once per user
            // action.
            Common.Manager.ModelNodeCheckChanged();
        }

		private void Hook()
		{
        }

		private void UnHook()
		{
        }

        /// <summary>
        /// With no rows, allChecked stays true and the result is Checked. Any state other than
        /// Checked counts as unchecked.
        /// </summary>
        private System.Windows.Forms.CheckState RowsChecks( Table rc )
        {
            bool allChecked = true;
            bool allUnchecked = true;
            foreach ( Row row in rc as TreeItem )
            {
                if ( row.CheckState == Model.Data.CheckState.Checked )
                {
                    allUnchecked = false;
                }
                else
                {
                    allChecked = false;
                }
            }
            if ( allChecked )
            {
                return System.Windows.Forms.CheckState.Checked;
            }
            else
            {
                if ( allUnchecked )
                {
                    return System.Windows.Forms.CheckState.Unchecked;
                }
                else
                {
                    return System.Windows.Forms.CheckState.Indeterminate;
                }
            }
        }
	}
}
