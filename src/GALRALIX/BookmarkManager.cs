/*
 * Moves bookmark details between a plain editable record and the model's bookmark objects, and
 * restores a bookmark's place in the application. BookmarkData carries the strings a dialog edits;
 * GetDataFromBookmark fills it from a bookmark, and PopulateBookmarkWithData writes it back,
 * creating the bookmark property on demand. Setting SelectedBookmark copies it into Bookmark and
 * calls ActivateBookmark. That method finds the bookmarked node in the current model tree by ID
 * and pushes node, value, selection and first property into the shared manager selection.
 */
using System.Collections.Generic;
using System.Text;
using Model.Data;
using System.Windows.Forms;
using Model.Data.Utils;

using Common = GALRALIX.Common;

namespace GALRALIX {
    /// <summary>
    /// Every field starts as an empty string, so a record made with the parameterless constructor
    /// holds no null until a caller assigns one.
    /// </summary>
    public class BookmarkData {
        private string shortDescription = string.Empty;
        private string detailDescription = string.Empty;
        private string fileName = string.Empty;
        private string path = string.Empty;
        private string text = string.Empty;
        private string addedTimestamp = string.Empty;
        private string editedTimestamp = string.Empty;

        public string Path { get { return path; } set { path = value; } }
        public string FileName { get { return fileName; } set { fileName = value; } }
        public string ShortDescription { get { return shortDescription; } set { shortDescription = value; } }
        public string DetailDescription { get { return detailDescription; } set { detailDescription = value; } }
        public string Text { get { return text; } set { text = value; } }
        public string AddedTimestamp { get { return addedTimestamp; } set { addedTimestamp = value; } }
        public string EditedTimestamp { get { return editedTimestamp; } set { editedTimestamp = value; } }

        public BookmarkData() {

        }

        /// <summary>
        /// Sets every field except Path, which keeps its empty default.
        /// </summary>
        public BookmarkData( 
                            string FileName, 
                            string Text, 
                            string ShortDescription, 
                            string DetailDescription,
                            string addedTimestamp,
                            string editedTimestamp) {

            this.fileName          = FileName;
            this.text              = Text;
            this.shortDescription  = ShortDescription;
            this.detailDescription = DetailDescription;
            this.addedTimestamp    = addedTimestamp;
            this.editedTimestamp   = editedTimestamp;
        }
    }

    public class BookmarkManager {
        public delegate void BookmarkListChangedEventHandler();
        public event BookmarkListChangedEventHandler BookmarkListChanged;

        private Model.Data.Bookmark bookmark;
        private Model.Data.Bookmark selectedBookmark;
        /// <summary>
        /// Node passed to the last dialog opening, exposed through BookmarkedNode.
        /// </summary>
        private TreeItem bookmarkedNode;

        public TreeItem BookmarkedNode { get { return this.bookmarkedNode; } }
        public Model.Data.Bookmark Bookmark { get { return this.bookmark; } set { this.bookmark = value; } }
        public Model.Data.Bookmark SelectedBookmark {
            get { return this.selectedBookmark; }
            // A non-null value also replaces Bookmark and jumps to it; null only clears the
            // selection and leaves Bookmark as it was.
            set {
                this.selectedBookmark = value;
                if (this.SelectedBookmark != null) {
                    Bookmark = this.SelectedBookmark;
                    this.ActivateBookmark();
                }
            }
        }

        /// <summary>
        /// Uses the manager's selected node and no cell.
        /// </summary>
        public void OnShowBookmarkDialog(Form parentForm) {            
            this.OnShowBookmarkDialog(parentForm, Common.Manager.SelectedNode, null);
        }
        /// <summary>
        /// Records the node and gives non-empty selected data the encoding that matches the
        /// manager's current encoding. It then shows the bookmark dialog modally over parentForm.
        /// </summary>
        public void OnShowBookmarkDialog(Form parentForm, TreeItem node, Cell cell) {
            bookmarkedNode = node;
            if (!Common.Manager.SelectedData.IsEmpty) {
                Common.Manager.SelectedData.Encoding = GALRALIX.Search.SearchMatcher.GetEncoding(Common.Manager.CurrentEncoding);
            }

            Form dlg = (Form) Manager.GUIFactory.CreateBookmarkDialog(node, cell);
            dlg.ShowDialog(parentForm);
        }
        public void OnBookmarkListChanged() { if (this.BookmarkListChanged != null) this.BookmarkListChanged(); }

