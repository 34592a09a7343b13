using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;

namespace GALRALIX
{
    /// <summary>
    /// Command bar whose indexer reads a private list that Add and Remove keep in step with the
    /// Controls collection.
    /// </summary>
    public class ToolBar : System.Windows.Forms.ToolStrip, Elegant.Ui.ICommandBar, Elegant.Ui.IContainer
    {
        ArrayList items = new ArrayList ( );

        public ToolBar ( ) : base ( ) { }

        public Elegant.Ui.ICommandBarItem this[int index]
        {
            get { return (Elegant.Ui.ICommandBarItem)items [ index ]; }
            set { items [ index ] = value; }
        }

        public int Count { get { return items.Count; } }

        /// <summary>
        /// Every added item must be a ToolStripItem; anything else throws InvalidCastException on
        /// the cast.
        /// </summary>
        public void Add ( Elegant.Ui.ICommandBarItem containerItem ) { Items.Add ( (ToolStripItem)containerItem ); items.Add ( containerItem ); }

        public void Add ( object value ) { Items.Add ( (ToolStripItem)value ); items.Add ( value ); }

        /// <summary>
        /// The array itself must be a ToolStripItem array, not an object array holding items, or
        /// the cast throws.
        /// </summary>
        public void AddRange ( object [ ] containerItem ) { Items.AddRange ( (ToolStripItem [ ])containerItem ); items.AddRange ( containerItem ); }

        public void Remove ( Elegant.Ui.ICommandBarItem containerItem ) { Items.Remove ( (ToolStripItem)containerItem ); items.Remove ( containerItem ); }

        public void Remove ( object value ) { Items.Remove ( (ToolStripItem)value ); items.Remove ( value ); }

        public void RemoveAll ( ) { Items.Clear ( ); items.Clear ( ); }


    }
}
