/*
 * Lets the user choose which grid columns are visible, reorder them and set the selected column's
 * width, using ColumnWrapper items in a checked list box. The constructor keeps the array it is
 * given so Reset can rebuild the list from it. Check, move and width edits go to the wrappers. OK
 * calls UpdateInnerColumn on each wrapper in list order, raises ColumnsChanged with the resulting
 * array and closes. Selection changes refresh which buttons and the width box are enabled, and
 * Cancel closes without raising the event.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using GlacialComponents.Controls;

namespace GALRALIX
{
	public class ColumnEditorDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelToDo;
		private System.Windows.Forms.CheckedListBox checkedListBoxColumns;
		private System.Windows.Forms.Button buttonMoveUp;
		private System.Windows.Forms.Button buttonMoveDown;
		private System.Windows.Forms.Button buttonShow;
		private System.Windows.Forms.Button buttonHide;
		private System.Windows.Forms.Button buttonReset;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.NumericUpDown numericUpDownColumnWidth;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label labelWidth;
		/// <summary>
		/// Holds the same array reference passed to the constructor, not a copy; Reset rebuilds the
		/// list from it.
		/// </summary>
		private Elegant.Grid.Column[] backupColumns_;

		public ColumnEditorDialog(Elegant.Grid.Column[] columns)
		{
			InitializeComponent();
			InitCaptions();

			backupColumns_ = columns;
			InitColumnsList(columns);
		}

		public void InitCaptions()
		{
			labelToDo.Text = Common.ResourceManager.GetString("ColumnEditor.LabelToDo.Text");
			buttonMoveUp.Text = Common.ResourceManager.GetString("ColumnEditor.ButtonMoveUp.Text");
			buttonMoveDown.Text = Common.ResourceManager.GetString("ColumnEditor.ButtonMoveDown.Text");
			buttonShow.Text = Common.ResourceManager.GetString("ColumnEditor.ButtonShow.Text");
			buttonHide.Text = Common.ResourceManager.GetString("ColumnEditor.ButtonHide.Text");
			buttonReset.Text = Common.ResourceManager.GetString("ColumnEditor.ButtonReset.Text");
			labelWidth.Text = Common.ResourceManager.GetString("ColumnEditor.LabelWidth.Text");
			buttonCancel.Text = Common.ResourceManager.GetString("ColumnEditor.ButtonCancel.Text");
			buttonOK.Text = Common.ResourceManager.GetString("ColumnEditor.ButtonOK.Text");

			Text = Common.ResourceManager.GetString("ColumnEditor.Title.Text");
			Icon = Common.ResourceManager.GetIcon("Columns.ico");
		}

		public void InitColumnsList(Elegant.Grid.Column[] columns)
		{
			checkedListBoxColumns.Items.Clear();

			foreach(Elegant.Grid.Column column in columns)
			{
				// Each column gets a new wrapper, and its check box starts from column.Visible.
				checkedListBoxColumns.Items.Add(new ColumnWrapper(column), column.Visible);
			}

			// The array needs at least one column, since index 0 is selected here. That selection
			// raises SelectedIndexChanged, which loads the width and sets up the buttons.
			checkedListBoxColumns.SelectedIndex = 0;
			// The list now matches the source columns, so there is nothing to reset.
			buttonReset.Enabled = false;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelToDo = new System.Windows.Forms.Label();
			this.checkedListBoxColumns = new System.Windows.Forms.CheckedListBox();
			this.buttonMoveUp = new System.Windows.Forms.Button();
			this.buttonMoveDown = new System.Windows.Forms.Button();
			this.buttonShow = new System.Windows.Forms.Button();
			this.buttonHide = new System.Windows.Forms.Button();
			this.buttonReset = new System.Windows.Forms.Button();
			this.numericUpDownColumnWidth = new System.Windows.Forms.NumericUpDown();
			this.labelWidth = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownColumnWidth)).BeginInit();
			this.SuspendLayout();
			// 
			// labelToDo
			// 
			this.labelToDo.Location = new System.Drawing.Point(8, 16);
			this.labelToDo.Name = "labelToDo";
			this.labelToDo.Size = new System.Drawing.Size(296, 40);
			this.labelToDo.TabIndex = 0;
			this.labelToDo.Text = "Check the columns that you would like visible in this view. Use the Move Up and M" +
				"ove Down buttons to reorder the columns however you like. ";
			// 
			// checkedListBoxColumns
			// 
			this.checkedListBoxColumns.Location = new System.Drawing.Point(12, 64);
			this.checkedListBoxColumns.Name = "checkedListBoxColumns";
			this.checkedListBoxColumns.Size = new System.Drawing.Size(188, 154);
			this.checkedListBoxColumns.TabIndex = 1;
			this.checkedListBoxColumns.SelectedIndexChanged += new System.EventHandler(this.checkedListBoxColumns_SelectedIndexChanged);
			this.checkedListBoxColumns.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxColumns_ItemCheck);
			// 
			// buttonMoveUp
			// 
			this.buttonMoveUp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonMoveUp.Location = new System.Drawing.Point(208, 64);
			this.buttonMoveUp.Name = "buttonMoveUp";
			this.buttonMoveUp.TabIndex = 2;
			this.buttonMoveUp.Text = "Move Up";
			this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
			// 
			// buttonMoveDown
			// 
			this.buttonMoveDown.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonMoveDown.Location = new System.Drawing.Point(208, 96);
			this.buttonMoveDown.Name = "buttonMoveDown";
			this.buttonMoveDown.TabIndex = 3;
			this.buttonMoveDown.Text = "Move Down";
			this.buttonMoveDown.Click += new System.EventHandler(this.buttonMoveDown_Click);
			// 
			// buttonShow
			// 
			this.buttonShow.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonShow.Location = new System.Drawing.Point(208, 128);
			this.buttonShow.Name = "buttonShow";
			this.buttonShow.TabIndex = 4;
			this.buttonShow.Text = "Show";
			this.buttonShow.Click += new System.EventHandler(this.buttonShow_Click);
			// 
			// buttonHide
			// 
			this.buttonHide.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonHide.Location = new System.Drawing.Point(208, 160);
			this.buttonHide.Name = "buttonHide";
			this.buttonHide.TabIndex = 5;
			this.buttonHide.Text = "Hide";
			this.buttonHide.Click += new System.EventHandler(this.buttonHide_Click);
			// 
			// buttonReset
			// 
			this.buttonReset.Enabled = false;
			this.buttonReset.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonReset.Location = new System.Drawing.Point(208, 192);
			this.buttonReset.Name = "buttonReset";
			this.buttonReset.TabIndex = 6;
			this.buttonReset.Text = "Reset";
			this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
			// 
			// numericUpDownColumnWidth
			// 
			this.numericUpDownColumnWidth.Location = new System.Drawing.Point(208, 232);
			this.numericUpDownColumnWidth.Maximum = new decimal(new int[] {
																			  1000,
																			  0,
																			  0,
																			  0});
			this.numericUpDownColumnWidth.Name = "numericUpDownColumnWidth";
			this.numericUpDownColumnWidth.Size = new System.Drawing.Size(75, 20);
			this.numericUpDownColumnWidth.TabIndex = 7;
			this.numericUpDownColumnWidth.Value = new decimal(new int[] {
																			10,
																			0,
																			0,
																			0});
			this.numericUpDownColumnWidth.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numericUpDownColumnWidth_KeyUp);
			this.numericUpDownColumnWidth.ValueChanged += new System.EventHandler(this.numericUpDownColumnWidth_ValueChanged);
			// 
			// labelWidth
			// 
			this.labelWidth.Location = new System.Drawing.Point(16, 232);
			this.labelWidth.Name = "labelWidth";
			this.labelWidth.Size = new System.Drawing.Size(184, 23);
			this.labelWidth.TabIndex = 8;
			this.labelWidth.Text = "Width of selected column (in pixels)";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(208, 264);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 9;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(128, 264);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 10;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// ColumnEditorDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(296, 302);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.labelWidth);
			this.Controls.Add(this.numericUpDownColumnWidth);
			this.Controls.Add(this.buttonReset);
			this.Controls.Add(this.buttonHide);
			this.Controls.Add(this.buttonShow);
			this.Controls.Add(this.buttonMoveDown);
			this.Controls.Add(this.buttonMoveUp);
			this.Controls.Add(this.checkedListBoxColumns);
			this.Controls.Add(this.labelToDo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "ColumnEditorDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Columns";
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownColumnWidth)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Definition

		// events
		public delegate void ColumnsChangedEventHandler(Elegant.Grid.Column[] columns);
		public event ColumnsChangedEventHandler ColumnsChanged;

		#endregion

		public void OnColumnsChanged(Elegant.Grid.Column[] columns)
		{
			// Raises the event only when something has subscribed; otherwise the columns are
			// dropped.
			if (ColumnsChanged != null)
			{
				ColumnsChanged(columns);
			}
		}

		#region Button Events

		private void buttonMoveUp_Click(object sender, System.EventArgs e)
		{
			// get the item and index
			ColumnWrapper type = checkedListBoxColumns.SelectedItem as ColumnWrapper;
			// At index 0 nothing is swapped, but Reset is still enabled below.
			int index = checkedListBoxColumns.SelectedIndex;

			// if the item is in first position, do nothing
			if (index != 0)
			{
				// Both check states are read before the swap: whether replacing an item keeps the
				// state of its position differs between list box implementations (Mono moves it).
				bool selected = checkedListBoxColumns.GetItemChecked(index);
				bool other = checkedListBoxColumns.GetItemChecked(index - 1);
				// swap the item with the one above it
				checkedListBoxColumns.Items[index] = checkedListBoxColumns.Items[index - 1];
				checkedListBoxColumns.Items[index - 1] = type;
				// SetItemChecked raises ItemCheck, which writes the check state into the wrapper's
				// Visible.
				checkedListBoxColumns.SetItemChecked(index, other);
				checkedListBoxColumns.SetItemChecked(index - 1, selected);
				// Keeps the moved item selected, and the selection change updates the Move Up and
				// Move Down buttons.
				checkedListBoxColumns.SelectedIndex = index - 1;
			}

			buttonReset.Enabled = true;
		}

		private void buttonMoveDown_Click(object sender, System.EventArgs e)
		{
			// get the item and index
			ColumnWrapper type = checkedListBoxColumns.SelectedItem as ColumnWrapper;
			int index = checkedListBoxColumns.SelectedIndex;

			// if the item is in last position, do nothing
			if (index != checkedListBoxColumns.Items.Count - 1)
			{
				bool selected = checkedListBoxColumns.GetItemChecked(index);
				bool other = checkedListBoxColumns.GetItemChecked(index + 1);
				// swap the item with the one below it
				checkedListBoxColumns.Items[index] = checkedListBoxColumns.Items[index + 1];
				checkedListBoxColumns.Items[index + 1] = type;
				checkedListBoxColumns.SetItemChecked(index, other);
				checkedListBoxColumns.SetItemChecked(index + 1, selected);
				checkedListBoxColumns.SelectedIndex = index + 1;
			}

			buttonReset.Enabled = true;
		}

		private void buttonShow_Click(object sender, System.EventArgs e)
		{
			// Goes through ItemCheck, which marks the wrapper visible and updates the buttons.
			checkedListBoxColumns.SetItemChecked(checkedListBoxColumns.SelectedIndex, true);
		}

		private void buttonHide_Click(object sender, System.EventArgs e)
		{
			// ItemCheck turns this into a no-op when the selected item is the only checked one.
			checkedListBoxColumns.SetItemChecked(checkedListBoxColumns.SelectedIndex, false);
		}
		
		private void buttonReset_Click(object sender, System.EventArgs e)
		{
			// Builds new wrappers from the stored array, which drops every unsaved move, check and
			// width edit.
			InitColumnsList(backupColumns_);
			buttonReset.Enabled = false;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			ArrayList columns = new ArrayList();
			
			// get all the columns in their order and assign them 
			// to the collection of columns
			foreach(ColumnWrapper column in checkedListBoxColumns.Items)
			{
				// Pushes the wrapper's edits into the column before collecting it, so the list
				// order becomes the column order.
				column.UpdateInnerColumn();
				columns.Add(column.InnerColumn);
			}

			// call the event
			OnColumnsChanged((Elegant.Grid.Column[])columns.ToArray(typeof(Elegant.Grid.Column)));

			// close form
			Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// The designer gives this button DialogResult.Cancel, and ColumnsChanged is not
			// raised.
			Close();
		}
		#endregion

		#region Column Checked List Box Events

		private void checkedListBoxColumns_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (checkedListBoxColumns.SelectedItem != null)
			{
				// Unhooks ValueChanged so that loading the width does not write back to the
				// wrapper or enable Reset. The width must lie within the box's range of 0 to 1000
				// when it is assigned.
				numericUpDownColumnWidth.ValueChanged -= new EventHandler(numericUpDownColumnWidth_ValueChanged);
				numericUpDownColumnWidth.Value = (checkedListBoxColumns.SelectedItem as ColumnWrapper).Width;
				numericUpDownColumnWidth.ValueChanged += new EventHandler(numericUpDownColumnWidth_ValueChanged);

				if (checkedListBoxColumns.GetItemChecked(checkedListBoxColumns.SelectedIndex) == true)
				{
					// Hide is enabled only when another column is also checked, so at least one
					// column stays visible.
					if (checkedListBoxColumns.CheckedItems.Count != 1)
					{
						buttonHide.Enabled = true;
					}

					buttonShow.Enabled = false;

					// Width can be edited only for a visible column whose grid has auto-size mode
					// None.
					if (checkedListBoxColumns.SelectedItem != null && (checkedListBoxColumns.SelectedItem as ColumnWrapper).InnerColumn.GridControl.ColumnsAutoSizeMode == Elegant.Grid.ColumnAutoSizeMode.None)
					{
						numericUpDownColumnWidth.Enabled = true;
					}
					else
					{
						numericUpDownColumnWidth.Enabled = false;
					}
				}
				else
				{
					buttonHide.Enabled = false;
					buttonShow.Enabled = true;
					numericUpDownColumnWidth.Enabled = false;
				}

				// The first test wins. For example, with a single item at index 0, Move Up is
				// disabled and Move Down is enabled.
				if (checkedListBoxColumns.SelectedIndex == 0)
				{
					buttonMoveUp.Enabled = false;
					buttonMoveDown.Enabled = true;
				}
				else if (checkedListBoxColumns.SelectedIndex == checkedListBoxColumns.Items.Count - 1)
				{
					buttonMoveUp.Enabled = true;
					buttonMoveDown.Enabled = false;
				}
				else
				{
					buttonMoveUp.Enabled = true;
					buttonMoveDown.Enabled = true;
				}
			}
		}

		private void checkedListBoxColumns_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{

			// ItemCheck fires before the state changes, so CheckedItems still reflects the old
			// states.
			if (e.NewValue == CheckState.Checked)
			{
				(checkedListBoxColumns.Items[e.Index] as ColumnWrapper).Visible = true;

				buttonShow.Enabled = false;
				buttonHide.Enabled = true;
				
				if (checkedListBoxColumns.SelectedItem != null && (checkedListBoxColumns.SelectedItem as ColumnWrapper).InnerColumn.GridControl.ColumnsAutoSizeMode == Elegant.Grid.ColumnAutoSizeMode.None)
				{
					numericUpDownColumnWidth.Enabled = true;
				}
			}
			else
			{
				// If the item being unchecked is the only checked one, setting NewValue back to
				// Checked cancels the change. For example, with A checked and B unchecked,
				// unchecking A leaves A checked.
				if (checkedListBoxColumns.CheckedItems.Count == 1)
				{
					e.NewValue = CheckState.Checked;
				}
				else
				{
					(checkedListBoxColumns.Items[e.Index] as ColumnWrapper).Visible = false;

					buttonShow.Enabled = true;
					buttonHide.Enabled = false;
					numericUpDownColumnWidth.Enabled = false;
				}
			}
			
			// Reset is enabled even when an uncheck was refused.
			buttonReset.Enabled = true;
		}

		private void numericUpDownColumnWidth_ValueChanged(object sender, System.EventArgs e)
		{
			(checkedListBoxColumns.SelectedItem as ColumnWrapper).Width = (int)numericUpDownColumnWidth.Value;
			buttonReset.Enabled = true;
		}

		private void numericUpDownColumnWidth_KeyUp(object sender, KeyEventArgs e)
		{
			(checkedListBoxColumns.SelectedItem as ColumnWrapper).Width = (int)numericUpDownColumnWidth.Value;
			buttonReset.Enabled = true;
		}
		#endregion
	}
}
