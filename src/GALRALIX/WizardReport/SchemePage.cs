/*
 * Shows the report schemes offered by the report manager as a tree and feeds the user's choice
 * back to the manager. The page subscribes to the manager's Opening, Opened, Closed and
 * SelectedSchemeChanged events in its constructor and unsubscribes in Dispose. Opening adds one
 * group node with its scheme children, and Opened finishes the tree or adds a "(None)"
 * placeholder. Selecting a node sets the manager's SelectedScheme, and SelectedSchemeChanged fills
 * the description and enables Next. OnEnterPage opens the manager on first entry and skips the
 * page entirely when the selected scheme is named "XML".
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardReport
{
    public class SchemePage : InteriorPage
    {
        private System.Windows.Forms.GroupBox DescriptionGroupBox;
        private System.Windows.Forms.TreeView SchemesTreeView;
        private System.Windows.Forms.Label DescriptionLabel;
        private System.ComponentModel.IContainer components = null;

        private GALRALIX.OptionsComponents.Options options = null;
        /// <summary>
        /// Set by ManagerOpened and never reset here. It stops OnEnterPage from calling Open again
        /// when the page is entered a second time.
        /// </summary>
        private bool opened = false;

        public SchemePage()
        {
            this.InitializeComponent();

            // This is hooked only after InitializeComponent, because every handler uses the tree,
            // the label or the wizard.
            this.HookToManager();
            this.Icon                       = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
            this.Title                      = Common.ResourceManager.GetString("WizardReport.SchemePage.Title");
            this.Subtitle                   = Common.ResourceManager.GetString("WizardReport.SchemePage.Subtitle");
        }

        /// <summary>
        /// Called from the constructor, so this page follows the manager's open, close and
        /// selection events until it is disposed.
        /// </summary>
        private void HookToManager()
        {
            Common.WizardReportManager.Opened                   += new GALRALIX.WizardReportManager.OpenedEventHandler(ManagerOpened);
            Common.WizardReportManager.Opening                  += new GALRALIX.WizardReportManager.OpeningEventHandler(ManagerOpening);
            Common.WizardReportManager.Closed                   += new GALRALIX.WizardReportManager.ClosedEventHandler(ManagerClosed);
            Common.WizardReportManager.SelectedSchemeChanged    += new GALRALIX.WizardReportManager.SelSchemeChangedEventHandler(ManagerSelectedSchemeChanged);
        }

        /// <summary>
        /// Called from Dispose so the manager stops calling handlers on a page whose controls are
        /// gone.
        /// </summary>
        private void UnhookFromManager()
        {
            Common.WizardReportManager.Opened                   -= new GALRALIX.WizardReportManager.OpenedEventHandler(ManagerOpened);
            Common.WizardReportManager.Opening                  -= new GALRALIX.WizardReportManager.OpeningEventHandler(ManagerOpening);
            Common.WizardReportManager.Closed                   -= new GALRALIX.WizardReportManager.ClosedEventHandler(ManagerClosed);
            Common.WizardReportManager.SelectedSchemeChanged    -= new GALRALIX.WizardReportManager.SelSchemeChangedEventHandler(ManagerSelectedSchemeChanged);
        }

        public GALRALIX.OptionsComponents.Options Options
        {
            get {return this.options;}
            set {this.options = value;}
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.UnhookFromManager();
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.DescriptionGroupBox = new System.Windows.Forms.GroupBox();
            this.DescriptionLabel = new System.Windows.Forms.Label();
            this.SchemesTreeView = new System.Windows.Forms.TreeView();
            this.DescriptionGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // DescriptionGroupBox
            // 
            this.DescriptionGroupBox.Controls.Add(this.DescriptionLabel);
            this.DescriptionGroupBox.Location = new System.Drawing.Point(248, 72);
            this.DescriptionGroupBox.Name = "DescriptionGroupBox";
            this.DescriptionGroupBox.Size = new System.Drawing.Size(232, 232);
            this.DescriptionGroupBox.TabIndex = 2;
            this.DescriptionGroupBox.TabStop = false;
            this.DescriptionGroupBox.Text = Common.ResourceManager.GetString("WizardReport.SchemePage.DescriptionGroupBox.Text");
            // 
            // DescriptionLabel
            // 
            this.DescriptionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DescriptionLabel.Location = new System.Drawing.Point(3, 16);
            this.DescriptionLabel.Name = "DescriptionLabel";
            this.DescriptionLabel.Size = new System.Drawing.Size(226, 213);
            this.DescriptionLabel.TabIndex = 0;
            // 
            // SchemesTreeView
            // 
            this.SchemesTreeView.HideSelection = false;
            this.SchemesTreeView.ImageIndex = -1;
            this.SchemesTreeView.Location = new System.Drawing.Point(8, 77);
            this.SchemesTreeView.Name = "SchemesTreeView";
            this.SchemesTreeView.SelectedImageIndex = -1;
            this.SchemesTreeView.Size = new System.Drawing.Size(232, 227);
            this.SchemesTreeView.TabIndex = 3;
            this.SchemesTreeView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SchemesTreeViewKeyPress);
            this.SchemesTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.SchemesTreeViewAfterSelect);
            // 
            // SchemePage
            // 
            this.Controls.Add(this.SchemesTreeView);
            this.Controls.Add(this.DescriptionGroupBox);
            this.Name = "SchemePage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.DescriptionGroupBox, 0);
            this.Controls.SetChildIndex(this.SchemesTreeView, 0);
            this.DescriptionGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        // event handling 
        public override void OnEnterPage(EventArgs args, int PrevPage)
        {
            base.OnEnterPage (args, PrevPage);

            if(Common.WizardReportManager.SelectedScheme != null)
            {
                // The "XML" scheme skips this page. Arriving from ReportsForm.mode sets the next
                // page to ReportsForm.start; arriving from any other page sets it to mode.
                // NextClick then leaves the page at once.
                if(Common.WizardReportManager.SelectedScheme.Name == "XML")
                {
                    this.NextPage = PrevPage == ReportsForm.mode ? ReportsForm.start : ReportsForm.mode;
                    this.Wizard.NextClick();
                }
            }
            else
            {
                if(!opened) 
                {
                    // Open raises Opening for each group, which builds the nodes, then Opened,
                    // which sets the flag.
                    Common.WizardReportManager.Open(Common.Options.Reports.Path); 
                }
                else
                {
                        // This is only reached when SelectedScheme is null, so the value assigned
                        // here is null.
                        Common.WizardReportManager.SelectedScheme = 
                            Common.WizardReportManager.SelectedScheme;
                }
                this.SchemesTreeView.Focus();
            }
        }

        private void ManagerOpening(string Name, List<GALRALIX.Scheme> Schemes)
        {
            // Group nodes use image 0 and a null Tag; scheme nodes use image 1 and carry their
            // Scheme. This lets the as-cast in AfterSelect tell them apart.
            TreeNode treeNode = SchemesTreeView.Nodes.Add(Name);
            treeNode.ImageIndex = 0;
            treeNode.SelectedImageIndex = 0;
            treeNode.Tag = null;

            foreach (GALRALIX.Scheme scheme in Schemes)
            {
                TreeNode schemeNode = treeNode.Nodes.Add(scheme.Name);
                schemeNode.ImageIndex = 1;
                schemeNode.SelectedImageIndex = 1;
                schemeNode.Tag = scheme;
            }
        }

        private void ManagerClosed()
        {
            // The tree is emptied and Next is disabled, so no stale scheme can be carried forward.
            SchemesTreeView.Nodes.Clear();

            this.Wizard.EnableButton(WizardButtons.Next, false);
        }

        private void ManagerSelectedSchemeChanged(GALRALIX.Scheme Scheme)
        {
            // A null scheme keeps the label text. Because AfterSelect blanks the label before
            // assigning, picking a group node still leaves it empty. Next is enabled exactly when
            // a scheme is set.
            if (Scheme != null)
            {
                DescriptionLabel.Text = Scheme.Description;
            }

            this.Wizard.EnableButton(WizardButtons.Next, Scheme != null);
        }


        private void SchemesTreeViewAfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (e.Node != null)
            {
                DescriptionLabel.Text = String.Empty;
                // A group node or the "(None)" placeholder has a null Tag, so the as-cast gives
                // null and the manager's selection is cleared.
                Common.WizardReportManager.SelectedScheme = e.Node.Tag as GALRALIX.Scheme;
            }
        }

        private void ManagerOpened()
        {
            opened = true;

            // An empty tree means no Opening callback added a group, so a disabled placeholder and
            // a resource message are shown instead.
            if (SchemesTreeView.Nodes.Count > 0)
            {
                SchemesTreeView.Enabled = true;
                SchemesTreeView.ExpandAll();
            }
            else
            {
                TreeNode newNode = SchemesTreeView.Nodes.Add("(None)");
                newNode.Tag = null;

                SchemesTreeView.Enabled = false;

                DescriptionLabel.Text = Common.ResourceManager.GetString("WizardReport.SchemePage.DescriptionLabel.Text");
            }

        }


        private void SchemesTreeViewKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // The codes 13 and 10 are carriage return and line feed, so Enter advances the wizard
            // only under the same condition that enables Next.
            if (e.KeyChar == 13 || e.KeyChar == 10)
            {
                if(Common.WizardReportManager.SelectedScheme != null)
                {
                    this.Wizard.NextClick();
                }
            }
        }

    }
}
