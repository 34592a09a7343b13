using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RennoVia.Controls
{
	/// <summary>
	/// A scrollable column of check boxes. Unlike CheckedListBox, <see cref="ItemCheck"/> is raised
	/// after the box has changed, so <see cref="CheckedIndices"/> already holds the new state.
	/// </summary>
	public class CheckedListBoxEx : Panel
	{
		private const int ItemHeight = 20;
		private readonly List<CheckBox> items = new List<CheckBox>();

		public event ItemCheckEventHandler ItemCheck;

		public CheckedListBoxEx()
		{
			this.AutoScroll = true;
			this.BackColor = SystemColors.Window;
		}

		/// <summary>
		/// The check boxes in list order.
		/// </summary>
		public CheckBox[] Items
		{
			get { return this.items.ToArray(); }
		}

		/// <summary>
		/// Indices of the checked boxes.
		/// </summary>
		public int[] CheckedIndices
		{
			get
			{
				List<int> result = new List<int>();
				for (int i = 0; i < this.items.Count; i++)
				{
					if (this.items[i].Checked)
						result.Add(i);
				}
				return result.ToArray();
			}
		}

		/// <summary>
		/// Adds a check box with the given text at the end of the list.
		/// </summary>
		public CheckBox Add(string text)
		{
			CheckBox box = new CheckBox();
			box.Text = text;
			box.AutoSize = false;
			box.BackColor = Color.Transparent;
			box.Location = new Point(4 + this.AutoScrollPosition.X, 2 + this.items.Count * ItemHeight + this.AutoScrollPosition.Y);
			box.Size = new Size(Math.Max(40, this.ClientSize.Width - 8), ItemHeight);
			box.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			box.CheckedChanged += new EventHandler(this.box_CheckedChanged);
			this.items.Add(box);
			this.Controls.Add(box);
			return box;
		}

		/// <summary>
		/// Removes every check box.
		/// </summary>
		public void Clear()
		{
			foreach (CheckBox box in this.items)
			{
				box.CheckedChanged -= new EventHandler(this.box_CheckedChanged);
				box.Dispose();
			}
			this.items.Clear();
			this.Controls.Clear();
		}

		public void SetItemChecked(int index, bool value)
		{
			this.items[index].Checked = value;
		}

		public bool GetItemChecked(int index)
		{
			return this.items[index].Checked;
		}

		private void box_CheckedChanged(object sender, EventArgs e)
		{
			CheckBox box = (CheckBox)sender;
			CheckState newValue = box.CheckState;
			CheckState oldValue = newValue == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
			this.OnItemCheck(new ItemCheckEventArgs(this.items.IndexOf(box), newValue, oldValue));
		}

		protected virtual void OnItemCheck(ItemCheckEventArgs e)
		{
			if (this.ItemCheck != null)
				this.ItemCheck(this, e);
		}
	}
}
