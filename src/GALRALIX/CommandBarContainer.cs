using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace GALRALIX
{
	// Summary:
	//     Represents a Windows control that displays a collection of System.Windows.Forms.ControlBars
	public class CommandBarContainer : System.Windows.Forms.Panel, GALRALIX.ICommandBarContainer, GALRALIX.IContainer
	{
		private ArrayList items = new ArrayList();
		/// <summary>
		/// Menu strips are sent to this form, so until ParentControl is set they go to a fresh form
		/// of their own and not to the window that hosts the container.
		/// </summary>
		private System.Windows.Forms.Form parentControl = new Form();

		///   Summary:
		///     Initializes a new instance of the CommandBarContainer class.
		public CommandBarContainer() 
		{
		}
		///   Summary:
		///     Gets the CommandBar at the specified indexed location in the CommandBarContainer.
		///
		///   Returns:
		///     The CommandBar object at the specified indexed location in the CommandBarCollection.
		public ICommandBar this[int index] 
		{
			// Count and this indexer's getter read the child controls, which Add, AddRange,
			// Remove and RemoveAll work on; the setter writes the items list.
			get
			{
				return (ICommandBar)this.Controls[index];
			}
			set
			{
                items[index] = value;
			}
		}

		public Form ParentControl
		{
			get
			{
				return parentControl;
			}
			set
			{
				parentControl = value;
			}
		}
		///
		///   Summary:
		///     Gets the number of CommandBar objects stored in the CommandBarContainer.
		///
		///   Returns:
		///     An System.Int32 that represents the number of CommandBar objects stored in the
		///     CommandBarContainer.
		public int Count 
		{
			get
			{
				return this.Controls.Count;
			}
		}
		///
		///   Summary:
		///     Adds a CommandBar to the end of the CommandBarContainer.
		///
		///   Parameters:
		///     commandBar:
		///       The CommandBar to add to the CommandBarContainer.
		public void Add(ICommandBar commandBar) 
		{
			this.Controls.Add((Control)commandBar);
		}

		public void Add(object value) 
		{
			// A null or any value that is not a MenuStrip takes the first branch and must be a
			// Control, or the cast throws.
			MenuStrip menuStrip = value as MenuStrip;
			if (menuStrip == null)
				this.Controls.Add((Control)value);
			else
			{
				// The strip is made a child of the form so it is shown, and is then set as the
				// form's main menu strip.
				ParentControl.Controls.Add(menuStrip);
				ParentControl.MainMenuStrip = menuStrip;
			}
		}

        ///
		///   Summary:
		///     Adds an array of CommandBar objects to the end of the CommandBarContainer.
		///
		///   Parameters:
		///     containerItem:
		///       An array of CommandBar objects to add to the end of the CommandBarContainer.
		public void AddRange(object[] containerItem) 
		{
			// The cast works only when the array was created as Control[] or a derived array type;
			// an object[] built another way throws InvalidCastException.
			this.Controls.AddRange((Control[])containerItem);
		}
		///
		///   Summary:
		///     Removes a CommandBar from the CommandBarContainer.
		///
		///   Parameters:
		///     commandBar:
		///       The CommandBar to remove from the CommandBarContainer.
		///
		///   Remarks:
		///     Nothing happens if the object is not a member of the collection
		public void Remove(ICommandBar commandBar) 
		{
			this.Controls.Remove((Control)commandBar);
		}

		public void Remove(object value) 
		{
			this.Controls.Remove((Control)value);
		}

		///
		///   Summary:
		///     Removes all CommandBar objects.
		public void RemoveAll() 
		{
			// Clear detaches the bars but does not dispose them.
			this.Controls.Clear();
		}
	}
}