        public BookmarkManager() {}


        public void ActivateBookmark() {
            // With no bookmark or no node, the selected value is cleared and nothing else changes.
            if (null == this.bookmark || null == this.bookmark.Node) {
                Common.Manager.SelectedValue = null;
                return;
            }
            
            TreeItem node = null;                        
            TreeItem item = this.bookmark.Node;
            if (item == null) return;

            // The node is looked up again by ID from the current model root. A bookmark whose item
            // isn't in that tree returns here and leaves the selection as it was.
            node = Common.Model.Algorithms.SearchItemByIdAlgorithm.Search(Common.Model.Root, item.ID);            
            if (node == null) return;
            
            Common.Manager.SelectedNode = node;

            // The bookmarked value is selected for a section node, or when its data type isn't
            // binary. A binary-typed value on a non-section node is not assigned.
            if (null != this.bookmark.Value) {
                if (Common.Manager.SelectedNode.Meaning == Meaning.Section) {
                    Common.Manager.SelectedValue = this.bookmark.Value;
                }

                if (!ModelUtils.IsBinaryType(this.bookmark.Value.DataType)) {
                    Common.Manager.SelectedValue = this.bookmark.Value;
                }
            } else if (!(node is Binary)) {
                // A binary node is its own value (the manager selected it with the node), which
                // a bookmark without a value keeps, so the text view shows the marked bytes.
                Common.Manager.SelectedValue = null;
            }

            if (null != Common.Manager.SelectedNode) {
                // Restores the bookmark's saved selection onto the node just selected.
                Common.Manager.SelectedData = this.bookmark.Selection;
            }

            // on base-select try to select base property
            Model.Data.Properties hash = this.bookmark.Properties;
            if (null != hash) {
                // Only the first property key is selected, because the loop breaks after one
                // entry; an empty collection selects nothing.
                foreach (KeyValuePair<PropertyCell, PropertyCell> kvp in hash) {
                    Common.Manager.SelectedProperty = kvp.Key;
                    break;
                }
            }
        }

        /// <summary>
        /// Title becomes the short description. The other fields are copied only when the bookmark
        /// has properties; otherwise data keeps the values it already had.
        /// </summary>
        public void GetDataFromBookmark(Model.Data.Bookmark bookmark, ref BookmarkData data) {
            data.ShortDescription = bookmark.Title;

            BookmarkProperty prop = bookmark.Properties as BookmarkProperty;
            if (bookmark.Properties != null) {
                data.FileName            = prop.FileName;
                data.DetailDescription   = prop.DetailDescription;
                data.Text                = prop.Text;
                data.AddedTimestamp      = prop.AddedTimestamp;
                data.EditedTimestamp     = prop.EditedTimestamp;
            }
        }

        /// <summary>
        /// Writes the dialog record back: the title from the short description, the manager's
        /// current selection if there is one, and each property field. A missing property is first
        /// created through the model factory.
        /// </summary>
        public void PopulateBookmarkWithData(BookmarkData data, ref Model.Data.Bookmark bookmark) {
            bookmark.Title = data.ShortDescription;

            if (Common.Manager.SelectedData != null) {
                bookmark.Selection = Common.Manager.SelectedData;
            }

            // create if not exists
            if (bookmark.Properties == null) {
                bookmark.Properties = Common.Model.Factory.CreateBookmarkProperty(bookmark);
            }

            BookmarkProperty prop = bookmark.Properties as BookmarkProperty;

            // Each field is assigned only when it differs, so unchanged values are never written
            // to the property.
            if (prop.FileName != data.FileName) {
                prop.FileName = data.FileName;
            }
            if (prop.DetailDescription != data.DetailDescription) {
                prop.DetailDescription = data.DetailDescription;
            }            
            if (prop.Text != data.Text) {
                prop.Text = data.Text;
            }                      
            if (prop.AddedTimestamp != data.AddedTimestamp) {
                prop.AddedTimestamp = data.AddedTimestamp;
            }
            if (prop.EditedTimestamp != data.EditedTimestamp) {
                prop.EditedTimestamp = data.EditedTimestamp;
            }            
        }
    }
}
