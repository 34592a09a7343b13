/*
 * Displays a tree node's or pushed value's content in a document dock page, rendering text and
 * HTML through an HTML control and images through an image view control. Requests come from the
 * manager's node selection and from the view-file controller's node and value events, and each is
 * passed to ProcessNode or ProcessValueImage through CrossThreadOperation.Invoke. ProcessNode
 * checks the size, classifies the node, shows the matching viewer, then shows or hides the page
 * and reports menu status. On a model switch the database-closing subscription moves to the
 * current model, and database closing clears the image and hides the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Model.Data;
using Model.Data.Sorter;
using Model.Data.Storage;
using WeifenLuo.WinFormsUI.Docking;

namespace GALRALIX
{
    public class ViewFileTabPage : TabViewPage
    {
        /// <summary>
        /// Size threshold in bytes, 100 × 1024 × 1024, at or above which the user is asked before
        /// the file is loaded.
        /// </summary>
        private const int MAX_FILE_SIZE = 104857600;

        private ContextMenuStrip imageGalleryCtxMenu;
        private ToolStripMenuItem ctxItemExportImage;
        private ToolStripMenuItem ctxItemExportFile;
        private ToolStripMenuItem ctxItemAddBookmark;
        private ToolStripSeparator ctxItemSeparator;
        private ToolStrip toolStrip;
        private ToolStripContainer toolStripContainer;
        /// <summary>
        /// Owns the context menu so it is disposed together with the page.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ImageViewControl imageViewControl_;
        private GALRALIX.Controls.HTMLViewer.HTMLControl htmlControl_;

        public ViewFileTabPage()
        {
            // InitializeResources must run second because it sets text and images on menu items
            // that InitializeComponent creates.
            InitializeComponent();
            InitializeResources();
        }

        /// <summary>
        /// Both viewers are docked to fill the page; which one the user sees is decided later by
        /// toggling their Visible flags.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.imageGalleryCtxMenu = new ContextMenuStrip(this.components);
            this.ctxItemExportImage = new ToolStripMenuItem();
            this.ctxItemSeparator = new ToolStripSeparator();
            this.ctxItemExportFile = new ToolStripMenuItem();
            this.ctxItemAddBookmark = new ToolStripMenuItem();
            this.imageViewControl_ = new ImageViewControl();
            this.toolStrip = new ToolStrip();
            this.toolStripContainer = new ToolStripContainer();
            this.imageGalleryCtxMenu.SuspendLayout();
            this.toolStripContainer.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageGalleryCtxMenu
            // 
            this.imageGalleryCtxMenu.Items.AddRange(new ToolStripItem[] {
                this.ctxItemExportImage,
                this.ctxItemSeparator,
                this.ctxItemExportFile,
                this.ctxItemAddBookmark});
            this.imageGalleryCtxMenu.Name = "imageGalleryCtxMenu";
            this.imageGalleryCtxMenu.Size = new Size(218, 76);
            this.imageGalleryCtxMenu.Opening += new CancelEventHandler(this.imageGalleryCtxMenu_Opening);
            // 
            // ctxItemExportImage
            // 
            this.ctxItemExportImage.Name = "ctxItemExportImage";
            this.ctxItemExportImage.Size = new Size(217, 22);
            this.ctxItemExportImage.Text = "Application.ExportImage";
            this.ctxItemExportImage.Click += new EventHandler(this.ctxItemExportImage_Click);
            // 
            // ctxItemSeparator
            // 
            this.ctxItemSeparator.Name = "ctxItemSeparator";
            this.ctxItemSeparator.Size = new Size(214, 6);
            // 
            // ctxItemExportFile
            // 
            this.ctxItemExportFile.Name = "ctxItemExportFile";
            this.ctxItemExportFile.Size = new Size(217, 22);
            this.ctxItemExportFile.Text = "Application.ExportEntireFile";
            this.ctxItemExportFile.Click += new EventHandler(this.ctxItemExportFile_Click);
            // 
            // ctxItemAddBookmark
            // 
            this.ctxItemAddBookmark.Name = "ctxItemAddBookmark";
            this.ctxItemAddBookmark.Size = new Size(217, 22);
            this.ctxItemAddBookmark.Text = "Application.AddBookmark";
            this.ctxItemAddBookmark.Click += new EventHandler(this.ctxItemAddBookmark_Click);
            // 
            // imageViewControl_
            // 
            this.imageViewControl_.AutoScroll = true;
            this.imageViewControl_.BackColor = SystemColors.ControlLightLight;
            this.imageViewControl_.ContextMenuStrip = this.imageGalleryCtxMenu;
            this.imageViewControl_.Dock = DockStyle.Fill;
            this.imageViewControl_.Image = null;
            this.imageViewControl_.Location = new Point(0, 0);
            this.imageViewControl_.Name = "imageViewControl";
            this.imageViewControl_.Size = new Size(292, 273);
            this.imageViewControl_.TabIndex = 3;
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = DockStyle.None;
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new ToolStripItem[] { });
            this.toolStrip.Location = new Point(3, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.TabIndex = 1;
            // 
            // toolStripContainer
            // 
            this.toolStripContainer.BottomToolStripPanel.Controls.Add(this.toolStrip);
            this.toolStripContainer.ContentPanel.Dock = DockStyle.Fill;
            this.toolStripContainer.Dock = DockStyle.Fill;
            this.toolStripContainer.LeftToolStripPanelVisible = false;
            this.toolStripContainer.Location = new Point(0, 0);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.RightToolStripPanelVisible = false;
            this.toolStripContainer.TabIndex = 0;
            this.toolStripContainer.Text = "toolStripContainer";
            this.toolStripContainer.TopToolStripPanelVisible = false;
            this.toolStripContainer.Visible = true;
            // 
            // htmlControl_
            // 
            this.htmlControl_ = new GALRALIX.Controls.HTMLViewer.HTMLControl();
            this.htmlControl_.Name = "htmlViewer";
            this.htmlControl_.Location = new Point(220, 220);
            this.htmlControl_.Size = new Size(100, 100);
            this.htmlControl_.Dock = DockStyle.Fill;
            this.htmlControl_.Visible = true;
            // 
            // ViewFileTabPage
            // 
            this.AutoScaleBaseSize = new Size(5, 13);
            this.ClientSize = new Size(404, 340);
            this.DockAreas = DockAreas.Document;
            this.Name = "ViewFileTabPage";
            this.TabText = Common.ResourceManager.GetString("ViewFileTabPage.Viewer.Caption");
            this.Controls.Add(this.htmlControl_);
            this.Controls.Add(this.imageViewControl_);
            this.Controls.Add(this.toolStripContainer);
            this.imageGalleryCtxMenu.ResumeLayout(false);
            this.toolStripContainer.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Replaces the placeholder key strings set in InitializeComponent with localized text and
        /// adds the icons.
        /// </summary>
        private void InitializeResources()
        {
            ctxItemExportImage.Text = Common.ResourceManager.GetString("Application.ExportImage");
            ctxItemExportFile.Text = Common.ResourceManager.GetString("Application.ExportEntireFile");
            ctxItemAddBookmark.Text = Common.ResourceManager.GetString("Application.AddBookmark");
            Icon = Common.ResourceManager.GetIcon("DockablePanels.images.ico");
            ctxItemExportImage.Image = Common.ResourceManager.GetImage("MainMenu.Export.ico");
            ctxItemAddBookmark.Image = Common.ResourceManager.GetImage("MainMenu.Bookmark_add.ico");
        }

        protected override void HookToManager()
        {
            // The handlers registered here must match the removals in UnhookFromManager one for
            // one, or events keep reaching a detached page.
            Common.ViewFileController.ViewFileAsNode += ViewFileController_ViewFileAsNode;
            Common.ViewFileController.ViewFileAsValue += ViewFileController_ViewFileAsValue;
            Common.ModelPool.ModelSwitched += Common_ModelSwitched;
            base.HookToManager();
        }

        /// <summary>
        /// Unhooks before hooking so the DatabaseClosing handler is attached once, to the current
        /// Common.Model; removing a handler that was never added has no effect.
        /// </summary>
        private void Common_ModelSwitched(IStorageModel model)
        {
            UnhookFromModel();
            HookToModel();
        }

        protected override void UnhookFromManager()
        {
            Common.ViewFileController.ViewFileAsNode -= ViewFileController_ViewFileAsNode;
            Common.ViewFileController.ViewFileAsValue -= ViewFileController_ViewFileAsValue;
            Common.ModelPool.ModelSwitched -= Common_ModelSwitched;
            // Also drops the model subscription so a closed page gets no DatabaseClosing
            // callbacks.
            UnhookFromModel();
            base.UnhookFromManager();
        }

        private void HookToModel()
        {
            Common.Model.DatabaseClosing += Model_DatabaseClosing;
        }

        private void CleanRegistry()
        {
            string keyName = "SCC";
            try
            {
                RegistryKey software = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
                if (software != null && software.OpenSubKey(keyName) != null)
                {
                    software.DeleteSubKeyTree(keyName);
                }
            }
            catch
            {
                Foundation.Diagnostics.Tracer.WriteLine("Exception in ViewFileTabPage.CleanRegistry.");
            }
        }

        private void UnhookFromModel()
        {
            Common.Model.DatabaseClosing -= Model_DatabaseClosing;
        }

        /// <summary>
        /// Reads the whole binary stream into a buffer, decodes it as UTF-8 and hands it to the
        /// HTML control; returns false for a null, non-Binary or empty node, or when reading fails.
        /// </summary>
        private bool ShowHTML(TreeItem node)
        {
            if (node == null)
            {
                return false;
            }

            Binary binary = node as Binary;
            if (binary == null)
            {
                return false;
            }

            Stream stream = Stream.Null;
            try
            {
                stream = binary.ToStream();
                if (stream.Length == 0)
                {
                    return false;
                }
                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, (int)stream.Length);
                string html = Encoding.UTF8.GetString(buffer);
                htmlControl_.SetHTML(html);
            }
            catch (Exception ex)
            {
                Foundation.Diagnostics.Tracer.WriteLine("Error. Can't Show HTML. Exception: " + ex.Message);
                return false;
            }
            finally
            {
                // The stream starts as Stream.Null so this check skips closing when ToStream was
                // never reached or threw.
                if (stream != Stream.Null)
                {
                    stream.Close();
                }
            }

            // Viewers are switched only after the HTML was set successfully; every earlier return
            // leaves visibility unchanged.
            imageViewControl_.Visible = false;
            htmlControl_.Visible = true;
            return true;
        }

        /// <summary>
        /// Rejects nodes that are neither File nor Binary before handing them to ProcessValueImage.
        /// </summary>
        private bool ShowImage(TreeItem node)
        {
            if (node == null)
            {
                return false;
            }
            if (node.Meaning != Meaning.File && node.Meaning != Meaning.Binary)
            {
                return false;
            }
            return ProcessValueImage(node);
        }

        /// <summary>
        /// Copies the data into a memory stream before decoding, while the source stream is closed
        /// by the caller's finally block once this returns.
        /// </summary>
        private bool ShowImage(Stream stream)
        {
            try
            {
                if (stream.Length == 0)
                {
                    return false;
                }
                MemoryStream memory = new MemoryStream();
                Utils.Utils.Copy(stream, memory);
                Image image = Foundation.Drawing.ImageFromStream(memory);
                // Images that fail the animation check are rejected and the previous image stays
                // in the viewer.
                if (!Foundation.Drawing.IsNotFailedAnimationImage(image))
                {
                    return false;
                }
                imageViewControl_.Image = image;
            }
            catch (Exception ex)
            {
                Foundation.Diagnostics.Tracer.WriteLine("Error. Can't show image. Exception: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks the sorter manager first; only when it has no answer does it read the stream and
        /// run the magic-byte detector, taking the first match.
        /// </summary>
        private CategoryType GetDocumentType(TreeItem node)
        {
            if (node == null)
            {
                return CategoryType.Unknown;
            }
            if (node.Meaning != Meaning.File && node.Meaning != Meaning.Binary)
            {
                return CategoryType.Unknown;
            }

            Binary binary = node as Binary;
            if (binary == null)
            {
                return CategoryType.Unknown;
            }

            DetectInfo info = Common.SorterManager.GetNodeType(node);
            if (info != null)
            {
                return info.CategoryID;
            }

            Stream stream = null;
            try
            {
                stream = binary.ToStream();
                Detectors.MagicDetector detector = new Detectors.MagicDetector();
                List<DetectInfo> detected = detector.Check(stream);
                // An empty result list throws on indexing and lands in the catch, so the type
                // becomes Unknown.
                return detected[0].CategoryID;
            }
            catch (Exception)
            {
                return CategoryType.Unknown;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        private void ViewFileController_ViewFileAsNode(TreeItem node)
        {
            // The node is processed inside CrossThreadOperation.Invoke, as in every external event
            // handler on this page.
            CrossThreadOperation.Invoke(this, new CrossThreadOperation.Func(() =>
            {
                ProcessNode(node);
            }));
        }

        private void ViewFileController_ViewFileAsValue(AbstractItemModel value, CategoryType type)
        {
            CrossThreadOperation.Invoke(this, new CrossThreadOperation.Func(() =>
            {
                // Values arriving with any category other than Image or All are ignored.
                if (type == CategoryType.Image || type == CategoryType.All)
                {
                    ProcessValueImage(value);
                }
            }));
        }

        /// <summary>
        /// Returns true for non-Binary nodes and when the size can't be read, so only an explicit
        /// Cancel on a large file stops the display.
        /// </summary>
        private bool CheckFileSizeFits(TreeItem node)
        {
            Binary binary = node as Binary;
            if (binary == null)
            {
                return true;
            }

            Stream stream = null;
            try
            {
                stream = binary.ToStream();
                if (stream.Length >= MAX_FILE_SIZE)
                {
                    DialogResult result = MessageBox.Show("File is too big - it may take long time to show it. Do you want to continue?",
                        "Confirmation", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (result == DialogResult.Cancel)
                    {
                        // On Cancel the page is hidden and ProcessNode returns without changing
                        // menu status.
                        Hide();
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Foundation.Diagnostics.Tracer.WriteLine("Error. Can't Open File. Exception: " + ex.Message);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Nodes that are null, or for which MapViewManager.CanView is true, are not shown here and
        /// the page hides instead.
        /// </summary>
        private void ProcessNode(TreeItem node)
        {
            if (node == null || Common.MapViewManager.CanView(node))
            {
                OnMenuStatusChanged(false);
                Hide();
                return;
            }

            bool shown = false;
            if (!CheckFileSizeFits(node))
            {
                return;
            }

            switch (GetDocumentType(node))
            {
                // Plain text is also rendered through the HTML control, decoded as UTF-8.
                case CategoryType.Text:
                case CategoryType.Html:
                    shown = ShowHTML(node);
                    htmlControl_.Visible = true;
                    imageViewControl_.Visible = false;
                    break;
                case CategoryType.Image:
                    shown = ShowImage(node);
                    htmlControl_.Visible = false;
                    imageViewControl_.Visible = true;
                    break;
                // Unknown and other categories hide both viewers, and since shown stays false the
                // page is hidden below.
                default:
                    htmlControl_.Visible = false;
                    imageViewControl_.Visible = false;
                    break;
            }

            if (shown)
            {
                OnMenuStatusChanged(true);
                // A page the user hid explicitly (IsCustomHidden) stays hidden even when content
                // loads.
                if (!IsCustomHidden && !Visible)
                {
                    Show(Common.Manager.DockPanel, DockState.Document);
                }
            }
            else
            {
                OnMenuStatusChanged(false);
                Hide();
            }
        }

        /// <summary>
        /// Sets the viewer, menu status and page visibility whatever ShowImage returns; ProcessNode
        /// relies on the returned flag to hide the page again, while the value event handler
        /// discards it.
        /// </summary>
        private bool ProcessValueImage(AbstractItemModel val)
        {
            if (val == null)
            {
                OnMenuStatusChanged(false);
                Hide();
                return false;
            }

            bool shown = false;
            Stream stream = null;
            try
            {
                Binary binary = val as Binary;
                stream = binary.ToStream();
                shown = ShowImage(stream);
                htmlControl_.Visible = false;
                imageViewControl_.Visible = true;
                OnMenuStatusChanged(true);
                if (!IsCustomHidden && !Visible)
                {
                    Show(Common.Manager.DockPanel, DockState.Document);
                }
            }
            catch (Exception ex)
            {
                Foundation.Diagnostics.Tracer.WriteLine("Error. Can't show image. Exception: " + ex.Message);
                OnMenuStatusChanged(false);
                Hide();
                return false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return shown;
        }

        protected override void Manager_SelectedNodeChanged(object sender, EventArgs args)
        {
            CrossThreadOperation.Invoke(this, new CrossThreadOperation.Func(() =>
            {
                // Reads SelectedNode at run time inside the invoked delegate, then the base
                // handler runs.
                ProcessNode(Common.Manager.SelectedNode);
            }));
            base.Manager_SelectedNodeChanged(sender, args);
        }

        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            Common.Manager.OnHideBookmarksButtons();
        }

        private void Model_DatabaseClosing()
        {
            CrossThreadOperation.Invoke(this, new CrossThreadOperation.Func(() =>
            {
                // Drops the displayed image so nothing from the closing database stays in view.
                imageViewControl_.Image = null;
                toolStripContainer.Visible = false;
                OnMenuStatusChanged(false);
                Hide();
            }));
        }

        /// <summary>
        /// Re-encodes the current image in its original RawFormat and exports it named after the
        /// selected node's text.
        /// </summary>
        private void ctxItemExportImage_Click(object sender, EventArgs e)
        {
            Image image = imageViewControl_.Image;
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, image.RawFormat);
                Common.Manager.ExportData(stream, DataType.Image, Common.Manager.SelectedNode.ToString());
                stream.Close();
            }
        }

        private void ctxItemExportFile_Click(object sender, EventArgs e)
        {
            Common.Manager.ExportSelectedNode();
        }

        private void ctxItemAddBookmark_Click(object sender, EventArgs e)
        {
            // Resets BookmarkManager.Bookmark to null before raising the bookmark dialog for this
            // page.
            Common.BookmarkManager.Bookmark = null;
            Common.BookmarkManager.OnShowBookmarkDialog(this);
        }

        /// <summary>
        /// Export of the image is always enabled and whole-file export always disabled here; adding
        /// bookmarks is disabled only when the model is read-only.
        /// </summary>
        private void imageGalleryCtxMenu_Opening(object sender, CancelEventArgs e)
        {
            ctxItemExportImage.Enabled = true;
            ctxItemExportFile.Enabled = false;
            if (Common.Model.ReadOnlyMode)
            {
                ctxItemAddBookmark.Enabled = false;
                return;
            }
            ctxItemAddBookmark.Enabled = true;
        }
    }
}
