/*
 * Shows a tabbed options dialog that edits a copy of the global options. On OK it writes encodings
 * and locales into Common.Settings, saves the copy and installs a fresh copy as Common.Options.
 * The constructor localizes captions, fills the encoding and locale lists from resources with the
 * stored names ticked, and removes tabs or controls depending on the service. ShowDialog(Form)
 * makes the copy, hooks its Changed and Selected events to the path boxes and the Advanced button,
 * fills the plug-in list, runs the modal loop and then unhooks. While the dialog is open, check
 * boxes and the colour and folder pickers write straight into the copy, and the two ItemCheck
 * handlers keep the last ticked encoding or locale from being cleared by greying it.
 */
#region using

using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace GALRALIX.OptionsComponents
{
	public class OptionForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Working copy of Common.Options for one showing. It is null until ShowDialog(Form)
        /// creates it and is replaced on each call, so every handler that touches it assumes the
        /// dialog is open.
        /// </summary>
        private Options options;
        /// <summary>
        /// Shared by the plug-in, report and cases folder buttons. Each handler resets Description
        /// and SelectedPath before showing it, so nothing carries over from one button to another.
        /// </summary>
        private System.Windows.Forms.FolderBrowserDialog pathDialog;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Built once by GetImagesOptions in Init and given to the tab control; the designer's
        /// ImageIndex values index into it.
        /// </summary>
        private System.Windows.Forms.ImageList mainImagelist;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.TabPage tabpagePlugins;
        private System.Windows.Forms.Button buttonPluginAdvanced;
        private System.Windows.Forms.ListBox listboxPlugin;
        private System.Windows.Forms.Label labelPluginInformation;
        private System.Windows.Forms.GroupBox groupboxPluginDivider;
        private System.Windows.Forms.Label labelPluginNote;
        private System.Windows.Forms.Button buttonPluginPath;
        private System.Windows.Forms.Label labelPluginPath;
        private System.Windows.Forms.TextBox editPluginPath;
        private System.Windows.Forms.TabPage tabpageReports;
        private System.Windows.Forms.Button buttonReportPath;
        private System.Windows.Forms.Label labelReportPath;
        private System.Windows.Forms.TextBox editReportPath;
        private System.Windows.Forms.TabControl tabcontrolOptions;
        private System.Windows.Forms.TabPage tabpageLogs;
        private System.Windows.Forms.CheckBox checkBoxSerialLog;
        private System.Windows.Forms.CheckBox checkBoxPluginLog;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TabPage tabPageAutoSorting;
        private System.Windows.Forms.TabPage tabPageEncodings;
        private System.Windows.Forms.TabPage tabPageLocales;
        private System.Windows.Forms.TabPage tabPageSearchColor;
        /// <summary>
        /// Both checked lists are Sorted and use CheckOnClick, so a single click raises ItemCheck.
        /// Their items are plain strings from the resource manager.
        /// </summary>
        private System.Windows.Forms.CheckedListBox checkedLBEncodings;
        private System.Windows.Forms.CheckedListBox checkedLBLocales;
        private System.Windows.Forms.ColorDialog colorDialog;
        private System.Windows.Forms.Label labelSearchColor;
        private System.Windows.Forms.Button buttonSelectColor;
        private System.Windows.Forms.CheckBox checkBoxOpenReport;
        private System.Windows.Forms.CheckBox checkBoxDeepSorter;
        private System.Windows.Forms.OpenFileDialog fileDialog;
        private System.Windows.Forms.TabPage tabPageCases;
        private System.Windows.Forms.Button buttonCasesPath;
        private System.Windows.Forms.TextBox textBoxCasesPath;
        private System.Windows.Forms.Label label1;
	
		public OptionForm()
		{
			// Must run first, because Init and InitCaptions write into the controls it creates and
			// overwrite its English design-time text.
			InitializeComponent();
			// The encoding and locale lists are filled here once, not on each ShowDialog, so a
			// form shown twice keeps the ticks left from its earlier showing.
			Init();
		}

        private void Init()
		{			
			InitCaptions();
			InitEncodings();
			InitLocales();
			// Read from the global options because the working copy does not exist yet. The button
			// background shows the colour, and the dialog opens on it.
			this.buttonSelectColor.BackColor = Common.Options.SearchColor;
			this.colorDialog.Color = Common.Options.SearchColor;
			// ImageIndex on each tab refers to this order: plug-ins 0, reports 1, logs 2, sorter
			// 3, encodings 4, locales 5, search colour 6, cases 7. Reordering the images changes
			// the tab icons.
			mainImagelist=GetImagesOptions();
			tabcontrolOptions.ImageList = mainImagelist;
			// The sorter tab is removed entirely for this service, but DeepSorter is still loaded
			// into and saved from its check box.
			if(Common.Service==Model.Data.ServiceEnum.Decryptor)
            {
                tabcontrolOptions.Controls.Remove(this.tabPageAutoSorting);
            }
			if (Common.Service == Model.Data.ServiceEnum.SIMCardSeizure)
			{
				// The check box is only detached from the tab. The copy keeps its stored SerialLog
				// because nothing on the form can change it.
				this.tabpageLogs.Controls.Remove(this.checkBoxSerialLog);
			}
			// These replace the designer's XSLT filter and title; InitCaptions has already set the
			// same title.
			fileDialog.Filter = Common.ResourceManager.GetString("OptionsForm.fileDialog.Filter");
			fileDialog.Title = Common.ResourceManager.GetString("OptionsForm.fileDialog.Title");
        }
		
		/// <summary>
		/// Resource keys use both the OptionForm. and OptionsForm. prefixes, so a new caption must
		/// use the exact key the resources hold. The Cases tab, its label and the OK button keep
		/// their designer text.
		/// </summary>
		private void InitCaptions()
		{		
			buttonClose.Text = Common.ResourceManager.GetString("OptionForm.buttonClose.Text");
			tabpagePlugins.Text = Common.ResourceManager.GetString("OptionForm.tabpagePlugins.Text");
			tabpagePlugins.ToolTipText = Common.ResourceManager.GetString("OptionForm.tabpagePlugins.ToolTipText");
			buttonPluginAdvanced.Text = Common.ResourceManager.GetString("OptionForm.buttonPluginAdvanced.Text");
			labelPluginInformation.Text = Common.ResourceManager.GetString("OptionForm.labelPluginInformation.Text");
			labelPluginNote.Text = Common.ResourceManager.GetString("OptionForm.labelPluginNote.Text");
			labelPluginPath.Text = Common.ResourceManager.GetString("OptionForm.labelPluginPath.Text");
			tabpageReports.Text = Common.ResourceManager.GetString("OptionForm.tabpageReports.Text");
			labelReportPath.Text = Common.ResourceManager.GetString("OptionForm.labelReportPath.Text");
			tabpageLogs.Text = Common.ResourceManager.GetString("OptionsForm.tabPageLogs.Text");
			checkBoxPluginLog.Text = Common.ResourceManager.GetString("OptionForm.checkBoxPluginLog.Text");
			this.toolTip.SetToolTip(this.checkBoxPluginLog,Common.ResourceManager.GetString("OptionForm.checkBoxPluginLog.ToolTipText"));
			checkBoxSerialLog.Text = Common.ResourceManager.GetString("OptionForm.checkBoxSerialLog.Text");
			this.toolTip.SetToolTip(this.checkBoxSerialLog,Common.ResourceManager.GetString("OptionForm.checkBoxSerialLog.ToolTipText"));
			tabPageAutoSorting.Text = Common.ResourceManager.GetString("OptionsForm.tabPageAutoSorting.Text");
			this.fileDialog.Title = Common.ResourceManager.GetString("OptionsForm.fileDialog.Title");
			this.Text = Common.ResourceManager.GetString("OptionForm.Text");
			tabPageEncodings.Text = Common.ResourceManager.GetString("OptionsForm.tabPageEncodings.Text");
			tabPageLocales.Text = Common.ResourceManager.GetString("OptionsForm.tabPageLocales.Text");
			tabPageSearchColor.Text = Common.ResourceManager.GetString("OptionsForm.tabPageSearchColor.Text");
			labelSearchColor.Text = Common.ResourceManager.GetString("OptionsForm.labelSearchColor.Text");
			checkBoxOpenReport.Text = Common.ResourceManager.GetString("OptionsForm.checkBoxOpenReport.Text");
			this.toolTip.SetToolTip(this.checkBoxOpenReport,Common.ResourceManager.GetString("OptionsForm.checkBoxOpenReport.ToolTip"));
		}

        /// <summary>
        /// Builds a new 16 by 16, 32-bit list on every call. Init calls it once per form and keeps
        /// the result in mainImagelist.
        /// </summary>
        private System.Windows.Forms.ImageList GetImagesOptions()
		{
			return new System.Windows.Forms.ImageList()
			{
				ColorDepth=System.Windows.Forms.ColorDepth.Depth32Bit, 
				ImageSize=new System.Drawing.Size(16,16), 
				TransparentColor=System.Drawing.Color.Transparent,
				Images=
				{
					Common.ResourceManager.GetImage("MainMenu.Components.ico"),
					Common.ResourceManager.GetImage("ToolbarXP.Report.ico"),
					Common.ResourceManager.GetImage("ToolbarXP.Logs.ico"),
					Common.ResourceManager.GetImage("GUIXP.Sorter.ico"),
					Common.ResourceManager.GetImage("GUIXP.Encodings.ico"),
					Common.ResourceManager.GetImage("GUIXP.Locales.ico"),
					Common.ResourceManager.GetImage("GUIXP.SearchColor.ico"),
					Common.ResourceManager.GetImage("TreeViewXP.Binary.ico")
				}
			};		
		}
	
		/// <summary>
		/// Ticks each item whose text equals a stored name. The comparison is ordinal string
		/// equality, so a difference in case or spacing leaves the item unticked. A stored name
		/// with no matching item is not shown, and it is dropped the next time OK saves, because
		/// saving writes only ticked items.
		/// </summary>
		private void InitEncodings ()
		{
            string[] encodings = Common.ResourceManager.GetEncodings();
			// The list is Sorted, so indexes do not follow the array order. Items are matched to
			// settings by text, and a duplicate name just checks the same item twice.
			checkedLBEncodings.Items.AddRange(encodings);
			// Example: items {A, B, C} with stored names {C, X} tick only C, and after OK the
			// stored names become {C}.
			for (int i = 0; i < checkedLBEncodings.Items.Count; i++)
			{
                foreach (string str in Common.Settings.EncodingsNames)
                {
                    if (str == checkedLBEncodings.Items[i].ToString())
                    {
                        // ItemCheck is already attached by InitializeComponent, so this runs the
                        // handler. Because it only checks items, the handler takes the branch that
                        // restores Checked.
                        checkedLBEncodings.SetItemChecked(i, true);
                    }
                }
			}
		}

		/// <summary>
		/// Same matching as InitEncodings, applied to the locale list.
		/// </summary>
		private void InitLocales() 
		{
            string[] locales = Common.ResourceManager.GetLocales();
			checkedLBLocales.Items.AddRange(locales);
			for (int i = 0; i < checkedLBLocales.Items.Count; i++)
			{
                foreach (string str in Common.Settings.LocalesNames)
                {
                    if (str == checkedLBLocales.Items[i].ToString())
                    {
                        checkedLBLocales.SetItemChecked(i, true);
                    }
                }
			}
		}


		/// <summary>
		/// Replaces the stored names wholesale. The new array follows the list's sorted order, not
		/// the order the names were stored in, and it is empty if nothing is ticked.
		/// </summary>
		private void SaveEncodings()
		{
            // CheckedItems also holds Indeterminate items, so a greyed last item is still saved.
            // ToArray(typeof(string)) requires every item to be a string, which holds because the
            // list is filled from a string array.
            ArrayList list = new ArrayList((ICollection)checkedLBEncodings.CheckedItems);
            Common.Settings.EncodingsNames = (string[])list.ToArray(typeof(string));
		}

		/// <summary>
		/// Same as SaveEncodings, for the locale list.
		/// </summary>
		private void SaveLocales()
		{
            ArrayList list=new ArrayList((ICollection)checkedLBLocales.CheckedItems);
            Common.Settings.LocalesNames = (string[])list.ToArray(typeof(string));
        }

        /// <summary>
        /// The new path goes only into the copy, so the form's Cancel discards it. Cancelling the
        /// folder dialog leaves the path unchanged.
        /// </summary>
        private void PluginsPathBtnClicked(object sender, System.EventArgs e)
        {
            pathDialog.Description = Common.ResourceManager.GetString("OptionForm.pathDialog.Description.Plugins");
            // Falls back to an empty start folder if reading the stored path throws.
            try
            {
                pathDialog.SelectedPath = options.Plugins.Path;
            }
            catch (Exception)
            {
                pathDialog.SelectedPath = "";
            }
            if (pathDialog.ShowDialog() == DialogResult.OK)
            {
                // The text box is not set here; only PluginsChanged, hooked to Changed in
                // ShowDialog, updates it.
                options.Plugins.Path = pathDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Same pattern as the plug-in path; the report text box is left to ReportsChanged.
        /// </summary>
        private void ReportsPathBtnClicked(object sender, System.EventArgs e)
        {
            pathDialog.Description = Common.ResourceManager.GetString("OptionForm.pathDialog.Description.Reports");
            try
            {
                pathDialog.SelectedPath = options.Reports.Path;
            }
            catch (Exception)
            {
                pathDialog.SelectedPath = "";
            }
            if (pathDialog.ShowDialog() == DialogResult.OK)
            {
                options.Reports.Path = pathDialog.SelectedPath;
            }
        }
		
		/// <summary>
		/// Same pattern again for the cases folder, whose text box is left to Cases_Changed.
		/// </summary>
		private void buttonCasesPath_Click(object sender, System.EventArgs e)
		{
			this.pathDialog.Description =  Common.ResourceManager.GetString("OptionForm.pathDialog.Description.Cases");
            try
            {
                this.pathDialog.SelectedPath = options.Cases.Path;
            }
            catch (Exception)
            {
                this.pathDialog.SelectedPath = "";
            }
            if (this.pathDialog.ShowDialog() == DialogResult.OK)
            {
                options.Cases.Path = this.pathDialog.SelectedPath;
            }
		}

        /// <summary>
        /// Setting DialogResult on a modal form already ends its modal loop. ShowDialog then
        /// returns Cancel and drops the copy, and the encoding and locale settings stay as they
        /// were because only OK saves them.
        /// </summary>
        private void CancelBtnClicked(object sender, System.EventArgs e)
        {
			this.DialogResult = DialogResult.Cancel;
            Close();
        }

        private void OkBtnClicked(object sender, System.EventArgs e)
        {
            // DialogResult is set before saving, so even if saving throws, the message is shown
            // and the form still closes with OK, and ShowDialog then commits the copy.
            DialogResult = DialogResult.OK;
            try
            {
                // Encodings and locales go straight into Common.Settings, not the copy. If
                // options.Save throws, they stay written but AcceptEncodingsChanges is skipped.
                SaveEncodings();
                SaveLocales();
                options.Save();
                Common.Manager.AcceptEncodingsChanges();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Configuration", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            Close();
        }

        /// <summary>
        /// The list is OwnerDrawFixed with 15-pixel rows, so this paints every row: the background,
        /// then the plug-in's Name rather than its ToString, then the focus rectangle.
        /// </summary>
        private void PluginsListBoxDrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            // Index is -1 when the list is empty.
            if (e.Index >= 0)
            {
                Plugin plugin = listboxPlugin.Items[e.Index] as Plugin;
                e.DrawBackground();
                Brush sb;
                // Plug-ins that are not initialized are drawn dark grey, except while selected.
                if (plugin.Initialized) sb = (e.State & DrawItemState.Selected) == DrawItemState.Selected ? SystemBrushes.HighlightText : SystemBrushes.ControlText;
                else sb = (e.State & DrawItemState.Selected) == DrawItemState.Selected ? SystemBrushes.HighlightText : Brushes.DarkGray;
                e.Graphics.DrawString(plugin.Name, e.Font, sb, e.Bounds, StringFormat.GenericDefault);
                e.DrawFocusRectangle();
            }
        }

        private void PluginsListBoxSelectedValueChanged(object sender, System.EventArgs e)
        {
            // SelectedItem is null when nothing is selected. Select(null) then reaches
            // PluginsSelected and disables the Advanced button.
            Plugin plugin = listboxPlugin.SelectedItem as Plugin;
            options.Plugins.Select(plugin);
        }

        /// <summary>
        /// Unlike double-click and Enter, this has no selection check of its own. PluginsSelected
        /// keeps the button disabled while nothing is selected.
        /// </summary>
        private void PluginsAdvancedBtnClick(object sender, System.EventArgs e)
        {
            AdvancedPluginForm advancedPluginForm = new AdvancedPluginForm();
			advancedPluginForm.Show(this,options.Plugins.SelectedPluginItem);
        }

        /// <summary>
        /// Example with A and B ticked: unticking A arrives with CheckedItems.Count 2, so A and B
        /// both turn Indeterminate. The count stays 2, so A takes its Unchecked value and B stays
        /// grey. Clicking grey B next arrives as Unchecked with a count of 1, so NewValue becomes
        /// Indeterminate and B stays ticked. Ticking any item takes the other branch and turns B
        /// back to Checked. With three items ticked, unticking one also takes that branch.
        /// </summary>
        private void checkedLBEncodings_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			checkedLBEncodings.ItemCheck -= new System.Windows.Forms.ItemCheckEventHandler(this.checkedLBEncodings_ItemCheck);	
			// SetItemCheckState below raises ItemCheck again, so the handler is detached for the
			// duration and reattached at the end. ItemCheck fires before the state changes, so
			// CheckedItems still counts the item being clicked, and CheckedItems includes
			// Indeterminate items.
			if(checkedLBEncodings.CheckedItems.Count<=2&e.NewValue == CheckState.Unchecked)
			{
				// GetItemChecked is true for Checked and Indeterminate alike, so every counted
				// item is greyed, not just the one that will remain.
				for(int i=0;i<checkedLBEncodings.Items.Count;i++)
				{	
					if(checkedLBEncodings.GetItemChecked(i))
					{
						checkedLBEncodings.SetItemCheckState(i,CheckState.Indeterminate);
					}
				}
				// A count of 1 means the clicked item is the only one left, so its change becomes
				// Indeterminate instead of Unchecked.
				if(checkedLBEncodings.CheckedItems.Count==1)
				{
					e.NewValue = CheckState.Indeterminate;
				}
			}
			else
			{
				// Reached when ticking an item, or when three or more items are counted. Any grey
				// item is restored, because it is no longer the only one left.
				for(int i=0;i<checkedLBEncodings.Items.Count;i++)
				{
					if(checkedLBEncodings.GetItemCheckState(i)==CheckState.Indeterminate)
					{	
						checkedLBEncodings.SetItemCheckState(i,CheckState.Checked);
					}
					
				}
			}
			checkedLBEncodings.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedLBEncodings_ItemCheck);
		}

		/// <summary>
		/// Same rule as checkedLBEncodings_ItemCheck, applied to the locale list, including the
		/// detach and reattach around it.
		/// </summary>
		private void checkedLBLocales_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			checkedLBLocales.ItemCheck -= new System.Windows.Forms.ItemCheckEventHandler(this.checkedLBLocales_ItemCheck);	
			if(checkedLBLocales.CheckedItems.Count<=2&e.NewValue == CheckState.Unchecked)
			{
				for(int i=0;i<checkedLBLocales.Items.Count;i++)
				{	
					if(checkedLBLocales.GetItemChecked(i))
					{
						checkedLBLocales.SetItemCheckState(i,CheckState.Indeterminate);
					}
				}
				if(checkedLBLocales.CheckedItems.Count==1)
				{
					e.NewValue = CheckState.Indeterminate;
				}
			}
			else
			{
				for(int i=0;i<checkedLBLocales.Items.Count;i++)
				{
					if(checkedLBLocales.GetItemCheckState(i)==CheckState.Indeterminate)
					{	
						checkedLBLocales.SetItemCheckState(i,CheckState.Checked);
					}					
				}
			}
			checkedLBLocales.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedLBLocales_ItemCheck);
		}

        /// <summary>
        /// Each check box writes into the copy at once, so the change becomes global only when OK
        /// leads ShowDialog to store the copy.
        /// </summary>
        private void checkBoxSerialLog_CheckedChanged(object sender, System.EventArgs e)
        {
			options.SerialLog = checkBoxSerialLog.Checked;
        }

        private void checkBoxPluginLog_CheckedChanged(object sender, System.EventArgs e)
        {
			options.PluginLog = checkBoxPluginLog.Checked;
        }

		/// <summary>
		/// The dialog opens on its current Color, which Init seeds and each accepted choice
		/// updates. On Cancel, neither the copy nor the button changes.
		/// </summary>
		private void buttonSelectColor_Click(object sender, System.EventArgs e)
		{
			if(colorDialog.ShowDialog()==DialogResult.OK)
			{
				// The button's background doubles as the preview of the chosen colour.
				options.SearchColor=colorDialog.Color;
				buttonSelectColor.BackColor = colorDialog.Color;
			}
		}

		private void checkBoxOpenReport_CheckedChanged(object sender, System.EventArgs e)
		{
			options.OpenReport = checkBoxOpenReport.Checked;
		}

		/// <summary>
		/// Opens the same advanced form as the Advanced button, but only when a plug-in is
		/// selected.
		/// </summary>
		private void PluginsListBoxDoubleClick(object sender, System.EventArgs e)
		{
			if(options.Plugins.SelectedPluginItem!=null)
			{
				AdvancedPluginForm advancedPluginForm = new AdvancedPluginForm();
				advancedPluginForm.Show(this, options.Plugins.SelectedPluginItem);
			}
		}

		/// <summary>
		/// Keys.Enter is 13 and Keys.LineFeed is 10, and either key opens the advanced form for the
		/// selected plug-in.
		/// </summary>
		private void PluginsListBoxKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Handled is set only when a plug-in is selected, so Enter with no selection passes
			// through to the form.
			if(e.KeyValue==(char)(Keys.Enter)|e.KeyValue==(char)(Keys.LineFeed))
			{
				if(options.Plugins.SelectedPluginItem!=null)
				{
					e.Handled=true;
					AdvancedPluginForm advancedPluginForm = new AdvancedPluginForm();
					advancedPluginForm.Show(this, options.Plugins.SelectedPluginItem);
				}
			}
		}

		private void checkBoxDeepSorter_CheckedChanged(object sender, System.EventArgs e)
		{
			options.DeepSorter = checkBoxDeepSorter.Checked;	
		}

		/// <summary>
		/// These handlers are raised through the copy's Changed events, including any raised during
		/// Refresh. Each mirrors a path into its read-only text box, which is never edited
		/// directly.
		/// </summary>
		private void PluginsChanged()
        {
            editPluginPath.Text = options.Plugins.Path;
        }

        private void ReportsChanged()
        {
            editReportPath.Text = options.Reports.Path;
        }
		
		private void Cases_Changed()
		{
			textBoxCasesPath.Text = options.Cases.Path;
		}

        /// <summary>
        /// Wired to the copy's Selected event. Select(null) from ShowDialog and an empty list
        /// selection both disable the Advanced button.
        /// </summary>
        private void PluginsSelected(Plugin plugin)
        {
            buttonPluginAdvanced.Enabled = plugin != null;
        }
		
		/// <summary>
		/// Runs when the form loads inside ShowDialog, after the copy exists. The designer's
		/// default tick on the open-report box is overwritten here.
		/// </summary>
		protected override void OnLoad(System.EventArgs e)
		{			
			// Setting Checked raises CheckedChanged, which writes the same value back into the
			// copy.
			checkBoxSerialLog.Checked = options.SerialLog;
			checkBoxPluginLog.Checked = options.PluginLog;
			this.checkBoxOpenReport.Checked = options.OpenReport;
			this.checkBoxDeepSorter.Checked = options.DeepSorter;
			base.OnLoad (e);
		}
		
		/// <summary>
		/// Goes through ShowDialog(Form), so the copy, events and plug-in list are set up as usual.
		/// The chosen tab also stays selected for later showings.
		/// </summary>
		public DialogResult ShowEncodingsDialog(Form parent)
		{
			// The tab is chosen before showing so the dialog opens directly on it.
			this.tabcontrolOptions.SelectedTab = tabPageEncodings;
			return this.ShowDialog(parent);
		}

		public DialogResult ShowLocalesDialog(Form parent)
		{
			this.tabcontrolOptions.SelectedTab = tabPageLocales;
			return this.ShowDialog(parent);
		}
	
        public DialogResult ShowDialog(Form parent)
        {        
            // The dialog edits a copy, so Cancel leaves Common.Options untouched. On OK a new copy
            // is stored, so the global instance never carries this form's handlers. Callers must
            // come through this overload or the two tab-specific ones, because the inherited
            // ShowDialog() leaves options null, and OnLoad dereferences it.
            options = new Options(Common.Options);
            //Обработчики событий для оповещения о смене пути
            options.Plugins.Changed += new Options.ChangedEvent(PluginsChanged);
            options.Reports.Changed += new Options.ChangedEvent(ReportsChanged);
			options.Cases.Changed += new Options.ChangedEvent(Cases_Changed);
            options.Plugins.Selected += new Plugins.SelectedEvent(PluginsSelected);
            // Handlers are attached before Refresh, so any Changed or Selected raised during it
            // already reaches the text boxes and the Advanced button.
            options.Refresh();
			// Drops the designer's placeholder strings and items from an earlier showing. The list
			// must hold only Plugin objects, because drawing casts each item to Plugin.
			this.listboxPlugin.Items.Clear();
            // Adds the copy's Plugin objects themselves, so SelectedItem can be passed straight to
            // Select.
            foreach (Plugin plugin in options.Plugins.PluginItems)
            {
                listboxPlugin.Items.Add(plugin);
            }
            // The dialog starts with no selection, so PluginsSelected disables Advanced until a
            // row is chosen.
            options.Plugins.Select(null);
            // Blocks until the form closes; the OK and Cancel handlers set the result returned
            // here.
            DialogResult dialogResult = base.ShowDialog(parent);
			if (dialogResult == DialogResult.OK)
            {
                Common.Options = new Options(options);
            }
            // Detached so the copy does not keep calling into this form after it closes.
            options.Plugins.Selected -= new Plugins.SelectedEvent(PluginsSelected);
            // Removal with new delegate instances works because delegates compare equal by target
            // and method.
            options.Plugins.Changed -= new Options.ChangedEvent(PluginsChanged);
            options.Reports.Changed -= new Options.ChangedEvent(ReportsChanged);
			options.Cases.Changed -= new Options.ChangedEvent(Cases_Changed);
            return dialogResult;
        }
	
		/// <summary>
		/// Designer layout. It wires every event handler, including ItemCheck on both lists, before
		/// Init fills them, so the ticks set in InitEncodings and InitLocales already pass through
		/// those handlers. The plug-in list's two placeholder strings are cleared in ShowDialog,
		/// and the open-report box starts ticked until OnLoad sets it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionForm));
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.pathDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.tabcontrolOptions = new System.Windows.Forms.TabControl();
			this.tabpagePlugins = new System.Windows.Forms.TabPage();
			this.buttonPluginAdvanced = new System.Windows.Forms.Button();
			this.listboxPlugin = new System.Windows.Forms.ListBox();
			this.labelPluginInformation = new System.Windows.Forms.Label();
			this.groupboxPluginDivider = new System.Windows.Forms.GroupBox();
			this.labelPluginNote = new System.Windows.Forms.Label();
			this.buttonPluginPath = new System.Windows.Forms.Button();
			this.labelPluginPath = new System.Windows.Forms.Label();
			this.editPluginPath = new System.Windows.Forms.TextBox();
			this.tabpageReports = new System.Windows.Forms.TabPage();
			this.checkBoxOpenReport = new System.Windows.Forms.CheckBox();
			this.buttonReportPath = new System.Windows.Forms.Button();
			this.labelReportPath = new System.Windows.Forms.Label();
			this.editReportPath = new System.Windows.Forms.TextBox();
			this.tabpageLogs = new System.Windows.Forms.TabPage();
			this.checkBoxPluginLog = new System.Windows.Forms.CheckBox();
			this.checkBoxSerialLog = new System.Windows.Forms.CheckBox();
			this.tabPageCases = new System.Windows.Forms.TabPage();
			this.buttonCasesPath = new System.Windows.Forms.Button();
			this.textBoxCasesPath = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.tabPageAutoSorting = new System.Windows.Forms.TabPage();
			this.checkBoxDeepSorter = new System.Windows.Forms.CheckBox();
			this.tabPageEncodings = new System.Windows.Forms.TabPage();
			this.checkedLBEncodings = new System.Windows.Forms.CheckedListBox();
			this.tabPageLocales = new System.Windows.Forms.TabPage();
			this.checkedLBLocales = new System.Windows.Forms.CheckedListBox();
			this.tabPageSearchColor = new System.Windows.Forms.TabPage();
			this.buttonSelectColor = new System.Windows.Forms.Button();
			this.labelSearchColor = new System.Windows.Forms.Label();
			this.fileDialog = new System.Windows.Forms.OpenFileDialog();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.colorDialog = new System.Windows.Forms.ColorDialog();
			this.tabcontrolOptions.SuspendLayout();
			this.tabpagePlugins.SuspendLayout();
			this.tabpageReports.SuspendLayout();
			this.tabpageLogs.SuspendLayout();
			this.tabPageCases.SuspendLayout();
			this.tabPageAutoSorting.SuspendLayout();
			this.tabPageEncodings.SuspendLayout();
			this.tabPageLocales.SuspendLayout();
			this.tabPageSearchColor.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOk.Location = new System.Drawing.Point(104, 344);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(75, 23);
			this.buttonOk.TabIndex = 2;
			this.buttonOk.Text = "OK";
			this.buttonOk.Click += new System.EventHandler(this.OkBtnClicked);
			// 
			// buttonClose
			// 
			this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonClose.Location = new System.Drawing.Point(192, 344);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 23);
			this.buttonClose.TabIndex = 3;
			this.buttonClose.Text = "Close";
			this.buttonClose.Click += new System.EventHandler(this.CancelBtnClicked);
			// 
			// pathDialog
			// 
			this.pathDialog.ShowNewFolderButton = false;
			// 
			// tabcontrolOptions
			// 
			this.tabcontrolOptions.Controls.Add(this.tabpagePlugins);
			this.tabcontrolOptions.Controls.Add(this.tabpageReports);
			this.tabcontrolOptions.Controls.Add(this.tabpageLogs);
			this.tabcontrolOptions.Controls.Add(this.tabPageCases);
			this.tabcontrolOptions.Controls.Add(this.tabPageAutoSorting);
			this.tabcontrolOptions.Controls.Add(this.tabPageEncodings);
			this.tabcontrolOptions.Controls.Add(this.tabPageLocales);
			this.tabcontrolOptions.Controls.Add(this.tabPageSearchColor);
			this.tabcontrolOptions.HotTrack = true;
			this.tabcontrolOptions.ItemSize = new System.Drawing.Size(49, 20);
			this.tabcontrolOptions.Location = new System.Drawing.Point(8, 8);
			this.tabcontrolOptions.Name = "tabcontrolOptions";
			this.tabcontrolOptions.SelectedIndex = 0;
			this.tabcontrolOptions.Size = new System.Drawing.Size(352, 328);
			this.tabcontrolOptions.TabIndex = 0;
			// 
			// tabpagePlugins
			// 
			this.tabpagePlugins.Controls.Add(this.buttonPluginAdvanced);
			this.tabpagePlugins.Controls.Add(this.listboxPlugin);
			this.tabpagePlugins.Controls.Add(this.labelPluginInformation);
			this.tabpagePlugins.Controls.Add(this.groupboxPluginDivider);
			this.tabpagePlugins.Controls.Add(this.labelPluginNote);
			this.tabpagePlugins.Controls.Add(this.buttonPluginPath);
			this.tabpagePlugins.Controls.Add(this.labelPluginPath);
			this.tabpagePlugins.Controls.Add(this.editPluginPath);
			this.tabpagePlugins.ImageIndex = 0;
			this.tabpagePlugins.Location = new System.Drawing.Point(4, 24);
			this.tabpagePlugins.Name = "tabpagePlugins";
			this.tabpagePlugins.Size = new System.Drawing.Size(344, 300);
			this.tabpagePlugins.TabIndex = 0;
			this.tabpagePlugins.Text = "Plug-ins";
			this.tabpagePlugins.ToolTipText = "Plug-in Options";
			this.tabpagePlugins.UseVisualStyleBackColor = true;
			// 
			// buttonPluginAdvanced
			// 
			this.buttonPluginAdvanced.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonPluginAdvanced.Location = new System.Drawing.Point(208, 264);
			this.buttonPluginAdvanced.Name = "buttonPluginAdvanced";
			this.buttonPluginAdvanced.Size = new System.Drawing.Size(96, 23);
			this.buttonPluginAdvanced.TabIndex = 10;
			this.buttonPluginAdvanced.Text = "Advanced...";
			this.buttonPluginAdvanced.Click += new System.EventHandler(this.PluginsAdvancedBtnClick);
			// 
			// listboxPlugin
			// 
			this.listboxPlugin.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.listboxPlugin.ItemHeight = 15;
			this.listboxPlugin.Items.AddRange(new object[] {
            "dsfdf",
            "sdffsd"});
			this.listboxPlugin.Location = new System.Drawing.Point(16, 144);
			this.listboxPlugin.Name = "listboxPlugin";
			this.listboxPlugin.Size = new System.Drawing.Size(304, 109);
			this.listboxPlugin.TabIndex = 9;
			this.listboxPlugin.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.PluginsListBoxDrawItem);
			this.listboxPlugin.DoubleClick += new System.EventHandler(this.PluginsListBoxDoubleClick);
			this.listboxPlugin.SelectedValueChanged += new System.EventHandler(this.PluginsListBoxSelectedValueChanged);
			this.listboxPlugin.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PluginsListBoxKeyDown);
			// 
			// labelPluginInformation
			// 
			this.labelPluginInformation.AutoSize = true;
			this.labelPluginInformation.Location = new System.Drawing.Point(16, 120);
			this.labelPluginInformation.Name = "labelPluginInformation";
			this.labelPluginInformation.Size = new System.Drawing.Size(122, 13);
			this.labelPluginInformation.TabIndex = 8;
			this.labelPluginInformation.Text = "Currently loaded plug-ins";
			// 
			// groupboxPluginDivider
			// 
			this.groupboxPluginDivider.Location = new System.Drawing.Point(144, 126);
			this.groupboxPluginDivider.Name = "groupboxPluginDivider";
			this.groupboxPluginDivider.Size = new System.Drawing.Size(176, 3);
			this.groupboxPluginDivider.TabIndex = 7;
			this.groupboxPluginDivider.TabStop = false;
			// 
			// labelPluginNote
			// 
			this.labelPluginNote.Location = new System.Drawing.Point(24, 80);
			this.labelPluginNote.Name = "labelPluginNote";
			this.labelPluginNote.Size = new System.Drawing.Size(282, 40);
			this.labelPluginNote.TabIndex = 6;
			this.labelPluginNote.Text = "Note: Device Seizure needs to be restarted for the changes to take effect";
			// 
			// buttonPluginPath
			// 
			this.buttonPluginPath.Image = ((System.Drawing.Image)(resources.GetObject("buttonPluginPath.Image")));
			this.buttonPluginPath.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonPluginPath.Location = new System.Drawing.Point(298, 37);
			this.buttonPluginPath.Name = "buttonPluginPath";
			this.buttonPluginPath.Size = new System.Drawing.Size(24, 24);
			this.buttonPluginPath.TabIndex = 5;
			this.buttonPluginPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonPluginPath.Click += new System.EventHandler(this.PluginsPathBtnClicked);
			// 
			// labelPluginPath
			// 
			this.labelPluginPath.Location = new System.Drawing.Point(24, 16);
			this.labelPluginPath.Name = "labelPluginPath";
			this.labelPluginPath.Size = new System.Drawing.Size(196, 16);
			this.labelPluginPath.TabIndex = 4;
			this.labelPluginPath.Text = "Plug-in Directory";
			// 
			// editPluginPath
			// 
			this.editPluginPath.Location = new System.Drawing.Point(16, 40);
			this.editPluginPath.Name = "editPluginPath";
			this.editPluginPath.ReadOnly = true;
			this.editPluginPath.Size = new System.Drawing.Size(272, 20);
			this.editPluginPath.TabIndex = 3;
			// 
			// tabpageReports
			// 
			this.tabpageReports.Controls.Add(this.checkBoxOpenReport);
			this.tabpageReports.Controls.Add(this.buttonReportPath);
			this.tabpageReports.Controls.Add(this.labelReportPath);
			this.tabpageReports.Controls.Add(this.editReportPath);
			this.tabpageReports.ImageIndex = 1;
			this.tabpageReports.Location = new System.Drawing.Point(4, 24);
			this.tabpageReports.Name = "tabpageReports";
			this.tabpageReports.Size = new System.Drawing.Size(344, 300);
			this.tabpageReports.TabIndex = 1;
			this.tabpageReports.Text = "Reports";
			this.tabpageReports.UseVisualStyleBackColor = true;
			// 
			// checkBoxOpenReport
			// 
			this.checkBoxOpenReport.Checked = true;
			this.checkBoxOpenReport.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxOpenReport.Location = new System.Drawing.Point(16, 81);
			this.checkBoxOpenReport.Name = "checkBoxOpenReport";
			this.checkBoxOpenReport.Size = new System.Drawing.Size(177, 24);
			this.checkBoxOpenReport.TabIndex = 9;
			this.checkBoxOpenReport.Text = "Open report after generating";
			this.toolTip.SetToolTip(this.checkBoxOpenReport, "Includes information about data exchange between ports (information is written int" +
				"o the file plug-in.<plug-in name>.dump).");
			this.checkBoxOpenReport.CheckedChanged += new System.EventHandler(this.checkBoxOpenReport_CheckedChanged);
			// 
			// buttonReportPath
			// 
			this.buttonReportPath.Image = ((System.Drawing.Image)(resources.GetObject("buttonReportPath.Image")));
			this.buttonReportPath.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonReportPath.Location = new System.Drawing.Point(298, 37);
			this.buttonReportPath.Name = "buttonReportPath";
			this.buttonReportPath.Size = new System.Drawing.Size(24, 24);
			this.buttonReportPath.TabIndex = 8;
			this.buttonReportPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonReportPath.Click += new System.EventHandler(this.ReportsPathBtnClicked);
			// 
			// labelReportPath
			// 
			this.labelReportPath.Location = new System.Drawing.Point(24, 16);
			this.labelReportPath.Name = "labelReportPath";
			this.labelReportPath.Size = new System.Drawing.Size(152, 16);
			this.labelReportPath.TabIndex = 7;
			this.labelReportPath.Text = "Scheme directory";
			// 
			// editReportPath
			// 
			this.editReportPath.Location = new System.Drawing.Point(16, 40);
			this.editReportPath.Name = "editReportPath";
			this.editReportPath.ReadOnly = true;
			this.editReportPath.Size = new System.Drawing.Size(272, 20);
			this.editReportPath.TabIndex = 6;
			// 
			// tabpageLogs
			// 
			this.tabpageLogs.Controls.Add(this.checkBoxPluginLog);
			this.tabpageLogs.Controls.Add(this.checkBoxSerialLog);
			this.tabpageLogs.ImageIndex = 2;
			this.tabpageLogs.Location = new System.Drawing.Point(4, 24);
			this.tabpageLogs.Name = "tabpageLogs";
			this.tabpageLogs.Size = new System.Drawing.Size(344, 300);
			this.tabpageLogs.TabIndex = 2;
			this.tabpageLogs.Text = "Logs";
			this.tabpageLogs.UseVisualStyleBackColor = true;
			// 
			// checkBoxPluginLog
			// 
			this.checkBoxPluginLog.Location = new System.Drawing.Point(16, 16);
			this.checkBoxPluginLog.Name = "checkBoxPluginLog";
			this.checkBoxPluginLog.Size = new System.Drawing.Size(80, 16);
			this.checkBoxPluginLog.TabIndex = 1;
			this.checkBoxPluginLog.Text = "Plug-in Log";
			this.toolTip.SetToolTip(this.checkBoxPluginLog, "Includes logical information about plug-in\'s work (information is written into the" +
				" file plug-in.<plug-in name>.log).");
			this.checkBoxPluginLog.CheckedChanged += new System.EventHandler(this.checkBoxPluginLog_CheckedChanged);
			// 
			// checkBoxSerialLog
			// 
			this.checkBoxSerialLog.Location = new System.Drawing.Point(16, 48);
			this.checkBoxSerialLog.Name = "checkBoxSerialLog";
			this.checkBoxSerialLog.Size = new System.Drawing.Size(80, 24);
			this.checkBoxSerialLog.TabIndex = 0;
			this.checkBoxSerialLog.Text = "Serial Log";
			this.toolTip.SetToolTip(this.checkBoxSerialLog, "Includes information about data exchange between ports (information is written int" +
				"o the file plug-in.<plug-in name>.dump).");
			this.checkBoxSerialLog.CheckedChanged += new System.EventHandler(this.checkBoxSerialLog_CheckedChanged);
			// 
			// tabPageCases
			// 
			this.tabPageCases.Controls.Add(this.buttonCasesPath);
			this.tabPageCases.Controls.Add(this.textBoxCasesPath);
			this.tabPageCases.Controls.Add(this.label1);
			this.tabPageCases.ImageIndex = 7;
			this.tabPageCases.Location = new System.Drawing.Point(4, 24);
			this.tabPageCases.Name = "tabPageCases";
			this.tabPageCases.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageCases.Size = new System.Drawing.Size(344, 300);
			this.tabPageCases.TabIndex = 6;
			this.tabPageCases.Text = "Cases";
			this.tabPageCases.UseVisualStyleBackColor = true;
			// 
			// buttonCasesPath
			// 
			this.buttonCasesPath.Image = ((System.Drawing.Image)(resources.GetObject("buttonCasesPath.Image")));
			this.buttonCasesPath.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonCasesPath.Location = new System.Drawing.Point(304, 42);
			this.buttonCasesPath.Name = "buttonCasesPath";
			this.buttonCasesPath.Size = new System.Drawing.Size(24, 24);
			this.buttonCasesPath.TabIndex = 7;
			this.buttonCasesPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonCasesPath.Click += new System.EventHandler(this.buttonCasesPath_Click);
			// 
			// textBoxCasesPath
			// 
			this.textBoxCasesPath.Location = new System.Drawing.Point(22, 45);
			this.textBoxCasesPath.Name = "textBoxCasesPath";
			this.textBoxCasesPath.ReadOnly = true;
			this.textBoxCasesPath.Size = new System.Drawing.Size(272, 20);
			this.textBoxCasesPath.TabIndex = 6;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(19, 26);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(196, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "Cases Default Directory";
			// 
			// tabPageAutoSorting
			// 
			this.tabPageAutoSorting.Controls.Add(this.checkBoxDeepSorter);
			this.tabPageAutoSorting.ImageIndex = 3;
			this.tabPageAutoSorting.Location = new System.Drawing.Point(4, 24);
			this.tabPageAutoSorting.Name = "tabPageAutoSorting";
			this.tabPageAutoSorting.Size = new System.Drawing.Size(344, 300);
			this.tabPageAutoSorting.TabIndex = 3;
			this.tabPageAutoSorting.Text = "Sorter";
			this.tabPageAutoSorting.UseVisualStyleBackColor = true;
			// 
			// checkBoxDeepSorter
			// 
			this.checkBoxDeepSorter.Location = new System.Drawing.Point(22, 13);
			this.checkBoxDeepSorter.Name = "checkBoxDeepSorter";
			this.checkBoxDeepSorter.Size = new System.Drawing.Size(301, 40);
			this.checkBoxDeepSorter.TabIndex = 1;
			this.checkBoxDeepSorter.Text = "Use the Advanced Sorter for sorting files after acquisition";
			this.checkBoxDeepSorter.CheckedChanged += new System.EventHandler(this.checkBoxDeepSorter_CheckedChanged);
			// 
			// tabPageEncodings
			// 
			this.tabPageEncodings.Controls.Add(this.checkedLBEncodings);
			this.tabPageEncodings.ImageIndex = 4;
			this.tabPageEncodings.Location = new System.Drawing.Point(4, 24);
			this.tabPageEncodings.Name = "tabPageEncodings";
			this.tabPageEncodings.Size = new System.Drawing.Size(344, 300);
			this.tabPageEncodings.TabIndex = 4;
			this.tabPageEncodings.Text = "Encodings";
			this.tabPageEncodings.UseVisualStyleBackColor = true;
			// 
			// checkedLBEncodings
			// 
			this.checkedLBEncodings.CheckOnClick = true;
			this.checkedLBEncodings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.checkedLBEncodings.Location = new System.Drawing.Point(0, 0);
			this.checkedLBEncodings.Name = "checkedLBEncodings";
			this.checkedLBEncodings.Size = new System.Drawing.Size(344, 289);
			this.checkedLBEncodings.Sorted = true;
			this.checkedLBEncodings.TabIndex = 1;
			this.checkedLBEncodings.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedLBEncodings_ItemCheck);
			// 
			// tabPageLocales
			// 
			this.tabPageLocales.Controls.Add(this.checkedLBLocales);
			this.tabPageLocales.ImageIndex = 5;
			this.tabPageLocales.Location = new System.Drawing.Point(4, 24);
			this.tabPageLocales.Name = "tabPageLocales";
			this.tabPageLocales.Size = new System.Drawing.Size(344, 300);
			this.tabPageLocales.TabIndex = 5;
			this.tabPageLocales.Text = "Locales";
			this.tabPageLocales.UseVisualStyleBackColor = true;
			// 
			// checkedLBLocales
			// 
			this.checkedLBLocales.CheckOnClick = true;
			this.checkedLBLocales.Dock = System.Windows.Forms.DockStyle.Fill;
			this.checkedLBLocales.Location = new System.Drawing.Point(0, 0);
			this.checkedLBLocales.Name = "checkedLBLocales";
			this.checkedLBLocales.Size = new System.Drawing.Size(344, 289);
			this.checkedLBLocales.Sorted = true;
			this.checkedLBLocales.TabIndex = 1;
			this.checkedLBLocales.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedLBLocales_ItemCheck);
			// 
			// tabPageSearchColor
			// 
			this.tabPageSearchColor.Controls.Add(this.buttonSelectColor);
			this.tabPageSearchColor.Controls.Add(this.labelSearchColor);
			this.tabPageSearchColor.ImageIndex = 6;
			this.tabPageSearchColor.Location = new System.Drawing.Point(4, 24);
			this.tabPageSearchColor.Name = "tabPageSearchColor";
			this.tabPageSearchColor.Size = new System.Drawing.Size(344, 300);
			this.tabPageSearchColor.TabIndex = 6;
			this.tabPageSearchColor.Text = "Search Color";
			// 
			// buttonSelectColor
			// 
			this.buttonSelectColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonSelectColor.Location = new System.Drawing.Point(40, 34);
			this.buttonSelectColor.Name = "buttonSelectColor";
			this.buttonSelectColor.Size = new System.Drawing.Size(20, 20);
			this.buttonSelectColor.TabIndex = 1;
			this.buttonSelectColor.Click += new System.EventHandler(this.buttonSelectColor_Click);
			// 
			// labelSearchColor
			// 
			this.labelSearchColor.Location = new System.Drawing.Point(66, 37);
			this.labelSearchColor.Name = "labelSearchColor";
			this.labelSearchColor.Size = new System.Drawing.Size(200, 16);
			this.labelSearchColor.TabIndex = 0;
			this.labelSearchColor.Text = "Color for selection search results";
			// 
			// fileDialog
			// 
			this.fileDialog.Filter = "Xslt|*.xslt";
			this.fileDialog.Title = "XSLT-file";
			// 
			// colorDialog
			// 
			this.colorDialog.Color = System.Drawing.Color.Yellow;
			// 
			// OptionForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(370, 378);
			this.Controls.Add(this.tabcontrolOptions);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.tabcontrolOptions.ResumeLayout(false);
			this.tabpagePlugins.ResumeLayout(false);
			this.tabpagePlugins.PerformLayout();
			this.tabpageReports.ResumeLayout(false);
			this.tabpageReports.PerformLayout();
			this.tabpageLogs.ResumeLayout(false);
			this.tabPageCases.ResumeLayout(false);
			this.tabPageCases.PerformLayout();
			this.tabPageAutoSorting.ResumeLayout(false);
			this.tabPageEncodings.ResumeLayout(false);
			this.tabPageLocales.ResumeLayout(false);
			this.tabPageSearchColor.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#region Dispose

		/// <summary>
		/// The components container holds only the tool tip, the one component created with it in
		/// InitializeComponent. Child controls are disposed by base.Dispose through the Controls
		/// collection.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
	}
}
