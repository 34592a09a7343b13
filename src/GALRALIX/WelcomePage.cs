/*
 * A dockable start page shown only in the document area, hidden rather than closed when the user
 * closes it. The constructor first builds the control tree, then loads images and localized text
 * from Common.ResourceManager. When the page is first shown, it loads an optional getting-started
 * HTML page into an embedded browser and fills the recent-case list from Common.Settings. Each
 * link label and its icon picture box share one handler, which forwards to
 * Common.MainLogic.FileCommands and traces and displays any exception. The public Change*Enabled
 * methods let other code enable or disable those entry points, and the checkbox writes its state
 * back to the saved options.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using WeifenLuo.WinFormsUI.Docking;

////////////////////////////////////////////////////////////////////////////////

namespace GALRALIX
{
    ////////////////////////////////////////////////////////////////////////////////

    public class WelcomePage : DockContent
    {
        /// <summary>
        /// Full paths of the recent cases, kept parallel to listBoxRecentCases, which shows only
        /// file names; both are appended together in WelcomePage_Shown, so list box index i always
        /// maps to entry i here.
        /// </summary>
        private List<string> recentCaseList = new List<string>();

        public WelcomePage()
        {
            // Must run first, because every control assigned below is created inside
            // InitializeComponent and is null until then.
            InitializeComponent();
            Icon = Common.ResourceManager.GetIcon("DeviceSeizure.App.ico");
            panelWelcome.BackgroundImage = Common.ResourceManager.GetImage("WelcomePage.WelcomeMan.bmp");
            pictureBoxWelcomeSizable.Image = Common.ResourceManager.GetImage("WelcomePage.welcomegradient.bmp");

            // The recent, action and big boxes share the same edge and corner bitmaps, each laid
            // into a 3x3 table with 11 px side columns, a 23 px top row and a 15 px bottom row.
            pictureBoxRecentLeft.Image = Common.ResourceManager.GetImage("WelcomePage.sqaresideleft.bmp");
            pictureBoxRecentRight.Image = Common.ResourceManager.GetImage("WelcomePage.sqaresideright.bmp");
            panelRecentTop.BackgroundImage = Common.ResourceManager.GetImage("WelcomePage.sqaretopside.bmp");
            pictureBoxRecentBottom.Image = Common.ResourceManager.GetImage("WelcomePage.sqarebottomside.bmp");
            pictureBoxRecentBottomLeft.Image = Common.ResourceManager.GetImage("WelcomePage.sqarebottomleft.bmp");
            pictureBoxRecentBottomRight.Image = Common.ResourceManager.GetImage("WelcomePage.sqarebottomright.bmp");
            pictureBoxRecentTopLeft.Image = Common.ResourceManager.GetImage("WelcomePage.sqaretopleft.bmp");
            pictureBoxRecentTopRight.Image = Common.ResourceManager.GetImage("WelcomePage.sqaretopright.bmp");

            panelActionLeft.BackgroundImage = Common.ResourceManager.GetImage("WelcomePage.sqaresideleft.bmp");
            panelActionRight.BackgroundImage = Common.ResourceManager.GetImage("WelcomePage.sqaresideright.bmp");
            panelActionTop.BackgroundImage = Common.ResourceManager.GetImage("WelcomePage.sqaretopside.bmp");
            pictureBoxActionBottom.Image = Common.ResourceManager.GetImage("WelcomePage.sqarebottomside.bmp");
            pictureBoxActionBottomLeft.Image = Common.ResourceManager.GetImage("WelcomePage.sqarebottomleft.bmp");
            pictureBoxActionBottomRight.Image = Common.ResourceManager.GetImage("WelcomePage.sqarebottomright.bmp");
            pictureBoxActionTopLeft.Image = Common.ResourceManager.GetImage("WelcomePage.sqaretopleft.bmp");
            pictureBoxActionTopRight.Image = Common.ResourceManager.GetImage("WelcomePage.sqaretopright.bmp");

            panelBigLeft.BackgroundImage = Common.ResourceManager.GetImage("WelcomePage.sqaresideleft.bmp");
            panelBigRight.BackgroundImage = Common.ResourceManager.GetImage("WelcomePage.sqaresideright.bmp");
            panelBigTop.BackgroundImage = Common.ResourceManager.GetImage("WelcomePage.sqaretopside.bmp");
            panelBigBottom.BackgroundImage = Common.ResourceManager.GetImage("WelcomePage.sqarebottomside.bmp");
            pictureBoxBigBottomLeft.Image = Common.ResourceManager.GetImage("WelcomePage.sqarebottomleft.bmp");
            pictureBoxBigBottomRight.Image = Common.ResourceManager.GetImage("WelcomePage.sqarebottomright.bmp");
            pictureBoxBigTopLeft.Image = Common.ResourceManager.GetImage("WelcomePage.sqaretopleft.bmp");
            pictureBoxBigTopRight.Image = Common.ResourceManager.GetImage("WelcomePage.sqaretopright.bmp");

            newCasePictureBox.Image = Common.ResourceManager.GetImage("ToolbarXP.New.ico");
            openCasePictureBox.Image = Common.ResourceManager.GetImage("ToolbarXP.Open.ico");
            optionsPictureBox.Image = Common.ResourceManager.GetImage("ToolbarXP.Options.ico");

            // Replaces the placeholder texts set in InitializeComponent with localized strings.
            TabText = Common.ResourceManager.GetString("WelcomePage.Header");
            labelGettingStarted.Text = Common.ResourceManager.GetString("WelcomePage.labelGettingStarted.Text");
            labelRecentCases.Text = Common.ResourceManager.GetString("WelcomePage.labelRecentCases.Text");
            labelStart.Text = Common.ResourceManager.GetString("WelcomePage.labelStart.Text");
            linkLabelNew.Text = Common.ResourceManager.GetString("WelcomePage.linkLabelNew.Text");
            linkLabelOpenCase.Text = Common.ResourceManager.GetString("WelcomePage.linkLabelOpenCase.Text");
            linkLabelOptions.Text = Common.ResourceManager.GetString("WelcomePage.linkLabelOptions.Text");
            checkBoxDoNotShow.Text = Common.ResourceManager.GetString("WelcomePage.checkBoxDoNotShow.Text");
            // The CheckedChanged handler is already attached at this point, so when the stored
            // option is true this assignment raises it and the options are saved once during
            // construction.
            checkBoxDoNotShow.Checked = Common.Options.DoNotShowWelcomePage;
        }

        /// <summary>
        /// Runs when the page is first displayed, after construction, so both the help page and the
        /// recent list are filled only at that point.
        /// </summary>
        private void WelcomePage_Shown(object sender, EventArgs e)
        {
            ////////////////////////////////////////////////////////////////////////////////
            // Help start page
            //
            string file = Path.GetDirectoryName(Application.ExecutablePath) + @"\Help\gettingstarted.htm";
            // The help page is looked up in a Help folder next to the executable; without it, the
            // big box's inner table stays empty.
            bool bHelpExists = System.IO.File.Exists(file);
            if (bHelpExists)
            {
                helpPage.Navigate(file);
            }
            ////////////////////////////////////////////////////////////////////////////////
            if (bHelpExists)
            {
                // helpPage is created in InitializeComponent but is not placed in any container
                // there; it becomes visible only through this Add.
                tableLayoutPanel6.Controls.Add(helpPage);
            }
            //
            ////////////////////////////////////////////////////////////////////////////////
            // Load Recent list
            //
            if (Common.Settings.RecentFilesList != null)
            {
                // A null RecentFilesList leaves the list empty; each entry's value is treated as a
                // full path.
                foreach (Add add in Common.Settings.RecentFilesList)
                {
                    string name = Path.GetFileName(add.value);
                    listBoxRecentCases.Items.Add(name);
                    recentCaseList.Add(add.value);
                }
            }
        }

        /// <summary>
        /// Lets the content grow with the window but never shrink below panelContainer's 640x455
        /// minimum, so smaller windows scroll instead.
        /// </summary>
        private void WelcomePage_Resize(object sender, EventArgs e)
        {
            // Either dimension being larger is enough. For a 700x400 client, the width exceeds
            // 640, so the container is resized, but its minimum size keeps it at 700x455, and the
            // 55 px excess height is reached by scrolling.
            if ((ClientSize.Width > panelContainer.MinimumSize.Width) ||
                (ClientSize.Height > panelContainer.MinimumSize.Height))
            {
                // AutoScroll is switched off during the resize and back on afterwards, so the
                // scroll area is computed against the new container size.
                AutoScroll = false;
                panelContainer.Size = new Size(ClientSize.Width, ClientSize.Height);
                AutoScroll = true;
            }
        }

        /// <summary>
        /// Opens the case chosen in the recent list by mapping the selected row back to its full
        /// path.
        /// </summary>
        private void listBoxRecentCases_SelectedValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                string file = recentCaseList[listBoxRecentCases.SelectedIndex];
                FileInfo fileInfo = new FileInfo(file);
                // A missing file only shows a stop message and returns; the entry stays in the
                // list.
                if (!fileInfo.Exists)
                {
                    MessageBox.Show(
                        Common.ResourceManager.GetString("Application.FileNotExist"),
                        Common.ResourceManager.GetString("Application.Name.Full"),
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
                Common.MainLogic.FileCommands.OpenFile(file);
            }
            catch (System.Exception error)
            {
                // Any failure while opening is written to the trace with its stack, then shown to
                // the user as a warning.
                Trace.WriteLine(" $Exception: " + error.Message + System.Environment.NewLine + error.StackTrace);
                MessageBox.Show(error.Message,
                    Common.ResourceManager.GetString("Application.Name.Full"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// The icon picture boxes reuse the link handlers, which only accept a plain EventArgs, so
        /// mouse and link clicks take the same path.
        /// </summary>
        private void newCasePictureBox_MouseClick(object sender, EventArgs e)
        {
            linkLabelNew_LinkClicked(sender, e);
        }

        private void optionsPictureBox_MouseClick(object sender, EventArgs e)
        {
            linkLabelOptions_LinkClicked(sender, e);
        }
        private void openCasePictureBox_MouseClick(object sender, EventArgs e)
        {
            linkLabelOpenCase_LinkClicked(sender, e);
        }

        /// <summary>
        /// Starts a new case; errors are traced and shown the same way as in the other action
        /// handlers.
        /// </summary>
        private void linkLabelNew_LinkClicked(object sender, EventArgs e)
        {
            try
            {
                Common.MainLogic.FileCommands.New();
            }
            catch (System.Exception error)
            {
                Trace.WriteLine(" $Exception: " + error.Message + System.Environment.NewLine + error.StackTrace);
                MessageBox.Show(error.Message,
                    Common.ResourceManager.GetString("Application.Name.Full"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void linkLabelOptions_LinkClicked(object sender, EventArgs e)
        {
            try
            {
                // The Options command receives the form that hosts this dock content.
                Common.MainLogic.FileCommands.Options(ParentForm);
            }
            catch (System.Exception error)
            {
                Trace.WriteLine(" $Exception: " + error.Message + System.Environment.NewLine + error.StackTrace);
                MessageBox.Show(error.Message,
                    Common.ResourceManager.GetString("Application.Name.Full"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void linkLabelOpenCase_LinkClicked(object sender, EventArgs e)
        {
            try
            {
                Common.MainLogic.FileCommands.Open();
            }
            catch (System.Exception error)
            {
                Trace.WriteLine(" $Exception: " + error.Message + System.Environment.NewLine + error.StackTrace);
                MessageBox.Show(error.Message,
                    Common.ResourceManager.GetString("Application.Name.Full"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Persists the "do not show" choice as soon as it changes.
        /// </summary>
        private void checkBoxDoNotShow_CheckedChanged(object sender, EventArgs e)
        {
            Common.Options.DoNotShowWelcomePage = checkBoxDoNotShow.Checked;
            // Common.Options is replaced by a new Options built from the updated instance, and
            // that new instance is the one saved.
            Common.Options = new OptionsComponents.Options(Common.Options);
            Common.Options.Save();
        }

        public void ChangeNewEnabled(bool value)
        {
            linkLabelNew.Enabled = value;
            newCasePictureBox.Enabled = value;
        }

        public void ChangeOpenEnabled(bool value)
        {
            linkLabelOpenCase.Enabled = value;
            openCasePictureBox.Enabled = value;
        }

        /// <summary>
        /// Only the list box is toggled; the recent box has no picture-box shortcut.
        /// </summary>
        public void ChangeRecentEnabled(bool value)
        {
            listBoxRecentCases.Enabled = value;
        }

        public void ChangeOptionsEnabled(bool value)
        {
            linkLabelOptions.Enabled = value;
            optionsPictureBox.Enabled = value;
        }

        /// <summary>
        /// Enables or disables all four entry points together, in the same way as the four separate
        /// methods.
        /// </summary>
        public void ChangeButtonsEnebled(bool value)
        {
            ChangeNewEnabled(value);
            ChangeOpenEnabled(value);
            ChangeOptionsEnabled(value);
            ChangeRecentEnabled(value);
        }

        /// <summary>
        /// Assigned nowhere in this class, so it stays null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.PictureBox pictureBoxWelcomeSizable;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.PictureBox pictureBoxActionTopRight;
        private System.Windows.Forms.PictureBox pictureBoxActionTopLeft;
        private System.Windows.Forms.PictureBox pictureBoxBigTopLeft;
        private System.Windows.Forms.PictureBox pictureBoxBigTopRight;
        private System.Windows.Forms.PictureBox pictureBoxActionBottomLeft;
        private System.Windows.Forms.PictureBox pictureBoxActionBottom;
        private System.Windows.Forms.PictureBox pictureBoxActionBottomRight;
        private System.Windows.Forms.PictureBox pictureBoxBigBottomLeft;
        private System.Windows.Forms.PictureBox pictureBoxBigBottomRight;
        private System.Windows.Forms.Panel panelActionTop;
        private System.Windows.Forms.Panel panelBigTop;
        private System.Windows.Forms.Label labelGettingStarted;
        private System.Windows.Forms.Label labelStart;
        /// <summary>
        /// Holds the banner bitmap as its background, in the fixed 630 px left column of the top
        /// table.
        /// </summary>
        private System.Windows.Forms.Panel panelWelcome;
        private System.Windows.Forms.CheckBox checkBoxDoNotShow;
        private System.Windows.Forms.Panel panelBigRight;
        private System.Windows.Forms.Panel panelBigBottom;
        private System.Windows.Forms.Panel panelBigLeft;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        /// <summary>
        /// Inner cell of the big box and the only container the help browser is ever added to.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        private System.Windows.Forms.Panel panelActionLeft;
        private System.Windows.Forms.Panel panelActionRight;
        /// <summary>
        /// Parent of everything; its 640x455 minimum is the 155 px banner plus the 300 px minimum
        /// of the content table.
        /// </summary>
        private System.Windows.Forms.Panel panelContainer;
        private System.Windows.Forms.WebBrowser helpPage;
        private System.Windows.Forms.PictureBox newCasePictureBox;
        private System.Windows.Forms.PictureBox openCasePictureBox;
        private System.Windows.Forms.PictureBox optionsPictureBox;
        private System.Windows.Forms.LinkLabel linkLabelNew;
        private System.Windows.Forms.LinkLabel linkLabelOpenCase;
        private System.Windows.Forms.LinkLabel linkLabelOptions;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel7;
        private System.Windows.Forms.ListBox listBoxRecentCases;
        private System.Windows.Forms.PictureBox pictureBoxRecentTopLeft;
        private System.Windows.Forms.PictureBox pictureBoxRecentLeft;
        private System.Windows.Forms.PictureBox pictureBoxRecentBottomLeft;
        private System.Windows.Forms.PictureBox pictureBoxRecentTopRight;
        private System.Windows.Forms.PictureBox pictureBoxRecentRight;
        private System.Windows.Forms.PictureBox pictureBoxRecentBottomRight;
        private System.Windows.Forms.PictureBox pictureBoxRecentBottom;
        private System.Windows.Forms.Panel panelRecentTop;
        private System.Windows.Forms.Label labelRecentCases;

        /// <summary>
        /// Builds the layout: panelContainer stacks a 155 px banner table on top of a content
        /// table. The banner has a fixed welcome image plus a stretched gradient. The content table
        /// has a 200 px left column with the action box on top and the 135 px recent box at the
        /// bottom, and a right column where the big help box spans all three rows.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBoxWelcomeSizable = new System.Windows.Forms.PictureBox();
            this.panelWelcome = new System.Windows.Forms.Panel();
            this.checkBoxDoNotShow = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            this.listBoxRecentCases = new System.Windows.Forms.ListBox();
            this.pictureBoxRecentTopLeft = new System.Windows.Forms.PictureBox();
            this.pictureBoxRecentLeft = new System.Windows.Forms.PictureBox();
            this.pictureBoxRecentBottomLeft = new System.Windows.Forms.PictureBox();
            this.pictureBoxRecentTopRight = new System.Windows.Forms.PictureBox();
            this.pictureBoxRecentRight = new System.Windows.Forms.PictureBox();
            this.pictureBoxRecentBottomRight = new System.Windows.Forms.PictureBox();
            this.pictureBoxRecentBottom = new System.Windows.Forms.PictureBox();
            this.panelRecentTop = new System.Windows.Forms.Panel();
            this.labelRecentCases = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.panelActionLeft = new System.Windows.Forms.Panel();
            this.pictureBoxActionTopRight = new System.Windows.Forms.PictureBox();
            this.pictureBoxActionTopLeft = new System.Windows.Forms.PictureBox();
            this.pictureBoxActionBottomLeft = new System.Windows.Forms.PictureBox();
            this.pictureBoxActionBottom = new System.Windows.Forms.PictureBox();
            this.pictureBoxActionBottomRight = new System.Windows.Forms.PictureBox();
            this.panelActionTop = new System.Windows.Forms.Panel();
            this.labelStart = new System.Windows.Forms.Label();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.linkLabelNew = new System.Windows.Forms.LinkLabel();
            this.linkLabelOpenCase = new System.Windows.Forms.LinkLabel();
            this.linkLabelOptions = new System.Windows.Forms.LinkLabel();
            this.newCasePictureBox = new System.Windows.Forms.PictureBox();
            this.openCasePictureBox = new System.Windows.Forms.PictureBox();
            this.optionsPictureBox = new System.Windows.Forms.PictureBox();
            this.panelActionRight = new System.Windows.Forms.Panel();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBoxBigTopLeft = new System.Windows.Forms.PictureBox();
            this.pictureBoxBigTopRight = new System.Windows.Forms.PictureBox();
            this.pictureBoxBigBottomLeft = new System.Windows.Forms.PictureBox();
            this.pictureBoxBigBottomRight = new System.Windows.Forms.PictureBox();
            this.panelBigTop = new System.Windows.Forms.Panel();
            this.labelGettingStarted = new System.Windows.Forms.Label();
            this.panelBigRight = new System.Windows.Forms.Panel();
            this.panelBigBottom = new System.Windows.Forms.Panel();
            this.panelBigLeft = new System.Windows.Forms.Panel();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.panelContainer = new System.Windows.Forms.Panel();
            this.helpPage = new System.Windows.Forms.WebBrowser();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWelcomeSizable)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecentTopLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecentLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecentBottomLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecentTopRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecentRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecentBottomRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecentBottom)).BeginInit();
            this.panelRecentTop.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxActionTopRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxActionTopLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxActionBottomLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxActionBottom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxActionBottomRight)).BeginInit();
            this.panelActionTop.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.newCasePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.openCasePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.optionsPictureBox)).BeginInit();
            this.tableLayoutPanel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBigTopLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBigTopRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBigBottomLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBigBottomRight)).BeginInit();
            this.panelBigTop.SuspendLayout();
            this.panelContainer.SuspendLayout();
            this.SuspendLayout();
            //
            // tableLayoutPanel1
            //
            this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Window;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 630F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.pictureBoxWelcomeSizable, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.panelWelcome, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.MinimumSize = new System.Drawing.Size(640, 155);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 155F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(667, 155);
            this.tableLayoutPanel1.TabIndex = 0;
            //
            // pictureBoxWelcomeSizable
            //
            this.pictureBoxWelcomeSizable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxWelcomeSizable.Location = new System.Drawing.Point(630, 0);
            this.pictureBoxWelcomeSizable.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxWelcomeSizable.Name = "pictureBoxWelcomeSizable";
            this.pictureBoxWelcomeSizable.Size = new System.Drawing.Size(37, 155);
            this.pictureBoxWelcomeSizable.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxWelcomeSizable.TabIndex = 4;
            this.pictureBoxWelcomeSizable.TabStop = false;
            //
            // panelWelcome
            //
            this.panelWelcome.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelWelcome.Location = new System.Drawing.Point(0, 0);
            this.panelWelcome.Margin = new System.Windows.Forms.Padding(0);
            this.panelWelcome.Name = "panelWelcome";
            this.panelWelcome.Size = new System.Drawing.Size(630, 155);
            this.panelWelcome.TabIndex = 5;
            //
            // checkBoxDoNotShow
            //
            this.checkBoxDoNotShow.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.checkBoxDoNotShow.BackColor = System.Drawing.Color.White;
            this.checkBoxDoNotShow.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.tableLayoutPanel5.SetColumnSpan(this.checkBoxDoNotShow, 2);
            this.checkBoxDoNotShow.Location = new System.Drawing.Point(3, 154);
            this.checkBoxDoNotShow.Name = "checkBoxDoNotShow";
            this.checkBoxDoNotShow.Size = new System.Drawing.Size(172, 31);
            this.checkBoxDoNotShow.TabIndex = 0;
            this.checkBoxDoNotShow.Text = "Do not show this page in future";
            this.checkBoxDoNotShow.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.checkBoxDoNotShow.UseVisualStyleBackColor = false;
            this.checkBoxDoNotShow.CheckedChanged += new System.EventHandler(this.checkBoxDoNotShow_CheckedChanged);
            //
            // tableLayoutPanel2
            //
            this.tableLayoutPanel2.BackColor = System.Drawing.SystemColors.Window;
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel7, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel4, 2, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 155);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.MinimumSize = new System.Drawing.Size(640, 300);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 135F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(667, 366);
            this.tableLayoutPanel2.TabIndex = 1;
            //
            // tableLayoutPanel7
            //
            this.tableLayoutPanel7.ColumnCount = 3;
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 11F));
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 11F));
            this.tableLayoutPanel7.Controls.Add(this.listBoxRecentCases, 1, 1);
            this.tableLayoutPanel7.Controls.Add(this.pictureBoxRecentTopLeft, 0, 0);
            this.tableLayoutPanel7.Controls.Add(this.pictureBoxRecentLeft, 0, 1);
            this.tableLayoutPanel7.Controls.Add(this.pictureBoxRecentBottomLeft, 0, 2);
            this.tableLayoutPanel7.Controls.Add(this.pictureBoxRecentTopRight, 2, 0);
            this.tableLayoutPanel7.Controls.Add(this.pictureBoxRecentRight, 2, 1);
            this.tableLayoutPanel7.Controls.Add(this.pictureBoxRecentBottomRight, 2, 2);
            this.tableLayoutPanel7.Controls.Add(this.pictureBoxRecentBottom, 1, 2);
            this.tableLayoutPanel7.Controls.Add(this.panelRecentTop, 1, 0);
            this.tableLayoutPanel7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel7.Location = new System.Drawing.Point(0, 231);
            this.tableLayoutPanel7.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel7.Name = "tableLayoutPanel7";
            this.tableLayoutPanel7.RowCount = 3;
            this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel7.Size = new System.Drawing.Size(200, 135);
            this.tableLayoutPanel7.TabIndex = 2;
            //
            // listBoxRecentCases
            //
            this.listBoxRecentCases.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxRecentCases.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listBoxRecentCases.Cursor = System.Windows.Forms.Cursors.Default;
            this.listBoxRecentCases.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.listBoxRecentCases.FormattingEnabled = true;
            this.listBoxRecentCases.ItemHeight = 15;
            this.listBoxRecentCases.Location = new System.Drawing.Point(14, 26);
            this.listBoxRecentCases.Name = "listBoxRecentCases";
            this.listBoxRecentCases.Size = new System.Drawing.Size(172, 90);
            this.listBoxRecentCases.TabIndex = 0;
            this.listBoxRecentCases.SelectedValueChanged += new System.EventHandler(this.listBoxRecentCases_SelectedValueChanged);
            //
            // pictureBoxRecentTopLeft
            //
            this.pictureBoxRecentTopLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxRecentTopLeft.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxRecentTopLeft.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxRecentTopLeft.Name = "pictureBoxRecentTopLeft";
            this.pictureBoxRecentTopLeft.Size = new System.Drawing.Size(11, 23);
            this.pictureBoxRecentTopLeft.TabIndex = 3;
            this.pictureBoxRecentTopLeft.TabStop = false;
            //
            // pictureBoxRecentLeft
            //
            this.pictureBoxRecentLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxRecentLeft.Location = new System.Drawing.Point(0, 23);
            this.pictureBoxRecentLeft.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxRecentLeft.Name = "pictureBoxRecentLeft";
            this.pictureBoxRecentLeft.Size = new System.Drawing.Size(11, 97);
            this.pictureBoxRecentLeft.TabIndex = 4;
            this.pictureBoxRecentLeft.TabStop = false;
            //
            // pictureBoxRecentBottomLeft
            //
            this.pictureBoxRecentBottomLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxRecentBottomLeft.Location = new System.Drawing.Point(0, 120);
            this.pictureBoxRecentBottomLeft.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxRecentBottomLeft.Name = "pictureBoxRecentBottomLeft";
            this.pictureBoxRecentBottomLeft.Size = new System.Drawing.Size(11, 15);
            this.pictureBoxRecentBottomLeft.TabIndex = 5;
            this.pictureBoxRecentBottomLeft.TabStop = false;
            //
            // pictureBoxRecentTopRight
            //
            this.pictureBoxRecentTopRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxRecentTopRight.Location = new System.Drawing.Point(189, 0);
            this.pictureBoxRecentTopRight.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxRecentTopRight.Name = "pictureBoxRecentTopRight";
            this.pictureBoxRecentTopRight.Size = new System.Drawing.Size(11, 23);
            this.pictureBoxRecentTopRight.TabIndex = 6;
            this.pictureBoxRecentTopRight.TabStop = false;
            //
            // pictureBoxRecentRight
            //
            this.pictureBoxRecentRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxRecentRight.Location = new System.Drawing.Point(189, 23);
            this.pictureBoxRecentRight.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxRecentRight.Name = "pictureBoxRecentRight";
            this.pictureBoxRecentRight.Size = new System.Drawing.Size(11, 97);
            this.pictureBoxRecentRight.TabIndex = 7;
            this.pictureBoxRecentRight.TabStop = false;
            //
            // pictureBoxRecentBottomRight
            //
            this.pictureBoxRecentBottomRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxRecentBottomRight.Location = new System.Drawing.Point(189, 120);
            this.pictureBoxRecentBottomRight.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxRecentBottomRight.Name = "pictureBoxRecentBottomRight";
            this.pictureBoxRecentBottomRight.Size = new System.Drawing.Size(11, 15);
            this.pictureBoxRecentBottomRight.TabIndex = 8;
            this.pictureBoxRecentBottomRight.TabStop = false;
            //
            // pictureBoxRecentBottom
            //
            this.pictureBoxRecentBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxRecentBottom.Location = new System.Drawing.Point(11, 120);
            this.pictureBoxRecentBottom.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxRecentBottom.Name = "pictureBoxRecentBottom";
            this.pictureBoxRecentBottom.Size = new System.Drawing.Size(178, 15);
            this.pictureBoxRecentBottom.TabIndex = 9;
            this.pictureBoxRecentBottom.TabStop = false;
            //
            // panelRecentTop
            //
            this.panelRecentTop.Controls.Add(this.labelRecentCases);
            this.panelRecentTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelRecentTop.Location = new System.Drawing.Point(11, 0);
            this.panelRecentTop.Margin = new System.Windows.Forms.Padding(0);
            this.panelRecentTop.Name = "panelRecentTop";
            this.panelRecentTop.Size = new System.Drawing.Size(178, 23);
            this.panelRecentTop.TabIndex = 10;
            //
            // labelRecentCases
            //
            this.labelRecentCases.AutoSize = true;
            this.labelRecentCases.BackColor = System.Drawing.Color.Transparent;
            this.labelRecentCases.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelRecentCases.ForeColor = System.Drawing.Color.White;
            this.labelRecentCases.Location = new System.Drawing.Point(-1, 3);
            this.labelRecentCases.Name = "labelRecentCases";
            this.labelRecentCases.Size = new System.Drawing.Size(109, 13);
            this.labelRecentCases.TabIndex = 1;
            this.labelRecentCases.Text = "labelRecentCases";
            //
            // tableLayoutPanel3
            //
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 11F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 11F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 11F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 11F));
            this.tableLayoutPanel3.Controls.Add(this.panelActionLeft, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.pictureBoxActionTopRight, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.pictureBoxActionTopLeft, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.pictureBoxActionBottomLeft, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.pictureBoxActionBottom, 1, 2);
            this.tableLayoutPanel3.Controls.Add(this.pictureBoxActionBottomRight, 2, 2);
            this.tableLayoutPanel3.Controls.Add(this.panelActionTop, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel5, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this.panelActionRight, 2, 1);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 3;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(200, 226);
            this.tableLayoutPanel3.TabIndex = 3;
            //
            // panelActionLeft
            //
            this.panelActionLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelActionLeft.Location = new System.Drawing.Point(0, 23);
            this.panelActionLeft.Margin = new System.Windows.Forms.Padding(0);
            this.panelActionLeft.Name = "panelActionLeft";
            this.panelActionLeft.Size = new System.Drawing.Size(11, 188);
            this.panelActionLeft.TabIndex = 12;
            //
            // pictureBoxActionTopRight
            //
            this.pictureBoxActionTopRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxActionTopRight.Location = new System.Drawing.Point(189, 0);
            this.pictureBoxActionTopRight.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxActionTopRight.Name = "pictureBoxActionTopRight";
            this.pictureBoxActionTopRight.Size = new System.Drawing.Size(11, 23);
            this.pictureBoxActionTopRight.TabIndex = 2;
            this.pictureBoxActionTopRight.TabStop = false;
            //
            // pictureBoxActionTopLeft
            //
            this.pictureBoxActionTopLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxActionTopLeft.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxActionTopLeft.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxActionTopLeft.Name = "pictureBoxActionTopLeft";
            this.pictureBoxActionTopLeft.Size = new System.Drawing.Size(11, 23);
            this.pictureBoxActionTopLeft.TabIndex = 0;
            this.pictureBoxActionTopLeft.TabStop = false;
            //
            // pictureBoxActionBottomLeft
            //
            this.pictureBoxActionBottomLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxActionBottomLeft.Location = new System.Drawing.Point(0, 211);
            this.pictureBoxActionBottomLeft.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxActionBottomLeft.Name = "pictureBoxActionBottomLeft";
            this.pictureBoxActionBottomLeft.Size = new System.Drawing.Size(11, 15);
            this.pictureBoxActionBottomLeft.TabIndex = 3;
            this.pictureBoxActionBottomLeft.TabStop = false;
            //
            // pictureBoxActionBottom
            //
            this.pictureBoxActionBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxActionBottom.Location = new System.Drawing.Point(11, 211);
            this.pictureBoxActionBottom.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxActionBottom.Name = "pictureBoxActionBottom";
            this.pictureBoxActionBottom.Size = new System.Drawing.Size(178, 15);
            this.pictureBoxActionBottom.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxActionBottom.TabIndex = 4;
            this.pictureBoxActionBottom.TabStop = false;
            //
            // pictureBoxActionBottomRight
            //
            this.pictureBoxActionBottomRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxActionBottomRight.Location = new System.Drawing.Point(189, 211);
            this.pictureBoxActionBottomRight.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxActionBottomRight.Name = "pictureBoxActionBottomRight";
            this.pictureBoxActionBottomRight.Size = new System.Drawing.Size(11, 15);
            this.pictureBoxActionBottomRight.TabIndex = 5;
            this.pictureBoxActionBottomRight.TabStop = false;
            //
            // panelActionTop
            //
            this.panelActionTop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelActionTop.Controls.Add(this.labelStart);
            this.panelActionTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelActionTop.Location = new System.Drawing.Point(11, 0);
            this.panelActionTop.Margin = new System.Windows.Forms.Padding(0);
            this.panelActionTop.Name = "panelActionTop";
            this.panelActionTop.Size = new System.Drawing.Size(178, 23);
            this.panelActionTop.TabIndex = 9;
            //
            // labelStart
            //
            this.labelStart.AutoSize = true;
            this.labelStart.BackColor = System.Drawing.Color.Transparent;
            this.labelStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelStart.ForeColor = System.Drawing.Color.White;
            this.labelStart.Location = new System.Drawing.Point(-1, 3);
            this.labelStart.Name = "labelStart";
            this.labelStart.Size = new System.Drawing.Size(61, 13);
            this.labelStart.TabIndex = 1;
            this.labelStart.Text = "labelStart";
            //
            // tableLayoutPanel5
            //
            this.tableLayoutPanel5.ColumnCount = 2;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.Controls.Add(this.linkLabelNew, 1, 0);
            this.tableLayoutPanel5.Controls.Add(this.linkLabelOpenCase, 1, 1);
            this.tableLayoutPanel5.Controls.Add(this.linkLabelOptions, 1, 2);
            this.tableLayoutPanel5.Controls.Add(this.newCasePictureBox, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.openCasePictureBox, 0, 1);
            this.tableLayoutPanel5.Controls.Add(this.optionsPictureBox, 0, 2);
            this.tableLayoutPanel5.Controls.Add(this.checkBoxDoNotShow, 0, 5);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel5.Location = new System.Drawing.Point(11, 23);
            this.tableLayoutPanel5.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 6;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.Size = new System.Drawing.Size(178, 188);
            this.tableLayoutPanel5.TabIndex = 10;
            //
            // linkLabelNew
            //
            this.linkLabelNew.AutoSize = true;
            this.linkLabelNew.Dock = System.Windows.Forms.DockStyle.Left;
            this.linkLabelNew.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkLabelNew.LinkColor = System.Drawing.Color.Black;
            this.linkLabelNew.Location = new System.Drawing.Point(31, 3);
            this.linkLabelNew.Margin = new System.Windows.Forms.Padding(3);
            this.linkLabelNew.Name = "linkLabelNew";
            this.linkLabelNew.Size = new System.Drawing.Size(90, 22);
            this.linkLabelNew.TabIndex = 0;
            this.linkLabelNew.TabStop = true;
            this.linkLabelNew.Text = "Create New Case";
            this.linkLabelNew.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkLabelNew.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelNew_LinkClicked);
            //
            // linkLabelOpenCase
            //
            this.linkLabelOpenCase.AutoSize = true;
            this.linkLabelOpenCase.Dock = System.Windows.Forms.DockStyle.Left;
            this.linkLabelOpenCase.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkLabelOpenCase.LinkColor = System.Drawing.Color.Black;
            this.linkLabelOpenCase.Location = new System.Drawing.Point(31, 31);
            this.linkLabelOpenCase.Margin = new System.Windows.Forms.Padding(3);
            this.linkLabelOpenCase.Name = "linkLabelOpenCase";
            this.linkLabelOpenCase.Size = new System.Drawing.Size(99, 22);
            this.linkLabelOpenCase.TabIndex = 1;
            this.linkLabelOpenCase.TabStop = true;
            this.linkLabelOpenCase.Text = "Open Existing Case";
            this.linkLabelOpenCase.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkLabelOpenCase.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelOpenCase_LinkClicked);
            //
            // linkLabelOptions
            //
            this.linkLabelOptions.AutoSize = true;
            this.linkLabelOptions.Dock = System.Windows.Forms.DockStyle.Left;
            this.linkLabelOptions.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkLabelOptions.LinkColor = System.Drawing.Color.Black;
            this.linkLabelOptions.Location = new System.Drawing.Point(31, 59);
            this.linkLabelOptions.Margin = new System.Windows.Forms.Padding(3);
            this.linkLabelOptions.Name = "linkLabelOptions";
            this.linkLabelOptions.Size = new System.Drawing.Size(43, 22);
            this.linkLabelOptions.TabIndex = 2;
            this.linkLabelOptions.TabStop = true;
            this.linkLabelOptions.Text = "Options";
            this.linkLabelOptions.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkLabelOptions.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelOptions_LinkClicked);
            //
            // newCasePictureBox
            //
            this.newCasePictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.newCasePictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.newCasePictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.newCasePictureBox.Location = new System.Drawing.Point(3, 3);
            this.newCasePictureBox.Name = "newCasePictureBox";
            this.newCasePictureBox.Size = new System.Drawing.Size(22, 22);
            this.newCasePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.newCasePictureBox.TabIndex = 4;
            this.newCasePictureBox.TabStop = false;
            this.newCasePictureBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.newCasePictureBox_MouseClick);
            //
            // openCasePictureBox
            //
            this.openCasePictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.openCasePictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.openCasePictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.openCasePictureBox.Location = new System.Drawing.Point(3, 31);
            this.openCasePictureBox.Name = "openCasePictureBox";
            this.openCasePictureBox.Size = new System.Drawing.Size(22, 22);
            this.openCasePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.openCasePictureBox.TabIndex = 5;
            this.openCasePictureBox.TabStop = false;
            this.openCasePictureBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.openCasePictureBox_MouseClick);
            //
            // optionsPictureBox
            //
            this.optionsPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.optionsPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.optionsPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.optionsPictureBox.Location = new System.Drawing.Point(3, 59);
            this.optionsPictureBox.Name = "optionsPictureBox";
            this.optionsPictureBox.Size = new System.Drawing.Size(22, 22);
            this.optionsPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.optionsPictureBox.TabIndex = 6;
            this.optionsPictureBox.TabStop = false;
            this.optionsPictureBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.optionsPictureBox_MouseClick);
            //
            // panelActionRight
            //
            this.panelActionRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelActionRight.Location = new System.Drawing.Point(189, 23);
            this.panelActionRight.Margin = new System.Windows.Forms.Padding(0);
            this.panelActionRight.Name = "panelActionRight";
            this.panelActionRight.Size = new System.Drawing.Size(11, 188);
            this.panelActionRight.TabIndex = 11;
            //
            // tableLayoutPanel4
            //
            this.tableLayoutPanel4.ColumnCount = 3;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 11F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 11F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 11F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 11F));
            this.tableLayoutPanel4.Controls.Add(this.pictureBoxBigTopLeft, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.pictureBoxBigTopRight, 2, 0);
            this.tableLayoutPanel4.Controls.Add(this.pictureBoxBigBottomLeft, 0, 2);
            this.tableLayoutPanel4.Controls.Add(this.pictureBoxBigBottomRight, 2, 2);
            this.tableLayoutPanel4.Controls.Add(this.panelBigTop, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.panelBigRight, 2, 1);
            this.tableLayoutPanel4.Controls.Add(this.panelBigBottom, 1, 2);
            this.tableLayoutPanel4.Controls.Add(this.panelBigLeft, 0, 1);
            this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel6, 1, 1);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Location = new System.Drawing.Point(205, 0);
            this.tableLayoutPanel4.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 3;
            this.tableLayoutPanel2.SetRowSpan(this.tableLayoutPanel4, 3);
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(462, 366);
            this.tableLayoutPanel4.TabIndex = 4;
            //
            // pictureBoxBigTopLeft
            //
            this.pictureBoxBigTopLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxBigTopLeft.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxBigTopLeft.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxBigTopLeft.Name = "pictureBoxBigTopLeft";
            this.pictureBoxBigTopLeft.Size = new System.Drawing.Size(11, 23);
            this.pictureBoxBigTopLeft.TabIndex = 1;
            this.pictureBoxBigTopLeft.TabStop = false;
            //
            // pictureBoxBigTopRight
            //
            this.pictureBoxBigTopRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxBigTopRight.Location = new System.Drawing.Point(451, 0);
            this.pictureBoxBigTopRight.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxBigTopRight.Name = "pictureBoxBigTopRight";
            this.pictureBoxBigTopRight.Size = new System.Drawing.Size(11, 23);
            this.pictureBoxBigTopRight.TabIndex = 3;
            this.pictureBoxBigTopRight.TabStop = false;
            //
            // pictureBoxBigBottomLeft
            //
            this.pictureBoxBigBottomLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxBigBottomLeft.Location = new System.Drawing.Point(0, 351);
            this.pictureBoxBigBottomLeft.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxBigBottomLeft.Name = "pictureBoxBigBottomLeft";
            this.pictureBoxBigBottomLeft.Size = new System.Drawing.Size(11, 15);
            this.pictureBoxBigBottomLeft.TabIndex = 4;
            this.pictureBoxBigBottomLeft.TabStop = false;
            //
            // pictureBoxBigBottomRight
            //
            this.pictureBoxBigBottomRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBoxBigBottomRight.Location = new System.Drawing.Point(451, 351);
            this.pictureBoxBigBottomRight.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxBigBottomRight.Name = "pictureBoxBigBottomRight";
            this.pictureBoxBigBottomRight.Size = new System.Drawing.Size(11, 15);
            this.pictureBoxBigBottomRight.TabIndex = 6;
            this.pictureBoxBigBottomRight.TabStop = false;
            //
            // panelBigTop
            //
            this.panelBigTop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelBigTop.Controls.Add(this.labelGettingStarted);
            this.panelBigTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBigTop.Location = new System.Drawing.Point(11, 0);
            this.panelBigTop.Margin = new System.Windows.Forms.Padding(0);
            this.panelBigTop.Name = "panelBigTop";
            this.panelBigTop.Size = new System.Drawing.Size(440, 23);
            this.panelBigTop.TabIndex = 10;
            //
            // labelGettingStarted
            //
            this.labelGettingStarted.AutoSize = true;
            this.labelGettingStarted.BackColor = System.Drawing.Color.Transparent;
            this.labelGettingStarted.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelGettingStarted.ForeColor = System.Drawing.Color.White;
            this.labelGettingStarted.Location = new System.Drawing.Point(-1, 3);
            this.labelGettingStarted.Name = "labelGettingStarted";
            this.labelGettingStarted.Size = new System.Drawing.Size(116, 13);
            this.labelGettingStarted.TabIndex = 0;
            this.labelGettingStarted.Text = "labelGettingStarted";
            //
            // panelBigRight
            //
            this.panelBigRight.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelBigRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBigRight.Location = new System.Drawing.Point(451, 23);
            this.panelBigRight.Margin = new System.Windows.Forms.Padding(0);
            this.panelBigRight.Name = "panelBigRight";
            this.panelBigRight.Size = new System.Drawing.Size(11, 328);
            this.panelBigRight.TabIndex = 11;
            //
            // panelBigBottom
            //
            this.panelBigBottom.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelBigBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBigBottom.Location = new System.Drawing.Point(11, 351);
            this.panelBigBottom.Margin = new System.Windows.Forms.Padding(0);
            this.panelBigBottom.Name = "panelBigBottom";
            this.panelBigBottom.Size = new System.Drawing.Size(440, 15);
            this.panelBigBottom.TabIndex = 12;
            //
            // panelBigLeft
            //
            this.panelBigLeft.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelBigLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBigLeft.Location = new System.Drawing.Point(0, 23);
            this.panelBigLeft.Margin = new System.Windows.Forms.Padding(0);
            this.panelBigLeft.Name = "panelBigLeft";
            this.panelBigLeft.Size = new System.Drawing.Size(11, 328);
            this.panelBigLeft.TabIndex = 13;
            //
            // tableLayoutPanel6
            //
            this.tableLayoutPanel6.ColumnCount = 1;
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel6.Location = new System.Drawing.Point(14, 26);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel6.Size = new System.Drawing.Size(434, 322);
            this.tableLayoutPanel6.TabIndex = 14;
            //
            // panelContainer
            //
            this.panelContainer.Controls.Add(this.tableLayoutPanel2);
            this.panelContainer.Controls.Add(this.tableLayoutPanel1);
            this.panelContainer.Cursor = System.Windows.Forms.Cursors.Default;
            this.panelContainer.Location = new System.Drawing.Point(0, 0);
            this.panelContainer.Margin = new System.Windows.Forms.Padding(0);
            this.panelContainer.MinimumSize = new System.Drawing.Size(640, 455);
            this.panelContainer.Name = "panelContainer";
            this.panelContainer.Size = new System.Drawing.Size(667, 521);
            this.panelContainer.TabIndex = 0;
            //
            // helpPage
            //
            this.helpPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpPage.Location = new System.Drawing.Point(0, 0);
            this.helpPage.Margin = new System.Windows.Forms.Padding(0);
            this.helpPage.Name = "helpPage";
            this.helpPage.Size = new System.Drawing.Size(250, 250);
            this.helpPage.TabIndex = 0;
            //
            // WelcomePage
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(667, 521);
            this.Controls.Add(this.panelContainer);
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
            this.HideOnClose = true;
            this.Name = "WelcomePage";
            this.TabText = "WelcomePage";
            this.Text = "WelcomePage";
            this.Shown += new System.EventHandler(this.WelcomePage_Shown);
            this.Resize += new System.EventHandler(this.WelcomePage_Resize);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWelcomeSizable)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel7.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecentTopLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecentLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecentBottomLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecentTopRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecentRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecentBottomRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRecentBottom)).EndInit();
            this.panelRecentTop.ResumeLayout(false);
            this.panelRecentTop.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxActionTopRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxActionTopLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxActionBottomLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxActionBottom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxActionBottomRight)).EndInit();
            this.panelActionTop.ResumeLayout(false);
            this.panelActionTop.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.newCasePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.openCasePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.optionsPictureBox)).EndInit();
            this.tableLayoutPanel4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBigTopLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBigTopRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBigBottomLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBigBottomRight)).EndInit();
            this.panelBigTop.ResumeLayout(false);
            this.panelBigTop.PerformLayout();
            this.panelContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }

    ////////////////////////////////////////////////////////////////////////////////
}
