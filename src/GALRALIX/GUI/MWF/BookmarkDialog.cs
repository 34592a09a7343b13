/*
 * Creates or edits one bookmark through a modal form. Init checks the pending
 * BookmarkManager.Bookmark: when it is set, the boxes are filled from that bookmark, and otherwise
 * they are filled from the current file and selection. The OK handler copies the boxes back into
 * bookmarkData. It then either updates the pending bookmark or builds a new one from node_ and
 * cell_ and adds it to the model, and in both cases clears the pending bookmark and raises the
 * list-changed notification. The pending bookmark has to be set before the dialog is constructed
 * for edit mode to apply.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Model.Data;

namespace GALRALIX.GUI.MWF
{
	public class BookmarkDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Excerpt length taken when the user answers No to the long-selection prompt.
		/// </summary>
		private const int MAXLENGTHTEXT = 1024;
		/// <summary>
		/// Excerpt length taken when the user answers Yes, clamped to the selection end.
		/// </summary>
		private const int MAXLENGTHTEXT10K = 10240;

		private System.Windows.Forms.Label labelShortDescription;
		private System.Windows.Forms.TextBox textBoxShortDescription;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label labelDetailedDescription;
		private System.Windows.Forms.TextBox textBoxDetailDescription;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label labelFileName;
		private System.Windows.Forms.TextBox textBoxFile;
		private System.Windows.Forms.Label labelText;
		private System.Windows.Forms.RichTextBox textBoxText;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Carries values between Init and the OK handler: edit mode fills it from the pending
		/// bookmark, and OK overwrites its editable fields before they are copied into a bookmark.
		/// </summary>
		BookmarkData bookmarkData = new BookmarkData();
		TreeItem node_;
		Cell cell_;

		/// <summary>
		/// node and cell are used only when a new bookmark is created.
		/// </summary>
		public BookmarkDialog(TreeItem node, Cell cell)
		{
			node_ = node;
			cell_ = cell;

			// InitializeComponent has to run first, because Init writes into the text boxes, which
			// are null until they are created there.
			InitializeComponent();
			Init();
		
		}

		/// <summary>
		/// A pending BookmarkManager.Bookmark means edit mode, and the fields are filled from it.
		/// Otherwise add mode takes the file and the excerpt from the current selection, property
		/// or value.
		/// </summary>
		private void Init()
		{
			
			if(GALRALIX.Common.BookmarkManager.Bookmark != null)
			{
				this.Text = GALRALIX.Common.ResourceManager.GetString("BookmarkDialog.Text.EditBookmark");
				GALRALIX.Common.BookmarkManager.GetDataFromBookmark(GALRALIX.Common.BookmarkManager.Bookmark, ref bookmarkData);
				
				textBoxFile.Text = bookmarkData.FileName;
				textBoxDetailDescription.Text = bookmarkData.DetailDescription;
				textBoxShortDescription.Text = bookmarkData.ShortDescription;
				textBoxText.Text = bookmarkData.Text;
			}
			else
			{
				this.Text = GALRALIX.Common.ResourceManager.GetString("BookmarkDialog.Text.AddBookmark");
				textBoxDetailDescription.Text = "";
				textBoxShortDescription.Text = GALRALIX.Common.ResourceManager.GetString("BookmarkDialog.textBoxShortDescription.Text");
				if(GALRALIX.Common.BookmarkManager.BookmarkedNode != null)
				{
					// The file name comes from the bookmarked node's path when there is one, and
					// otherwise from the selected attachment.
					textBoxFile.Text = GALRALIX.Common.BookmarkManager.BookmarkedNode.GetPath().FullBaseName;
				}
				else
				{
					textBoxFile.Text = GALRALIX.Common.Manager.SelectedAttachment.FileName;
				}

				// Excerpt sources are tried in order: a non-empty text selection, then the grid
				// cell, then the selected property, then a selected value item. Only the first
				// that applies is used.
				if(!GALRALIX.Common.Manager.SelectedData.IsEmpty)
				{
					long start = GALRALIX.Common.Manager.SelectedData.Start;
					long end = GALRALIX.Common.Manager.SelectedData.End;
					long tmp_end = end;
					// For a selection longer than 1024, the user chooses the excerpt: Yes takes
					// 10240 from start, No takes 1024. With start 100 and end 20100, Yes selects
					// 100 to 10340 and No selects 100 to 1124.
					if(end - start > 1024)
					{
						string message = GALRALIX.Common.ResourceManager.GetString("BookmarkDialog.AddBookmark.MessageForLongText.Text");
								
						DialogResult check = MessageBox.Show(message, 
							GALRALIX.Common.ResourceManager.GetString("BookmarkDialog.Text.AddBookmark"), 
							MessageBoxButtons.YesNo);
						if(check == DialogResult.Yes)
						{
							// Math.Min stops the longer excerpt at the selection end: with start
							// 100 and end 5100, Yes selects 100 to 5100.
							tmp_end = Math.Min(end, start + MAXLENGTHTEXT10K);
						}
						else
						{
							// No clamp is needed here, since this branch runs only when end -
							// start exceeds 1024, so start + 1024 is always before end.
							tmp_end = start + MAXLENGTHTEXT;
						}
						
					}
					
					// The view selection is changed only to read the excerpt, and the user's
					// original range is restored right after.
					GALRALIX.Common.HexTextViewManager.TextView.SelectText(start, tmp_end);
					textBoxText.Text = GALRALIX.Common.HexTextViewManager.TextView.GetSelectedText();

					GALRALIX.Common.HexTextViewManager.TextView.SelectText(start, end);
				}
				else if(cell_ != null)
				{
					// A bookmark on a grid cell takes the cell's text as its excerpt.
					textBoxText.Text = cell_.ToString();
				}
				else if(GALRALIX.Common.Manager.SelectedProperty != null)
				{
					textBoxText.Text = GALRALIX.Common.Manager.SelectedProperty.ToString();
				}
				else if(GALRALIX.Common.BookmarkManager.BookmarkedNode != null && GALRALIX.Common.BookmarkManager.BookmarkedNode.Meaning == Meaning.ValueItem)
				{
					// A missing or binary value leaves the excerpt empty.
					if(GALRALIX.Common.Manager.SelectedValue == null ||Model.Data.Utils.ModelUtils.IsBinaryType( GALRALIX.Common.Manager.SelectedValue.DataType ) ) return;
					textBoxText.Text = GALRALIX.Common.Manager.SelectedValue.ToString();
				}

			}


		}

		#region InitializeComponent
		/// <summary>
		/// textBoxFile and textBoxText are read-only, so only the two descriptions can be edited,
		/// and the file and excerpt come from Init alone.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelShortDescription = new System.Windows.Forms.Label();
			this.textBoxShortDescription = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.labelDetailedDescription = new System.Windows.Forms.Label();
			this.textBoxDetailDescription = new System.Windows.Forms.TextBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelFileName = new System.Windows.Forms.Label();
			this.textBoxFile = new System.Windows.Forms.TextBox();
			this.labelText = new System.Windows.Forms.Label();
			this.textBoxText = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// labelShortDescription
			// 
			this.labelShortDescription.Location = new System.Drawing.Point(8, 16);
			this.labelShortDescription.Name = "labelShortDescription";
			this.labelShortDescription.Size = new System.Drawing.Size(96, 23);
			this.labelShortDescription.TabIndex = 0;
			this.labelShortDescription.Text = "Short Description:";
			this.labelShortDescription.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxShortDescription
			// 
			this.textBoxShortDescription.Location = new System.Drawing.Point(104, 16);
			this.textBoxShortDescription.Name = "textBoxShortDescription";
			this.textBoxShortDescription.Size = new System.Drawing.Size(312, 20);
			this.textBoxShortDescription.TabIndex = 1;
			this.textBoxShortDescription.Text = "";
			// 
			// buttonOK
			// 
			this.buttonOK.AllowDrop = true;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(424, 16);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(64, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// labelDetailedDescription
			// 
			this.labelDetailedDescription.Location = new System.Drawing.Point(8, 72);
			this.labelDetailedDescription.Name = "labelDetailedDescription";
			this.labelDetailedDescription.Size = new System.Drawing.Size(192, 24);
			this.labelDetailedDescription.TabIndex = 4;
			this.labelDetailedDescription.Text = "Detailed Description:";
			this.labelDetailedDescription.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// textBoxDetailDescription
			// 
			this.textBoxDetailDescription.Location = new System.Drawing.Point(8, 96);
			this.textBoxDetailDescription.Multiline = true;
			this.textBoxDetailDescription.Name = "textBoxDetailDescription";
			this.textBoxDetailDescription.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxDetailDescription.Size = new System.Drawing.Size(480, 72);
			this.textBoxDetailDescription.TabIndex = 5;
			this.textBoxDetailDescription.Text = "";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(424, 48);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(64, 23);
			this.buttonCancel.TabIndex = 6;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// labelFileName
			// 
			this.labelFileName.Location = new System.Drawing.Point(8, 176);
			this.labelFileName.Name = "labelFileName";
			this.labelFileName.Size = new System.Drawing.Size(62, 23);
			this.labelFileName.TabIndex = 7;
			this.labelFileName.Text = "File:";
			this.labelFileName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxFile
			// 
			this.textBoxFile.Location = new System.Drawing.Point(78, 176);
			this.textBoxFile.Name = "textBoxFile";
			this.textBoxFile.ReadOnly = true;
			this.textBoxFile.Size = new System.Drawing.Size(410, 20);
			this.textBoxFile.TabIndex = 8;
			this.textBoxFile.Text = "";
			// 
			// labelText
			// 
			this.labelText.Location = new System.Drawing.Point(8, 200);
			this.labelText.Name = "labelText";
			this.labelText.Size = new System.Drawing.Size(62, 23);
			this.labelText.TabIndex = 9;
			this.labelText.Text = "Text:";
			this.labelText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxText
			// 
			this.textBoxText.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxText.Location = new System.Drawing.Point(78, 200);
			this.textBoxText.Name = "textBoxText";
			this.textBoxText.ReadOnly = true;
			this.textBoxText.Size = new System.Drawing.Size(410, 120);
			this.textBoxText.TabIndex = 10;
			this.textBoxText.Text = "";
			this.textBoxText.WordWrap = false;
			// 
			// BookmarkDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(496, 325);
			this.Controls.Add(this.textBoxText);
			this.Controls.Add(this.textBoxFile);
			this.Controls.Add(this.textBoxDetailDescription);
			this.Controls.Add(this.textBoxShortDescription);
			this.Controls.Add(this.labelText);
			this.Controls.Add(this.labelFileName);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.labelDetailedDescription);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.labelShortDescription);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BookmarkDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);

		}
		#endregion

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

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// A short description is required, and the dialog stays open until one is given.
			if(textBoxShortDescription.Text == "" || textBoxShortDescription.Text == null)
			{
				MessageBox.Show(GALRALIX.Common.ResourceManager.GetString("BookmarkDialog.buttonOK_Click.MessageBox.Text"));
				return;
			}

			bookmarkData.FileName = textBoxFile.Text;
			bookmarkData.DetailDescription = textBoxDetailDescription.Text;
			bookmarkData.ShortDescription = textBoxShortDescription.Text;
			bookmarkData.Text = textBoxText.Text;
			// The timestamp is stored as text formatted with the current culture.
			bookmarkData.EditedTimestamp = DateTime.Now.ToString();

			Bookmark bookmark = null;
			if(GALRALIX.Common.BookmarkManager.Bookmark != null)
			{
				bookmark = GALRALIX.Common.BookmarkManager.Bookmark;

				GALRALIX.Common.BookmarkManager.PopulateBookmarkWithData(bookmarkData, ref bookmark);
				GALRALIX.Common.Model.Components.Bookmarks.Update(bookmark);
			}
			else
			{
				// The added time is stamped only for new bookmarks. Edits refresh only the edited
				// time.
				bookmarkData.AddedTimestamp = DateTime.Now.ToString();
				// In add mode the bookmark and its properties are created first, and the dialog
				// data is copied in before the bookmark is added to the collection.
				bookmark = GALRALIX.Common.Model.Factory.CreateBookmark(node_, cell_, bookmarkData.ShortDescription);
				bookmark.Properties = GALRALIX.Common.Model.Factory.CreateBookmarkProperty(bookmark);

				GALRALIX.Common.BookmarkManager.PopulateBookmarkWithData(bookmarkData, ref bookmark);				
				GALRALIX.Common.Model.Components.Bookmarks.Add(bookmark);
			}

			// Clearing the pending bookmark makes the next dialog open in add mode. Listeners are
			// told only after the model has been updated.
			GALRALIX.Common.BookmarkManager.Bookmark = null;
			GALRALIX.Common.BookmarkManager.OnBookmarkListChanged();
			Close();
		}

		/// <summary>
		/// The form's CancelButton is this button, so Escape takes the same path, and the pending
		/// bookmark is left as it is.
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

	}
}
