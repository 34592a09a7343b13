/*
 * Collects the search mode (plain files, a text expression or hex bytes), the text options and the
 * file scope, and hands them to the static SearchManager, which runs the search and reports back
 * through events. Saved options are read from View.SearchSettings when the dialog is built and
 * written back just before a new search starts. SearchStarted, ProgressChanged and SearchFinished
 * switch the form between its idle and running layouts and move the progress bar, each routed
 * through CrossThreadOperation. A 500 ms timer animates the status label while a search runs.
 * Closing during a search is put off: the form asks for an asynchronous stop and closes itself
 * from the stop callback.
 */
#region Using directives

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;


using RennoVia.Controls;
using RennoVia.Controls.Search;
using RennoVia.Controls.HexView;

#endregion

namespace GALRALIX.GUI.MWF
{
  using static GALRALIX.Common;

  /// <summary>
  /// Two layouts, idle and running, come from EnableSearch; the individual event handlers then
  /// adjust single controls on top of whichever layout is current.
  /// </summary>
  public class SearchDialog : System.Windows.Forms.Form
  {
    #region Form Controls

    /// <summary>
    /// Created in Init rather than InitializeComponent, so it is null until Init runs; every
    /// handler that reads it relies on that order.
    /// </summary>
    private BooleanSearchTextBox textBoxSearchText;
    /// <summary>
    /// Also created in Init, with the same null-until-Init rule as the text box above.
    /// </summary>
    private HexSearchTextBox textBoxSearchHex;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Button buttonStart;
    private System.Windows.Forms.Button buttonPause;
    private System.Windows.Forms.Button buttonStop;
    private System.Windows.Forms.Button buttonClear;
    private System.Windows.Forms.CheckBox checkBoxSaveHistory;
    private System.Windows.Forms.ColorDialog colorDialog;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.GroupBox groupBoxOptions;
    private System.Windows.Forms.GroupBox groupBoxFiles;
    private System.Windows.Forms.RadioButton radioButtonAllFiles;
    private System.Windows.Forms.TextBox textBoxFileMask;
    private System.Windows.Forms.RadioButton radioButtonSelectedFiles;
    private System.Windows.Forms.RadioButton radioButtonFileMask;
    private Label labelForSearchParam;
    private CheckBox checkBoxMatchCase;
    private Button buttonLocale;
    private ComboBox comboBoxLocale;
    private Label labelLocale;
    private CheckBox checkBoxWholeWord;
    private Button buttonCodePage;
    private ComboBox comboBoxCodePage;
    private Label labelCodePage;
    private RadioButton radioButtonSearchText;
    private RadioButton radioButtonSearchFiles;
    private RadioButton radioButtonSearchHex;
    private StatusStrip statusStrip;
    private ToolStripStatusLabel labelStatus;
    private ToolStripProgressBar progressSearchBar;
    /// <summary>
    /// Enabled only between a start or resume and a pause or finish; its Tag holds the dots
    /// currently shown after the status text.
    /// </summary>
    private Timer timerStatus;
    private System.ComponentModel.IContainer components;
    #endregion

    /// <summary>
    /// Fixed at construction and passed to both GetItemsCount and RunGlobalSearch, so the progress
    /// maximum and the searched scope agree; the default constructor leaves it false.
    /// </summary>
    private bool isSearchInSelectedNode_ = false;

    #region Constructors, initializers
    /// <summary>
    /// Default constructor.
    /// </summary>
    public SearchDialog()
    {
      // Designer controls must exist before Init adds the custom text boxes and reads saved
      // settings into them.
      InitializeComponent();
      Init();
    }

    public SearchDialog(bool isSearchInSelectedNode)
    {
      // Assigned before Init, because Init reads it to size the progress bar.
      isSearchInSelectedNode_ = isSearchInSelectedNode;

      InitializeComponent();
      Init();
    }

