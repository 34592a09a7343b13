/*
 * Shows two byte streams side by side in hexadecimal views and marks the byte ranges where they
 * differ. The constructor wraps each stream for its view and pads the shorter view to the longer
 * one's line count. It then scans both streams once to build a single DifferenceCollection that
 * both views share. Scrolling and selection in either view are mirrored into the other by event
 * handlers, and resizing keeps the views equal halves of the window.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using RennoVia.Controls;
using SessionsWrapper;
using GALRALIX.Comparer.Logic;

namespace GALRALIX.Comparer
{
	/// <summary>
	/// Summary description for FilesComparer.
	/// </summary>
	public class FilesComparer : System.Windows.Forms.Form
	{
		#region Msc
		// Controls
		private GALRALIX.Comparer.ComparerHexView rightHexView;
		private GALRALIX.Comparer.ComparerHexView leftHexView;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Bytes per line, used to turn a stream length into a line count when padding the shorter
		/// view.
		/// </summary>
		private const int bytesInLine = 16;

		#endregion

		public FilesComparer(Stream firstData, Stream secondData)
		{
			InitializeComponent();
			// First View init
			rightHexView.Reader = new ConstEncoding(firstData == null? Stream.Null : firstData);
			rightHexView.DrawPosition = false;
			rightHexView.BytesView = BytesView.Hexadecimal;
			// Second View init
			leftHexView.Reader = new ConstEncoding(secondData == null? Stream.Null : secondData );
			leftHexView.BytesView = BytesView.Hexadecimal;
			leftHexView.DrawPosition = false;

			// Forcing the shorter view to the longer one's line count keeps both scroll ranges
			// equal, so synced scrolling lines up; 33 bytes give (33 + 15) / 16 = 3 lines. Equal
			// lengths force nothing.
			if (rightHexView.Reader.Length > leftHexView.Reader.Length)
			{
				leftHexView.isForceLinesCount = true ;
				leftHexView.forceLinesCount = (int)((rightHexView.Reader.Length + bytesInLine - 1) / bytesInLine);
			}

			if (leftHexView.Reader.Length > rightHexView.Reader.Length)
			{
				rightHexView.isForceLinesCount = true ;
				rightHexView.forceLinesCount = (int)((leftHexView.Reader.Length + bytesInLine - 1) / bytesInLine);
			}

			if ((firstData != null) || (secondData != null))
			{


				// If one stream is null, minLength stays 0, so no bytes are compared and the whole
				// other stream becomes one trailing difference.
				long maxLength = 0, minLength = 0;
				if (firstData == null)
					maxLength = secondData.Length;
				else
					if (secondData == null)
					maxLength = firstData.Length;
				else
				{
					maxLength = Math.Max(firstData.Length, secondData.Length);
					minLength = Math.Min(firstData.Length, secondData.Length);
				}

				DifferenceCollection diffs = new DifferenceCollection();
				// Rewound because the scan reads with ReadByte from wherever each stream currently
				// stands.
				if (firstData != null) firstData.Position = 0;
				if (secondData != null) secondData.Position = 0;
				// Each ReadByte consumes one byte from each stream, so i tracks the index of the
				// last byte read; the inner loop advances i with its own reads, and the outer loop
				// resumes after the byte that ended the run.
				for (long i = 0; i < minLength; i++)
				{
				    int first = firstData.ReadByte();
				    int second = secondData.ReadByte();
					if (first != second)
					{
						long start = firstData.Position - 1;
						while( (first != second) && ( i < minLength - 1 ) )
						{
							first = firstData.ReadByte();
							second = secondData.ReadByte();
							i++;
						}
						// The loop stops after reading the first matching byte, one before i, or at
						// the last byte of the shorter stream. If bytes 4 and 5 differ and byte 6
						// matches, i is 6 and end is 5.
						long end = (first != second) ? i : i - 1;

						diffs.Add(new Difference(start, end));
					}
				}

				// Bytes past the shorter stream's end count as different; lengths 10 and 14 add
				// Difference(10, 14).
				if (minLength != maxLength)
					diffs.Add(new Difference(minLength, maxLength));
				// Both views get the same collection, so they mark identical ranges.
				rightHexView.differences = diffs;
				leftHexView.differences = diffs;
			}

			// Lays the views out once at startup, because the designer positions differ from the
			// runtime layout.
			FilesComparerWindowResized(this, null);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor
		/// </summary>
		private void InitializeComponent()
		{
			this.rightHexView = new GALRALIX.Comparer.ComparerHexView();
			this.leftHexView = new GALRALIX.Comparer.ComparerHexView();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager (typeof(FilesComparer));
			this.SuspendLayout();
			// 
			// rightHexView
			// 
			this.rightHexView.BigSymbols = false;
			this.rightHexView.BytesView = RennoVia.Controls.BytesView.Hexadecimal;
			this.rightHexView.CharColor = System.Drawing.SystemColors.WindowText;
			this.rightHexView.Direction = RennoVia.Controls.SearchDirection.Down;
			this.rightHexView.DrawPosition = true;
			this.rightHexView.FirstSelectedByte = ((long)(-1));
			this.rightHexView.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.rightHexView.HighlightSelectionColor = System.Drawing.Color.Red;
			this.rightHexView.LastSelectedByte = ((long)(-1));
			this.rightHexView.Location = new System.Drawing.Point(16, 16);
			this.rightHexView.MatchWholeWord = false;
			this.rightHexView.Name = "rightHexView";
			this.rightHexView.PositionBackColor = System.Drawing.Color.White;
			this.rightHexView.PositionCharColor = System.Drawing.Color.DarkGray;
			this.rightHexView.SearchPosition = ((long)(0));
			this.rightHexView.SearchUp = false;
			this.rightHexView.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			this.rightHexView.SelectionCharColor = System.Drawing.SystemColors.HighlightText;
			this.rightHexView.Size = new System.Drawing.Size(296, 312);
			this.rightHexView.TabIndex = 0;
			this.rightHexView.Text = "rightHexView";
			this.rightHexView.TypeSearch = RennoVia.Controls.TypeSearch.Hex;
			this.rightHexView.VScrollBarChanged += new RennoVia.Controls.StreamTextView.ScrollBarValueChangedDelegate(this.rightHexViewVScrollBarChanged);
			this.rightHexView.HScrollBarChanged += new RennoVia.Controls.StreamTextView.ScrollBarValueChangedDelegate(this.rightHexViewHScrollBarChanged);
			this.rightHexView.SelectionChanged += new RennoVia.Controls.StreamTextView.SelectionChangedDelegate(this.rightHexView_SelectionChanged);
			this.rightHexView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilesComparer_KeyDown);
			// 
			// leftHexView
			// 
			this.leftHexView.BigSymbols = false;
			this.leftHexView.BytesView = RennoVia.Controls.BytesView.Hexadecimal;
			this.leftHexView.CharColor = System.Drawing.SystemColors.WindowText;
			this.leftHexView.Direction = RennoVia.Controls.SearchDirection.Down;
			this.leftHexView.DrawPosition = true;
			this.leftHexView.FirstSelectedByte = ((long)(-1));
			this.leftHexView.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.leftHexView.HighlightSelectionColor = System.Drawing.Color.Red;
			this.leftHexView.LastSelectedByte = ((long)(-1));
			this.leftHexView.Location = new System.Drawing.Point(440, 24);
			this.leftHexView.MatchWholeWord = false;
			this.leftHexView.Name = "leftHexView";
			this.leftHexView.PositionBackColor = System.Drawing.Color.White;
			this.leftHexView.PositionCharColor = System.Drawing.Color.DarkGray;
			this.leftHexView.SearchPosition = ((long)(0));
			this.leftHexView.SearchUp = false;
			this.leftHexView.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			this.leftHexView.SelectionCharColor = System.Drawing.SystemColors.HighlightText;
			this.leftHexView.Size = new System.Drawing.Size(272, 280);
			this.leftHexView.TabIndex = 1;
			this.leftHexView.Text = "leftHexView";
			this.leftHexView.TypeSearch = RennoVia.Controls.TypeSearch.Hex;
			this.leftHexView.VScrollBarChanged += new RennoVia.Controls.StreamTextView.ScrollBarValueChangedDelegate(this.leftHexViewVScrollBarChanged);
			this.leftHexView.HScrollBarChanged += new RennoVia.Controls.StreamTextView.ScrollBarValueChangedDelegate(this.leftHexViewHScrollBarChanged);
			this.leftHexView.SelectionChanged += new RennoVia.Controls.StreamTextView.SelectionChangedDelegate(this.leftHexView_SelectionChanged);
			this.leftHexView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilesComparer_KeyDown);
			// 
			// FilesComparer
			// 
			this.Icon = ((System.Drawing.Icon)(resources.GetObject ("$this.Icon")));
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(880, 369);
			this.Controls.Add(this.leftHexView);
			this.Controls.Add(this.rightHexView);
			this.MinimizeBox = false;
			this.Name = "FilesComparer";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FilesComparer_KeyDown);
			this.SizeChanged += new System.EventHandler(this.FilesComparerWindowResized);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Event handlers
		// Resizing both windows:
		// both windows have to be one size, so resize them
		// 
		private void FilesComparerWindowResized(object sender, System.EventArgs e)
		{
			// Both views get the full height minus 5 and half of the width left after 15 pixels of
			// margins, at least 1 pixel each. An 880-pixel client gives (880 - 15) / 2 = 432, so
			// leftHexView starts at 442.
			int newSize = 0;
			rightHexView.Top = 5;
			leftHexView.Top = 5;
			rightHexView.Left = 5;
			newSize = this.ClientRectangle.Height - 5;
			rightHexView.Height = newSize > 0 ? newSize : 1;
			leftHexView.Height = newSize > 0 ? newSize : 1;
			newSize = (this.ClientRectangle.Width - 15) / 2;
			rightHexView.Width = newSize > 0 ? newSize : 1;
			leftHexView.Width = newSize > 0 ? newSize : 1;
			leftHexView.Left = rightHexView.Width + 10;
		}

		// Right hexview vertical scrollbar changed:
		// setting second view to new scrolled position
		private void rightHexViewVScrollBarChanged(long newValue)
		{
			// Each scroll handler copies the new position into the other view, so both show the
			// same lines and columns.
			leftHexView.SetVerticalScrollTo(newValue);
		}

		// Left hexview vertical scrollbar changed:
		// setting first view to new scrolled position
		private void leftHexViewVScrollBarChanged(long newValue)
		{
			rightHexView.SetVerticalScrollTo(newValue);
		}

		private void rightHexViewHScrollBarChanged(long newValue)
		{
			leftHexView.SetHorizontalScrollTo(newValue);
		}

		private void leftHexViewHScrollBarChanged(long newValue)
		{
			rightHexView.SetHorizontalScrollTo(newValue);
		}
		#endregion

		private void FilesComparer_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Wired to both views and the form, so Escape closes the window whichever of them has
			// focus.
			if (e.KeyData == Keys.Escape)
				Close();
		}

		private void leftHexView_SelectionChanged(Selection selection)
		{
			// The other view's handler is detached around SelectText, so if that call raises
			// SelectionChanged it cannot send the selection back into this view.
			rightHexView.SelectionChanged -= new RennoVia.Controls.StreamTextView.SelectionChangedDelegate(this.rightHexView_SelectionChanged);
			rightHexView.SelectText( leftHexView.FirstSelectedByte, leftHexView.LastSelectedByte );
			rightHexView.SelectionChanged += new RennoVia.Controls.StreamTextView.SelectionChangedDelegate(this.rightHexView_SelectionChanged);

		}

		private void rightHexView_SelectionChanged(Selection selection)
		{
			leftHexView.SelectionChanged -= new RennoVia.Controls.StreamTextView.SelectionChangedDelegate(this.leftHexView_SelectionChanged);
			leftHexView.SelectText( rightHexView.FirstSelectedByte, rightHexView.LastSelectedByte );
			leftHexView.SelectionChanged += new RennoVia.Controls.StreamTextView.SelectionChangedDelegate(this.leftHexView_SelectionChanged);
		}
	}
}