    /// <summary>
    /// Checking radioButtonSearchFiles after its handler is attached runs that handler during
    /// construction, before Init creates the custom text boxes; the handler touches only designer
    /// controls, so this order works.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchDialog));
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.groupBoxOptions = new System.Windows.Forms.GroupBox();
      this.radioButtonSearchHex = new System.Windows.Forms.RadioButton();
      this.radioButtonSearchText = new System.Windows.Forms.RadioButton();
      this.radioButtonSearchFiles = new System.Windows.Forms.RadioButton();
      this.labelForSearchParam = new System.Windows.Forms.Label();
      this.checkBoxMatchCase = new System.Windows.Forms.CheckBox();
      this.buttonLocale = new System.Windows.Forms.Button();
      this.comboBoxLocale = new System.Windows.Forms.ComboBox();
      this.labelLocale = new System.Windows.Forms.Label();
      this.checkBoxWholeWord = new System.Windows.Forms.CheckBox();
      this.buttonCodePage = new System.Windows.Forms.Button();
      this.comboBoxCodePage = new System.Windows.Forms.ComboBox();
      this.labelCodePage = new System.Windows.Forms.Label();
      this.groupBoxFiles = new System.Windows.Forms.GroupBox();
      this.radioButtonAllFiles = new System.Windows.Forms.RadioButton();
      this.textBoxFileMask = new System.Windows.Forms.TextBox();
      this.radioButtonSelectedFiles = new System.Windows.Forms.RadioButton();
      this.radioButtonFileMask = new System.Windows.Forms.RadioButton();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.checkBoxSaveHistory = new System.Windows.Forms.CheckBox();
      this.buttonStart = new System.Windows.Forms.Button();
      this.buttonPause = new System.Windows.Forms.Button();
      this.buttonStop = new System.Windows.Forms.Button();
      this.buttonClear = new System.Windows.Forms.Button();
      this.colorDialog = new System.Windows.Forms.ColorDialog();
      this.statusStrip = new System.Windows.Forms.StatusStrip();
      this.labelStatus = new System.Windows.Forms.ToolStripStatusLabel();
      this.progressSearchBar = new System.Windows.Forms.ToolStripProgressBar();
      this.timerStatus = new System.Windows.Forms.Timer(this.components);
      this.groupBox1.SuspendLayout();
      this.groupBoxOptions.SuspendLayout();
      this.groupBoxFiles.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.statusStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.groupBoxOptions);
      this.groupBox1.Controls.Add(this.groupBoxFiles);
      this.groupBox1.Location = new System.Drawing.Point(0, -8);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(368, 283);
      this.groupBox1.TabIndex = 12;
      this.groupBox1.TabStop = false;
      // 
      // groupBoxOptions
      // 
      this.groupBoxOptions.Controls.Add(this.radioButtonSearchHex);
      this.groupBoxOptions.Controls.Add(this.radioButtonSearchText);
      this.groupBoxOptions.Controls.Add(this.radioButtonSearchFiles);
      this.groupBoxOptions.Controls.Add(this.labelForSearchParam);
      this.groupBoxOptions.Controls.Add(this.checkBoxMatchCase);
      this.groupBoxOptions.Controls.Add(this.buttonLocale);
      this.groupBoxOptions.Controls.Add(this.comboBoxLocale);
      this.groupBoxOptions.Controls.Add(this.labelLocale);
      this.groupBoxOptions.Controls.Add(this.checkBoxWholeWord);
      this.groupBoxOptions.Controls.Add(this.buttonCodePage);
      this.groupBoxOptions.Controls.Add(this.comboBoxCodePage);
      this.groupBoxOptions.Controls.Add(this.labelCodePage);
      this.groupBoxOptions.Location = new System.Drawing.Point(6, 10);
      this.groupBoxOptions.Name = "groupBoxOptions";
      this.groupBoxOptions.Size = new System.Drawing.Size(356, 177);
      this.groupBoxOptions.TabIndex = 26;
      this.groupBoxOptions.TabStop = false;
      // 
      // radioButtonSearchHex
      // 
      this.radioButtonSearchHex.AutoSize = true;
      this.radioButtonSearchHex.Location = new System.Drawing.Point(6, 154);
      this.radioButtonSearchHex.Name = "radioButtonSearchHex";
      this.radioButtonSearchHex.Size = new System.Drawing.Size(81, 17);
      this.radioButtonSearchHex.TabIndex = 29;
      this.radioButtonSearchHex.TabStop = true;
      this.radioButtonSearchHex.Text = "Search Hex";
      this.radioButtonSearchHex.UseVisualStyleBackColor = true;
      this.radioButtonSearchHex.CheckedChanged += new System.EventHandler(this.radioButtonSearchHex_CheckedChanged);
      // 
      // radioButtonSearchText
      // 
      this.radioButtonSearchText.AutoSize = true;
      this.radioButtonSearchText.Location = new System.Drawing.Point(6, 32);
      this.radioButtonSearchText.Name = "radioButtonSearchText";
      this.radioButtonSearchText.Size = new System.Drawing.Size(83, 17);
      this.radioButtonSearchText.TabIndex = 28;
      this.radioButtonSearchText.Text = "Search Text";
      this.radioButtonSearchText.UseVisualStyleBackColor = true;
      this.radioButtonSearchText.CheckedChanged += new System.EventHandler(this.radioButtonSearchText_CheckedChanged);
      // 
      // radioButtonSearchFiles
      // 
      this.radioButtonSearchFiles.AutoSize = true;
      this.radioButtonSearchFiles.Location = new System.Drawing.Point(6, 9);
      this.radioButtonSearchFiles.Name = "radioButtonSearchFiles";
      this.radioButtonSearchFiles.Size = new System.Drawing.Size(83, 17);
      this.radioButtonSearchFiles.TabIndex = 27;
      this.radioButtonSearchFiles.TabStop = true;
      this.radioButtonSearchFiles.Text = "Search Files";
      this.radioButtonSearchFiles.UseVisualStyleBackColor = true;
      this.radioButtonSearchFiles.CheckedChanged += new System.EventHandler(this.radioButtonSearchFiles_CheckedChanged);
      this.radioButtonSearchFiles.Checked = true;

      //
      // labelForSearchParam
      //
      this.labelForSearchParam.Location = new System.Drawing.Point(22, 75);
      this.labelForSearchParam.Name = "labelForSearchParam";
      this.labelForSearchParam.Size = new System.Drawing.Size(296, 16);
      this.labelForSearchParam.TabIndex = 25;
      this.labelForSearchParam.Text = "Parameters for search in binary files:";
      // 
      // checkBoxMatchCase
      // 
      this.checkBoxMatchCase.Enabled = false;
      this.checkBoxMatchCase.Location = new System.Drawing.Point(230, 56);
      this.checkBoxMatchCase.Name = "checkBoxMatchCase";
      this.checkBoxMatchCase.Size = new System.Drawing.Size(88, 16);
      this.checkBoxMatchCase.TabIndex = 18;
      this.checkBoxMatchCase.Text = "Match Case";
      this.checkBoxMatchCase.CheckedChanged += new System.EventHandler(this.checkBoxMatchCase_CheckedChanged);
      // 
      // buttonLocale
      // 
      this.buttonLocale.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonLocale.Location = new System.Drawing.Point(326, 123);
      this.buttonLocale.Name = "buttonLocale";
      this.buttonLocale.Size = new System.Drawing.Size(24, 21);
      this.buttonLocale.TabIndex = 22;
      this.buttonLocale.Text = "...";
      this.buttonLocale.Click += new System.EventHandler(this.buttonLocale_Click);
      // 
      // comboBoxLocale
      // 
      this.comboBoxLocale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxLocale.Location = new System.Drawing.Point(94, 123);
      this.comboBoxLocale.Name = "comboBoxLocale";
      this.comboBoxLocale.Size = new System.Drawing.Size(224, 21);
      this.comboBoxLocale.Sorted = true;
      this.comboBoxLocale.TabIndex = 21;
      // 
      // labelLocale
      // 
      this.labelLocale.Location = new System.Drawing.Point(22, 125);
      this.labelLocale.Name = "labelLocale";
      this.labelLocale.Size = new System.Drawing.Size(56, 16);
      this.labelLocale.TabIndex = 24;
      this.labelLocale.Text = "Locale:";
      // 
      // checkBoxWholeWord
      // 
      this.checkBoxWholeWord.Enabled = false;
      this.checkBoxWholeWord.Location = new System.Drawing.Point(94, 56);
      this.checkBoxWholeWord.Name = "checkBoxWholeWord";
      this.checkBoxWholeWord.Size = new System.Drawing.Size(120, 16);
      this.checkBoxWholeWord.TabIndex = 17;
      this.checkBoxWholeWord.Text = "Match whole word";
      // 
      // buttonCodePage
      // 
      this.buttonCodePage.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonCodePage.Location = new System.Drawing.Point(326, 99);
      this.buttonCodePage.Name = "buttonCodePage";
      this.buttonCodePage.Size = new System.Drawing.Size(24, 22);
      this.buttonCodePage.TabIndex = 20;
      this.buttonCodePage.Text = "...";
      this.buttonCodePage.Click += new System.EventHandler(this.buttonCodePage_Click);
      // 
      // comboBoxCodePage
      // 
      this.comboBoxCodePage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxCodePage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.comboBoxCodePage.Location = new System.Drawing.Point(94, 99);
      this.comboBoxCodePage.Name = "comboBoxCodePage";
      this.comboBoxCodePage.Size = new System.Drawing.Size(224, 21);
      this.comboBoxCodePage.Sorted = true;
      this.comboBoxCodePage.TabIndex = 19;
      // 
      // labelCodePage
      // 
      this.labelCodePage.Location = new System.Drawing.Point(22, 101);
      this.labelCodePage.Name = "labelCodePage";
      this.labelCodePage.Size = new System.Drawing.Size(64, 16);
      this.labelCodePage.TabIndex = 23;
      this.labelCodePage.Text = "Code Page:";
      // 
      // groupBoxFiles
      // 
      this.groupBoxFiles.Controls.Add(this.radioButtonAllFiles);
      this.groupBoxFiles.Controls.Add(this.textBoxFileMask);
      this.groupBoxFiles.Controls.Add(this.radioButtonSelectedFiles);
      this.groupBoxFiles.Controls.Add(this.radioButtonFileMask);
      this.groupBoxFiles.Location = new System.Drawing.Point(6, 189);
      this.groupBoxFiles.Name = "groupBoxFiles";
      this.groupBoxFiles.Size = new System.Drawing.Size(356, 58);
      this.groupBoxFiles.TabIndex = 25;
      this.groupBoxFiles.TabStop = false;
      // 
      // radioButtonAllFiles
      // 
      this.radioButtonAllFiles.AutoSize = true;
      this.radioButtonAllFiles.Checked = true;
      this.radioButtonAllFiles.Location = new System.Drawing.Point(6, 10);
      this.radioButtonAllFiles.Name = "radioButtonAllFiles";
      this.radioButtonAllFiles.Size = new System.Drawing.Size(60, 17);
      this.radioButtonAllFiles.TabIndex = 31;
      this.radioButtonAllFiles.TabStop = true;
      this.radioButtonAllFiles.Text = "All Files";
      this.radioButtonAllFiles.UseVisualStyleBackColor = true;
      // 
      // textBoxFileMask
      // 
      this.textBoxFileMask.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.textBoxFileMask.Location = new System.Drawing.Point(85, 32);
      this.textBoxFileMask.Name = "textBoxFileMask";
      this.textBoxFileMask.Size = new System.Drawing.Size(264, 20);
      this.textBoxFileMask.TabIndex = 30;
      this.textBoxFileMask.Text = "*.*";
      this.textBoxFileMask.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      // 
      // radioButtonSelectedFiles
      // 
	  this.radioButtonSelectedFiles.AutoSize = true;
      this.radioButtonSelectedFiles.Location = new System.Drawing.Point(145, 9);
      this.radioButtonSelectedFiles.Name = "radioButtonSelectedFiles";
      this.radioButtonSelectedFiles.Size = new System.Drawing.Size(115, 17);
      this.radioButtonSelectedFiles.TabIndex = 29;
      this.radioButtonSelectedFiles.Text = "Selected Files Only";
      this.radioButtonSelectedFiles.UseVisualStyleBackColor = true;
      // 
      // radioButtonFileMask
      //
	  this.radioButtonFileMask.AutoSize = true;
      this.radioButtonFileMask.Location = new System.Drawing.Point(6, 33);
      this.radioButtonFileMask.Name = "radioButtonFileMask";
      this.radioButtonFileMask.Size = new System.Drawing.Size(73, 17);
      this.radioButtonFileMask.TabIndex = 28;
      this.radioButtonFileMask.Text = "File Mask:";
      this.radioButtonFileMask.UseVisualStyleBackColor = true;
      this.radioButtonFileMask.CheckedChanged += new System.EventHandler(this.radioButtonFileMask_CheckedChanged);
      // 
      // groupBox2
      // 
      this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.groupBox2.Controls.Add(this.checkBoxSaveHistory);
      this.groupBox2.Controls.Add(this.buttonStart);
      this.groupBox2.Controls.Add(this.buttonPause);
      this.groupBox2.Controls.Add(this.buttonStop);
      this.groupBox2.Controls.Add(this.buttonClear);
      this.groupBox2.Location = new System.Drawing.Point(368, -8);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Size = new System.Drawing.Size(136, 283);
      this.groupBox2.TabIndex = 13;
      this.groupBox2.TabStop = false;
      // 
      // checkBoxSaveHistory
      // 
      this.checkBoxSaveHistory.Checked = true;
      this.checkBoxSaveHistory.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxSaveHistory.Location = new System.Drawing.Point(24, 176);
      this.checkBoxSaveHistory.Name = "checkBoxSaveHistory";
      this.checkBoxSaveHistory.Size = new System.Drawing.Size(88, 16);
      this.checkBoxSaveHistory.TabIndex = 16;
      this.checkBoxSaveHistory.Text = "Save History";
      this.checkBoxSaveHistory.CheckedChanged += new System.EventHandler(this.checkBoxSaveHistory_CheckedChanged);
      // 
      // buttonStart
      // 
      this.buttonStart.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonStart.Location = new System.Drawing.Point(24, 32);
      this.buttonStart.Name = "buttonStart";
      this.buttonStart.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.buttonStart.Size = new System.Drawing.Size(88, 20);
      this.buttonStart.TabIndex = 12;
      this.buttonStart.Text = "Start/Resume";
      this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
      // 
      // buttonPause
      // 
      this.buttonPause.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonPause.Enabled = false;
      this.buttonPause.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonPause.Location = new System.Drawing.Point(24, 64);
      this.buttonPause.Name = "buttonPause";
      this.buttonPause.Size = new System.Drawing.Size(88, 20);
      this.buttonPause.TabIndex = 13;
      this.buttonPause.Text = "Pause";
      this.buttonPause.Click += new System.EventHandler(this.buttonPause_Click);
      // 
      // buttonStop
      // 
      this.buttonStop.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonStop.Enabled = false;
      this.buttonStop.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonStop.Location = new System.Drawing.Point(24, 96);
      this.buttonStop.Name = "buttonStop";
      this.buttonStop.Size = new System.Drawing.Size(88, 20);
      this.buttonStop.TabIndex = 14;
      this.buttonStop.Text = "Stop";
      this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
      // 
      // buttonClear
      // 
      this.buttonClear.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonClear.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonClear.Location = new System.Drawing.Point(24, 128);
      this.buttonClear.Name = "buttonClear";
      this.buttonClear.Size = new System.Drawing.Size(88, 20);
      this.buttonClear.TabIndex = 15;
      this.buttonClear.Text = "Clear";
      this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
      // 
      // colorDialog
      // 
      this.colorDialog.AnyColor = true;
      this.colorDialog.Color = System.Drawing.Color.PeachPuff;
      // 
      // statusStrip
      // 
      this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.labelStatus,
            this.progressSearchBar});
      this.statusStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
      this.statusStrip.Location = new System.Drawing.Point(0, 244);
      this.statusStrip.Name = "statusStrip";
      this.statusStrip.Size = new System.Drawing.Size(498, 23);
      this.statusStrip.SizingGrip = false;
      this.statusStrip.TabIndex = 14;
      // 
      // labelStatus
      // 
      this.labelStatus.AutoSize = false;
      this.labelStatus.Name = "labelStatus";
      this.labelStatus.Size = new System.Drawing.Size(70, 15);
      this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // progressSearchBar
      // 
      this.progressSearchBar.Margin = new System.Windows.Forms.Padding(1, 5, 1, 3);
      this.progressSearchBar.Name = "progressSearchBar";
      this.progressSearchBar.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
      this.progressSearchBar.Size = new System.Drawing.Size(405, 15);
      this.progressSearchBar.Visible = false;
      // 
      // timerStatus
      // 
      this.timerStatus.Interval = 500;
      this.timerStatus.Tag = "";
      this.timerStatus.Tick += new System.EventHandler(this.timerStatus_Tick);
      // 
      // SearchDialog
      // 
      this.AcceptButton = this.buttonStart;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(498, 267);
      this.Controls.Add(this.statusStrip);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.groupBox1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SearchDialog";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Search";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SearchDialog_FormClosing);
      this.groupBox1.ResumeLayout(false);
      this.groupBoxOptions.ResumeLayout(false);
      this.groupBoxOptions.PerformLayout();
      this.groupBoxFiles.ResumeLayout(false);
      this.groupBoxFiles.PerformLayout();
      this.groupBox2.ResumeLayout(false);
      this.statusStrip.ResumeLayout(false);
      this.statusStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    /// <summary>
    /// Runs after InitializeComponent because it adds the custom text boxes to groupBoxOptions and
    /// reads designer-created controls. The progress maximum is the item count for the chosen
    /// scope, fixed when the dialog is created.
    /// </summary>
    private void Init()
    {
      textBoxSearchText = new BooleanSearchTextBox();
      this.textBoxSearchText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.textBoxSearchText.Location = new System.Drawing.Point(94, 31);
      this.textBoxSearchText.Size = new System.Drawing.Size(256, 20);
      this.textBoxSearchText.TabIndex = 3;
      // Starts disabled; EnableSearch, called at the end of InitFromView, enables it only when
      // Search Text is checked.
      this.textBoxSearchText.Enabled = false;
      this.textBoxSearchText.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
      this.textBoxSearchText.TextChanged += new System.EventHandler(this.textBoxSearchText_TextChanged);
      this.groupBoxOptions.Controls.Add(this.textBoxSearchText);

      // Placed beside the Search Hex radio; its TextChanged handler enables Start only while
      // HexData is non-empty.
      this.textBoxSearchHex = new HexSearchTextBox();
      this.textBoxSearchHex.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.textBoxSearchHex.Location = new System.Drawing.Point(94, 151);
      this.textBoxSearchHex.Size = new System.Drawing.Size(256, 20);
      this.textBoxSearchHex.TabIndex = 11;
      this.textBoxSearchHex.Enabled = false;
      this.textBoxSearchHex.TextChanged += new System.EventHandler(this.textBoxSearchHex_TextChanged);
      this.groupBoxOptions.Controls.Add(this.textBoxSearchHex);

      // EnableSearch in InitFromView recomputes all four from the restored mode and the Match Case
      // state.
      comboBoxCodePage.Enabled = false;
      comboBoxLocale.Enabled = false;
      buttonCodePage.Enabled = false;
      buttonLocale.Enabled = false;

      progressSearchBar.Value = 0;
      // Value is reset before the new Maximum is applied. If GetItemsCount returns 0, the 96% cap
      // in SearchManager_ProgressChanged is 0 too, so the bar stays empty until SearchFinished.
      progressSearchBar.Maximum = GALRALIX.Common.SearchManager.GetItemsCount(isSearchInSelectedNode_);
      
      // Order matters. InitFromView sets the combo text before the combo lists are filled, and the
      // Fill methods then reselect the saved entry. The last call runs after the saved radio state
      // is applied, because it depends on whether Search Files is checked.
      InitFromView();
      HookToSearchManager();
      FillEncodingsComboBox();
      FillLocalesComboBox();
      InitCaptions();

      DisableAllFilesAndSelectedFilesButtons();
    }

    /// <summary>
    /// Restores the last settings. Search Files is checked first so that, when neither saved flag
    /// is set, file search stays selected. The file-mask radio is forced on here, so All Files and
    /// Selected Files are not restored.
    /// </summary>
    private void InitFromView()
    {
      // View.
      radioButtonSearchFiles.Checked = true;
      // Setting these radios fires their CheckedChanged handlers, which change the text and hex
      // boxes and Start; the EnableSearch call at the end of this method then overrides those
      // states.
      radioButtonSearchText.Checked = View.SearchSettings.SearchText;
      // If both saved flags are true, checking Hex last unchecks Text, because radio buttons in
      // one group box exclude each other.
      radioButtonSearchHex.Checked = View.SearchSettings.SearchHex;

      checkBoxSaveHistory.Checked = View.SearchSettings.SaveHistory;
      checkBoxMatchCase.Checked = View.SearchSettings.MatchCase;
      checkBoxWholeWord.Checked = View.SearchSettings.WholeWord;

      comboBoxCodePage.Text = View.SearchSettings.ActiveCodePage;
      comboBoxLocale.Text = View.SearchSettings.ActiveLocale;
      textBoxFileMask.Text = View.SearchSettings.FileMask;
      // The restored mask is "*.*" whenever All Files or Selected Files was checked at the last
      // start, because UpdateSearchParameters stores that value in their place.
      radioButtonFileMask.Checked = true;

      // Text.
      textBoxSearchText.Text = View.SearchSettings.SearchTextExpression;
      textBoxSearchText.HideToolTip();

      // Hex.
      textBoxSearchHex.HexData = View.SearchSettings.SearchHexExpression;
      textBoxSearchHex.HideToolTip();

      // Plain file search and hex search have no use for Match Case or Whole Word, so these are
      // turned off after EnableSearch(true) turns them on. A text or hex mode with an empty saved
      // expression leaves Start disabled.
      if (!View.SearchSettings.SearchHex && !View.SearchSettings.SearchText)
      {
        EnableSearch(true);

        checkBoxMatchCase.Enabled = false;
        checkBoxWholeWord.Enabled = false;

      }
      else if (View.SearchSettings.SearchHex && (View.SearchSettings.SearchHexExpression.Length > 0))
      { 
        EnableSearch(true);
        
        checkBoxMatchCase.Enabled = false;
        checkBoxWholeWord.Enabled = false;
        
      }
      else if (View.SearchSettings.SearchText && (View.SearchSettings.SearchTextExpression.Length > 0))
      {
        EnableSearch(true);
      }
      else
      {
        EnableSearch(false);
      }
    }

    /// <summary>
    /// Replaces designer captions with strings from ResourceManager, and both "..." buttons share
    /// one key. It only assigns Text properties, so calling it again simply refreshes the captions.
    /// </summary>
    public void InitCaptions()
    {
      labelForSearchParam.Text = ResourceManager.GetString("SearchDialog.Label.SearchParam");

      radioButtonSearchFiles.Text = ResourceManager.GetString("SearchDialog.RadioButton.SearchFiles");
      radioButtonSearchHex.Text = ResourceManager.GetString("SearchDialog.RadioButton.SearchHex");
      radioButtonSearchText.Text = ResourceManager.GetString("SearchDialog.RadioButton.SearchText");
      checkBoxMatchCase.Text = ResourceManager.GetString("SearchDialog.CheckBox.MatchCase");

      buttonLocale.Text = ResourceManager.GetString("SearchDialog.Button.EncLoc");
      labelLocale.Text = ResourceManager.GetString("SearchDialog.Label.Locale");

      checkBoxWholeWord.Text = ResourceManager.GetString("SearchDialog.CheckBox.WholeWord");
      buttonCodePage.Text = ResourceManager.GetString("SearchDialog.Button.EncLoc");
      labelCodePage.Text = ResourceManager.GetString("SearchDialog.Label.CodePage");

      radioButtonAllFiles.Text = ResourceManager.GetString("SearchDialog.RadioButton.AllFiles");
      radioButtonFileMask.Text = ResourceManager.GetString("SearchDialog.RadioButton.FileMask");
      radioButtonSelectedFiles.Text = ResourceManager.GetString("SearchDialog.RadioButton.SelectedFilesOnly");

      checkBoxSaveHistory.Text = ResourceManager.GetString("SearchDialog.CheckBox.SaveHistory");
      
      buttonStart.Text = ResourceManager.GetString("SearchDialog.Button.Start");
      buttonPause.Text = ResourceManager.GetString("SearchDialog.Button.Pause");
      buttonStop.Text = ResourceManager.GetString("SearchDialog.Button.Stop");
      buttonClear.Text = ResourceManager.GetString("SearchDialog.Button.Clear");      
      
      this.Text = ResourceManager.GetString("SearchDialog.Title.Text");
    }

    /// <summary>
    /// Subscribes to static SearchManager events; the static publisher holds references to this
    /// dialog until they are removed.
    /// </summary>
    private void HookToSearchManager()
    {
      // Each dialog instance adds its own handlers to these static events; Dispose removes them.
      SearchManager.SearchStarted += new GALRALIX.Search.SearchManager.SearchEventHandler(SearchManager_SearchStarted);
      SearchManager.SearchFinished += new GALRALIX.Search.SearchManager.SearchEventHandler(SearchManager_SearchFinished);
      SearchManager.ProgressChanged += new GALRALIX.Search.SearchManager.ProgressChangedEventHandler(SearchManager_ProgressChanged);
    }

    /// <summary>
    /// Unhooking runs only on the disposing path, so a disposed dialog receives no further search
    /// events.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        UnhookFromSearchManager();
      }
      base.Dispose(disposing);
    }

    private void UnhookFromSearchManager()
    {
      // Removing through new delegate instances works because delegate equality compares target
      // and method, so these match the ones added in HookToSearchManager.
      SearchManager.SearchStarted -= new GALRALIX.Search.SearchManager.SearchEventHandler(SearchManager_SearchStarted);
      SearchManager.SearchFinished -= new GALRALIX.Search.SearchManager.SearchEventHandler(SearchManager_SearchFinished);
      SearchManager.ProgressChanged -= new GALRALIX.Search.SearchManager.ProgressChangedEventHandler(SearchManager_ProgressChanged);
    }

    /// <summary>
    /// Single place that toggles the idle and running layouts: enable = true means idle (setup
    /// controls on, Pause/Stop off, bar hidden), false means searching. It is marshalled because
    /// SearchManager events can arrive from a worker thread.
    /// </summary>
    private void EnableSearch(bool enable)
    {
      CrossThreadOperation.Invoke(this, delegate
      {
        buttonStart.Enabled = enable;
        buttonClear.Enabled = enable;

        // Code page follows the text mode alone: with Search Files or Search Hex checked it stays
        // off even in the idle layout.
        comboBoxCodePage.Enabled = enable && radioButtonSearchText.Checked;
        // Locale applies only to text search without Match Case; checkBoxMatchCase_CheckedChanged
        // and radioButtonSearchText_CheckedChanged keep the same rule.
        comboBoxLocale.Enabled = enable && radioButtonSearchText.Checked && !checkBoxMatchCase.Checked;
        // The mask box also depends on its own radio, so in the idle layout it is editable only
        // while File Mask is checked.
        textBoxFileMask.Enabled = enable && radioButtonFileMask.Checked;

        textBoxSearchText.Enabled = enable && radioButtonSearchText.Checked;
        textBoxSearchHex.Enabled = enable && radioButtonSearchHex.Checked;

        buttonCodePage.Enabled = enable && radioButtonSearchText.Checked;
        buttonLocale.Enabled = enable && radioButtonSearchText.Checked && !checkBoxMatchCase.Checked;

        // These are enabled for every mode; InitFromView turns Match Case and Whole Word off again
        // for file and hex search.
        checkBoxMatchCase.Enabled = enable;
        radioButtonSearchFiles.Enabled = enable;
        radioButtonSearchText.Enabled = enable;
        radioButtonSearchHex.Enabled = enable;
        checkBoxWholeWord.Enabled = enable;

        // Pause and Stop are the inverse of Start; buttonStart_Click and buttonPause_Click then
        // toggle Pause again on their own.
        buttonPause.Enabled = !enable;
        buttonStop.Enabled = !enable;
        progressSearchBar.Visible = !enable;

        radioButtonAllFiles.Enabled = enable;
        radioButtonFileMask.Enabled = enable;
        radioButtonSelectedFiles.Enabled = enable;
      });
    }

    /// <summary>
    /// Linear scan using string ==, which is an exact, case-sensitive ordinal match; an empty array
    /// returns false.
    /// </summary>
    private bool IsEncoding(string[] encodings, string currentEncoding)
    {
      foreach (string encoding in encodings)
      {
        if (encoding == currentEncoding)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// A saved code page is reselected only if it is still among the supported encodings; otherwise
    /// the first entry is used. An empty list gets one blank item so the combo is not empty.
    /// </summary>
    private void FillEncodingsComboBox()
    {
      // Cleared first, so repeated calls from UpdateSettings do not duplicate entries.
      comboBoxCodePage.Items.Clear();

      // Settings.
      string[] supportedEncodings = GALRALIX.Common.Settings.EncodingsNames;

      if (supportedEncodings.Length == 0)
      {
        // Empty.
        comboBoxCodePage.Items.Add(" ");
        comboBoxCodePage.Text = string.Empty;

        return;
      }

      // Sorted is set on this combo in the designer, so the list is alphabetical rather than in
      // settings order, and index 0 is the alphabetically first name.
      comboBoxCodePage.Items.AddRange(supportedEncodings);

      // Last one.
      string supportedEncoding = View.SearchSettings.ActiveCodePage;

      // Example: if the saved page is not in the list, IsEncoding returns false and the first
      // sorted entry is selected.
      if ((supportedEncoding != string.Empty) && (IsEncoding(supportedEncodings, supportedEncoding)))
      {
        // Found saved -> use it.
        comboBoxCodePage.SelectedItem = supportedEncoding;
      }
      else
      {
        // Not found -> Encoding[0].
        comboBoxCodePage.SelectedIndex = 0;
      }
    }

    private void FillLocalesComboBox()
    {
      // Cleared first for the same reason as the code page list.
      comboBoxLocale.Items.Clear();

      // Settings.
      string[] supportedLocales = GALRALIX.Common.Settings.LocalesNames;

      // Only a blank item is added here; unlike the code page path, Text is left unset.
      if (supportedLocales.Length == 0)
      {
        // Empty.
        comboBoxLocale.Items.Add(" ");

        return;
      }

      comboBoxLocale.Items.AddRange(supportedLocales);

      // Last one.
      string supportedLocale = View.SearchSettings.ActiveLocale;

      // Unlike the code page, the saved locale is not checked against the list. If it is missing,
      // SelectedItem finds no match and the combo keeps its current selection.
      if (supportedLocale != string.Empty)
      {
        // Saved -> use it.
        comboBoxLocale.SelectedItem = supportedLocale;
      }
      else
      {
        // None saved -> Locale[0].
        comboBoxLocale.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// The file mask "*.*" is stored for All Files and Selected Files; the typed mask is kept only
    /// when File Mask is checked. Hex is stored both as bytes and as the display string.
    /// </summary>
    private void UpdateSearchParameters()
    {
      // Text.
      View.SearchSettings.SearchTextExpression = textBoxSearchText.Text;
      // Locale and code page are stored from the combo text even when those combos are disabled,
      // for example while Match Case is on.
      View.SearchSettings.ActiveLocale = comboBoxLocale.Text;

      View.SearchSettings.ActiveCodePage = comboBoxCodePage.Text;

      if (radioButtonAllFiles.Checked || radioButtonSelectedFiles.Checked)
      {
        View.SearchSettings.FileMask = "*.*";
      }
      else
      {
        View.SearchSettings.FileMask = textBoxFileMask.Text;
      }
          
      // Hex.
      View.SearchSettings.SearchHexExpression = textBoxSearchHex.HexData;
      View.SearchSettings.SearchHexExpressionAsString = textBoxSearchHex.Text;

      // Both flags false means plain file search, which is how InitFromView reads them back.
      View.SearchSettings.SearchText = radioButtonSearchText.Checked;
      View.SearchSettings.SearchHex = radioButtonSearchHex.Checked;

      View.SearchSettings.SaveHistory = checkBoxSaveHistory.Checked;
      View.SearchSettings.MatchCase = checkBoxMatchCase.Checked;
      View.SearchSettings.WholeWord = checkBoxWholeWord.Checked;
    }
    #endregion

    /// <summary>
    /// Updates all windows due to changes in data or settings.
    /// </summary>
    public void UpdateSettings()
    {
      // Update encodings.
      FillEncodingsComboBox();
      // Both Fill methods reselect the value saved in View.SearchSettings, so a combo choice not
      // yet written by UpdateSearchParameters is replaced.
      FillLocalesComboBox();
    }

    /// <summary>
    /// Resets the dialog controls only; View.SearchSettings keeps its values until the next start,
    /// except Save History, whose handler writes through at once.
    /// </summary>
    private void ClearAll()
    {
      checkBoxMatchCase.Checked = false;
      checkBoxSaveHistory.Checked = true;

      // This runs the Search Files handler, which enables Start and disables All Files and
      // Selected Files; the next line still checks All Files, since a disabled radio can be
      // checked from code.
      radioButtonSearchFiles.Checked = true;
      radioButtonAllFiles.Checked = true;
      checkBoxWholeWord.Checked = false;

      textBoxSearchHex.Enabled = false;
      textBoxSearchText.Enabled = false;

      textBoxSearchText.Text = string.Empty;
      textBoxFileMask.Text = "*.*";
      textBoxSearchHex.HexData = null;

      // Hide icon.
      textBoxSearchText.HideToolTip();
      textBoxSearchHex.HideToolTip();
    }

    /// <summary>
    /// File search always works by mask, so All Files and Selected Files are turned off and File
    /// Mask is forced on.
    /// </summary>
    private void DisableAllFilesAndSelectedFilesButtons()
    {
      if (radioButtonSearchFiles.Checked)
      {
        radioButtonAllFiles.Enabled = false;
        radioButtonSelectedFiles.Enabled = false;
        radioButtonFileMask.Checked = true;
      }
      else
      {
        // Other modes re-enable the two radios but leave File Mask checked until the user picks
        // another.
        radioButtonAllFiles.Enabled = true;
        radioButtonSelectedFiles.Enabled = true;
      }
    }

    private void SearchManager_SearchStarted()
    {
      // May be raised off the UI thread; EnableSearch does the marshalling.
      EnableSearch(false);
    }

    /// <summary>
    /// The bar, timer and status label are updated in one marshalled block; EnableSearch then
    /// marshals again to restore the idle layout and hide the bar.
    /// </summary>
    private void SearchManager_SearchFinished()
    {
      CrossThreadOperation.Invoke(this, delegate
      {
        progressSearchBar.Value = progressSearchBar.Maximum;
        timerStatus.Enabled = false;
        labelStatus.Text = ResourceManager.GetString("SearchDialog.Label.StatusReady");
      });
      EnableSearch(true);
    }

    private void SearchManager_ProgressChanged(int value)
    {
      CrossThreadOperation.Invoke(this, delegate
      {
        // Progress is capped at 96% of Maximum so the bar never looks full until SearchFinished
        // sets it to Maximum. Example: Maximum 250 gives a cap of 96 * 250 / 100 = 240. The
        // multiply comes before the divide so small maxima are not truncated to zero.
        progressSearchBar.Value = Math.Min(value, (96 * progressSearchBar.Maximum) / 100);
      });
    }

    /// <summary>
    /// Callback for StopGlobalSearchAsync. It may run on a worker thread, so Close is marshalled to
    /// the UI thread through CrossThreadOperation.
    /// </summary>
    private void SearchManager_SearchStoppedAsync(IAsyncResult asyncResult)
    {
      // Without a result there is nothing to complete, but the dialog still closes.
      if (asyncResult != null)
      {
        // Complete async operation.
        AsyncResult delegateResult = (AsyncResult)asyncResult;
        // The AsyncDelegate is cast to MethodInvoker, so this callback only fits a stop begun
        // through a MethodInvoker's BeginInvoke; EndInvoke completes that call and rethrows any
        // exception it raised.
        MethodInvoker invoker = (MethodInvoker)delegateResult.AsyncDelegate;

        invoker.EndInvoke(asyncResult);
      }

      CrossThreadOperation.Invoke(this, delegate
      {
        // Close runs SearchDialog_FormClosing again; this time SearchInProgress is expected to be
        // false, so the close goes through.
        Close();
      });
    }

    #region Operations button events
    /// <summary>
    /// One button serves both start and resume. While a search is in progress the click resumes it;
    /// otherwise settings are copied into View.SearchSettings before RunGlobalSearch reads them.
    /// </summary>
    private void buttonStart_Click(object sender, System.EventArgs e)
    {
      if (SearchManager.SearchInProgress)
      {
        // Resume search.
        buttonStart.Enabled = false;
        // Start is turned off before resuming so it cannot be clicked twice; Pause is turned back
        // on at the end of this method.
        SearchManager.ResumeSearch();
      }
      else
      {
        // Start search.
        if (radioButtonSearchText.Checked)
        {
          // text search
          if (textBoxSearchText.IsExpressionValid)
          {
            UpdateSearchParameters();
            // The first argument is the scope fixed at construction; the second asks for selected
            // files only, taken from the radio at click time.
            SearchManager.RunGlobalSearch(isSearchInSelectedNode_, radioButtonSelectedFiles.Checked);
          }
          else
          {
            MessageBox.Show(ResourceManager.GetString("SearchDialog.InvalidExpression.Message.Text"), ResourceManager.GetString("SearchDialog.InvalidExpression.Message.Title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
          }
        }
        else
        {
          // File and hex searches skip validation; an empty hex pattern is held back only because
          // Start is disabled through textBoxSearchHex_TextChanged.
          UpdateSearchParameters();
          SearchManager.RunGlobalSearch(isSearchInSelectedNode_, radioButtonSelectedFiles.Checked);
        }
      }

      // The Tag is reset so the animated dots restart from none.
      timerStatus.Enabled = true;
      timerStatus.Tag = "";
      labelStatus.Text = ResourceManager.GetString("SearchDialog.Label.StatusSearching");

      // Pause is turned on for both start and resume; buttonPause_Click is what turned it off.
      buttonPause.Enabled = true;
    }

    /// <summary>
    /// Pausing stops the dot animation and swaps which of Start and Pause is enabled, so Start
    /// becomes the resume button.
    /// </summary>
    private void buttonPause_Click(object sender, System.EventArgs e)
    {
      // Stop stays enabled while paused, so a paused search can still be ended.
      SearchManager.PauseGlobalSearch();

      timerStatus.Enabled = false;
      labelStatus.Text = ResourceManager.GetString("SearchDialog.Label.StatusPaused");

      buttonStart.Enabled = true;
      buttonPause.Enabled = false;
    }

    private void buttonStop_Click(object sender, System.EventArgs e)
    {
      // No controls change here; the idle layout returns only through
      // SearchManager_SearchFinished.
      SearchManager.StopGlobalSearch();
    }

    private void buttonClear_Click(object sender, System.EventArgs e)
    {
      ClearAll();

      // ClearAll leaves Search Files checked, which needs no expression, so Start is turned on.
      buttonStart.Enabled = true;
    }
    #endregion

    #region Check box and radio buttons events
    private void checkBoxSaveHistory_CheckedChanged(object sender, System.EventArgs e)
    {
        // Written through immediately, unlike the other options, which wait for
        // UpdateSearchParameters at start.
        View.SearchSettings.SaveHistory = checkBoxSaveHistory.Checked;
    }

    private void radioButtonSearchFiles_CheckedChanged(object sender, System.EventArgs e)
    {
      // CheckedChanged also fires on uncheck, so this enables Start while Search Files is losing
      // its check as well.
      buttonStart.Enabled = true;

      DisableAllFilesAndSelectedFilesButtons();
    }

    /// <summary>
    /// Start stays enabled with no expression only when neither text nor hex search is selected.
    /// </summary>
    private void radioButtonSearchText_CheckedChanged(object sender, System.EventArgs e) 
    {
      // Runs on both check and uncheck. Example: switching from Text to Files gives enable false,
      // turns the text controls off, and, since Hex is unchecked, turns Start on.
      bool enable = radioButtonSearchText.Checked;

      // Text.
      textBoxSearchText.Enabled = enable;
      checkBoxMatchCase.Enabled = enable;
      checkBoxWholeWord.Enabled = enable;
      comboBoxCodePage.Enabled = enable;
      buttonCodePage.Enabled = enable;
      // Same locale rule as EnableSearch: text mode and no Match Case.
      comboBoxLocale.Enabled = enable && !checkBoxMatchCase.Checked;
      buttonLocale.Enabled = enable && !checkBoxMatchCase.Checked;  
 
      if (enable)
      {
        // Check if we have anything in the text search.
        if (textBoxSearchText.Text == string.Empty)
        {
          // Empty
          buttonStart.Enabled = false;
        }
        else
        {
          // text is here
          buttonStart.Enabled = true;
        }        
      }
      else if (!radioButtonSearchHex.Checked)
      {
        // Global enable.
        buttonStart.Enabled = true;
      } 
    }

    private void radioButtonSearchHex_CheckedChanged(object sender, System.EventArgs e) 
    {
      // Hex.
      textBoxSearchHex.Enabled = radioButtonSearchHex.Checked;
      // Mirrors the text handler, but tests emptiness by byte count rather than by the displayed
      // string.
      if (radioButtonSearchHex.Checked)
      {
        // Check if we have anything in the hex search.
        if (textBoxSearchHex.HexData.Length == 0)
        {
          // Empty
          buttonStart.Enabled = false;
        }
        else
        {
          // Hex is here
          buttonStart.Enabled = true;
        }        
      }
      else if (!radioButtonSearchText.Checked)
      {
        // Global enable.
        buttonStart.Enabled = true;
      } 
    }

    /// <summary>
    /// Locale selection is turned off whenever Match Case is on.
    /// </summary>
    private void checkBoxMatchCase_CheckedChanged(object sender, System.EventArgs e)
    {
      // Only Match Case is consulted here; EnableSearch and radioButtonSearchText_CheckedChanged
      // also require Search Text for the locale controls.
      comboBoxLocale.Enabled = !checkBoxMatchCase.Checked;
      buttonLocale.Enabled = !checkBoxMatchCase.Checked;
    }
    #endregion

    #region Button events
    private void buttonCodePage_Click(object sender, System.EventArgs e)
    {
      // This dialog is passed as the owner; new list contents reach the combos when UpdateSettings
      // refills them.
      SearchManager.ShowSearchEncodings(this);
    }

    private void buttonLocale_Click(object sender, System.EventArgs e)
    {
      SearchManager.ShowSearchLocales(this);
    }
    #endregion

    #region Expression changed events
    /// <summary>
    /// Fires on any change, including code changes. Example: ClearAll empties the text, so Start
    /// goes off here, then buttonClear_Click turns it back on.
    /// </summary>
    private void textBoxSearchText_TextChanged(object sender, System.EventArgs e)
    {
      // Check if text isn't empty.
      if (textBoxSearchText.Text == string.Empty)
      {
        buttonStart.Enabled = false;
      }
      else
      {
        buttonStart.Enabled = true;
      }
    }

    /// <summary>
    /// Fires whenever the displayed hex changes, and Start follows whether any bytes remain.
    /// </summary>
    private void textBoxSearchHex_TextChanged(object sender, System.EventArgs e)
    {
      // Check if hex isn't empty.
      if (textBoxSearchHex.HexData.Length == 0)
      {
        buttonStart.Enabled = false;
      }
      else
      {
        buttonStart.Enabled = true;
      }
    }
    #endregion

    private void radioButtonFileMask_CheckedChanged(object sender, System.EventArgs e)
    {
      // Runs on check and uncheck, so choosing All Files or Selected Files disables the mask box.
      textBoxFileMask.Enabled = radioButtonFileMask.Checked;
    }

    /// <summary>
    /// Animates the "searching" label every 500 ms by appending dots from none up to three and then
    /// starting again. Tag holds the current dots; an empty or non-string Tag counts as none.
    /// </summary>
    private void timerStatus_Tick(object sender, System.EventArgs e)
    {
      string add = "";

      // Tag starts as the empty string from the designer and is reset on each start or resume.
      if (timerStatus.Tag is string)
      {
        add = timerStatus.Tag as string;
      }

      // Example trace: "" to "." to ".." to "...", then back to "", a four-step cycle that repeats
      // every two seconds at the 500 ms interval.
      if (add.Length >= 3)
      {
        add = "";
      }
      else
      {
        add += ".";
      }

      timerStatus.Tag = add;
      labelStatus.Text = ResourceManager.GetString("SearchDialog.Label.StatusSearching") + add;
    }

    /// <summary>
    /// Closing is refused while a search runs; the stop is requested asynchronously and
    /// SearchManager_SearchStoppedAsync calls Close again once it completes, so the second
    /// FormClosing passes because SearchInProgress is then false.
    /// </summary>
    private void SearchDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
      if (SearchManager.SearchInProgress)
      {
        // The cancel must be set here so the form stays open while the stop completes.
        e.Cancel = true;
        // The callback runs when the stop finishes, possibly on another thread, and then closes
        // the form.
        SearchManager.StopGlobalSearchAsync(new AsyncCallback(SearchManager_SearchStoppedAsync));
      }
    }
  }
}
