/*
 * Wizard page that lists the current session plugin's features by name in a checked list and
 * records which ones the user picks. On entry it clears earlier state and rebuilds the list
 * through GetEntries. In quick acquisition, or when NeedToRegistartion holds, GetEntries prechecks
 * a fixed set of items and locks the list. Each check change goes through
 * checkedListBoxFeatures_ItemCheck, which keeps the Next button and the shared
 * ContinueAcquisitionCurrentPlugin flag in step and then lets EnableFullAcquisition set the
 * session's full-acquisition flag. When the page is left forward, it creates the default case and
 * copies the checked feature names into the session summary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;
using ServiceEnum = Model.Data.ServiceEnum;

namespace GALRALIX.WizardAcquisition
{
	/// <summary>
	/// Summary description for EntitiesPage.
	/// </summary>
	public class EntitiesPage : InteriorPage
	{
		/// <summary>
		/// Set by OnBack and reset on every entry; while true, OnLeavePage records nothing.
		/// </summary>
		private bool backPressed_;
		#region === Controls ================================================================


		private Label labelCaption;
		private Container components;
		private LinkLabel linkSelectAll;
		private LinkLabel linkUnselectAll;
		private CheckBox checkBoxFullAcquisition;
		private CheckedListBox checkedListBoxFeatures;
		#endregion === Controls =============================================================


		#region === Class instances =========================================================


		#endregion === Class instances ======================================================


		#region === Variables ===============================================================


		private static Comparison<GALRALIX.PluginManager.Feature> lw;
		#endregion === Variables ============================================================


		public EntitiesPage()
		{
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardAcquisition.EntitiesPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardAcquisition.EntitiesPage.Subtitle");
			// Replaces the resource key that the designer left as the checkbox text with the
			// localized string.
			checkBoxFullAcquisition.Text = Common.ResourceManager.GetString("WizardAcquisition.SummaryPage.FullAcquisition");
		}
		#region === Component Designer generated code =======================================
		/// <summary>
		/// CheckOnClick lets one click toggle an item, Sorted makes the list box order its own
		/// items, and the full-acquisition box starts checked.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelCaption = new System.Windows.Forms.Label();
			this.linkSelectAll = new System.Windows.Forms.LinkLabel();
			this.linkUnselectAll = new System.Windows.Forms.LinkLabel();
			this.checkedListBoxFeatures = new System.Windows.Forms.CheckedListBox();
			this.checkBoxFullAcquisition = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// labelCaption
			// 
			this.labelCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelCaption.Location = new System.Drawing.Point(71, 71);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new System.Drawing.Size(192, 23);
			this.labelCaption.TabIndex = 5;
			this.labelCaption.Text = "List of data types:";
			this.labelCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// linkSelectAll
			// 
			this.linkSelectAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.linkSelectAll.Location = new System.Drawing.Point(260, 254);
			this.linkSelectAll.Name = "linkSelectAll";
			this.linkSelectAll.Size = new System.Drawing.Size(72, 23);
			this.linkSelectAll.TabIndex = 6;
			this.linkSelectAll.TabStop = true;
			this.linkSelectAll.Text = "Select All";
			this.linkSelectAll.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSelectAll_LinkClicked);
			// 
			// linkUnselectAll
			// 
			this.linkUnselectAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.linkUnselectAll.Location = new System.Drawing.Point(338, 254);
			this.linkUnselectAll.Name = "linkUnselectAll";
			this.linkUnselectAll.Size = new System.Drawing.Size(80, 23);
			this.linkUnselectAll.TabIndex = 7;
			this.linkUnselectAll.TabStop = true;
			this.linkUnselectAll.Text = "Unselect All";
			this.linkUnselectAll.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkUnselectAll_LinkClicked);
			// 
			// checkedListBoxFeatures
			// 
			this.checkedListBoxFeatures.CheckOnClick = true;
			this.checkedListBoxFeatures.FormattingEnabled = true;
			this.checkedListBoxFeatures.Location = new System.Drawing.Point(74, 97);
			this.checkedListBoxFeatures.Name = "checkedListBoxFeatures";
			this.checkedListBoxFeatures.Size = new System.Drawing.Size(344, 154);
			this.checkedListBoxFeatures.Sorted = true;
			this.checkedListBoxFeatures.TabIndex = 8;
			this.checkedListBoxFeatures.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxFeatures_ItemCheck);
			// 
			// checkBoxFullAcquisition
			// 
			this.checkBoxFullAcquisition.AutoSize = true;
			this.checkBoxFullAcquisition.Checked = true;
			this.checkBoxFullAcquisition.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxFullAcquisition.Location = new System.Drawing.Point(74, 279);
			this.checkBoxFullAcquisition.Name = "checkBoxFullAcquisition";
			this.checkBoxFullAcquisition.Size = new System.Drawing.Size(251, 17);
			this.checkBoxFullAcquisition.TabIndex = 9;
			this.checkBoxFullAcquisition.Text = "WizardAcquisition.SummaryPage.FullAcquisition";
			this.checkBoxFullAcquisition.UseVisualStyleBackColor = true;
			this.checkBoxFullAcquisition.CheckedChanged += new System.EventHandler(this.checkBoxFullAcquisition_CheckedChanged);
			// 
			// EntitiesPage
			// 
			this.Controls.Add(this.checkBoxFullAcquisition);
			this.Controls.Add(this.checkedListBoxFeatures);
			this.Controls.Add(this.linkUnselectAll);
			this.Controls.Add(this.linkSelectAll);
			this.Controls.Add(this.labelCaption);
			this.Name = "EntitiesPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelCaption, 0);
			this.Controls.SetChildIndex(this.linkSelectAll, 0);
			this.Controls.SetChildIndex(this.linkUnselectAll, 0);
			this.Controls.SetChildIndex(this.checkedListBoxFeatures, 0);
			this.Controls.SetChildIndex(this.checkBoxFullAcquisition, 0);
			this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion Component Designer generated code ======================================
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region === WizardPage Overridden Methods ===========================================
		#region --- OnEnterPage -----------------------------------------------------------
		/// <summary> The <see cref="OnEnterPage"/> method. </summary>
		/// 
		public override void OnEnterPage(EventArgs agrs, int PrevPage)
		{
			backPressed_ = false;
			// Reset before GetEntries so that any prechecks made while loading rebuild the flag
			// from nothing through the ItemCheck handler.
			Common.AcquisitionManager.ContinueAcquisitionCurrentPlugin = false;
			checkedListBoxFeatures.Items.Clear();
			GetEntries();
			// Emptied on each entry so that the names OnLeavePage adds reflect only this visit's
			// checks and a revisit does not duplicate them.
			Common.AcquisitionManager.CurrentSession.SummaryInfo.Entities.Clear();
			checkedListBoxFeatures.Focus();
			// Runs after GetEntries, so any enabling that ItemCheck did during the prechecks is
			// undone until the user changes a check.
			this.checkBoxFullAcquisition.Enabled = false;
			// Recomputes Next from the actual checks, overriding the unconditional enable that
			// GetEntries applies in locked mode.
			Wizard.EnableButton(WizardButtons.Next, checkedListBoxFeatures.CheckedIndices.Count > 0);
			base.OnEnterPage(agrs, PrevPage);
		}
		#endregion
		#region --- OnLeavePage -----------------------------------------------------------
		/// <summary> The <see cref="OnLeavePage"/> method. </summary>
		public override void OnLeavePage(EventArgs agrs)
		{
			if (!backPressed_)
			{
				Common.Manager.OnCreateDefaultCase();
				// Each checked entry is a name; featuresList maps it back to its Feature, which is
				// flagged as selected and has its name appended to the summary.
				foreach (int index in checkedListBoxFeatures.CheckedIndices)
				{
					GALRALIX.PluginManager.Feature tf = (GALRALIX.PluginManager.Feature)featuresList[checkedListBoxFeatures.Items[index]];
					tf.Selected = true;
					Common.AcquisitionManager.CurrentSession.SummaryInfo.Entities.Add(tf.Name);
				}
			}
			base.OnLeave(agrs);
		}
		#endregion
		#region --- OnBack ----------------------------------------------------------------
		/// <summary> The <see cref="OnBack"/> method. </summary>
		public override void OnBack(EventArgs args, ref int pageBack)
		{
			backPressed_ = true;
			base.OnBack(args, ref pageBack);
		}
		#endregion
		#endregion === WizardPage Overridden Methods =======================================
		#region === Methods =================================================================


		/// <summary>
		/// Only the QBE service with a checked continue-acquisition feature turns full acquisition
		/// on, and the checkbox becomes editable only when AcquisitionClick is also set; every
		/// other combination turns it off and disables the checkbox.
		/// </summary>
		private void EnableFullAcquisition()
		{
			if (Common.AcquisitionManager.AcquisitionClick && Common.Service == ServiceEnum.QBE &&
                Common.AcquisitionManager.ContinueAcquisitionCurrentPlugin)
			{
                Common.AcquisitionManager.CurrentSession.IsFullAcquisition = true;
				this.checkBoxFullAcquisition.Enabled = true;
			}
			else if (Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.QuickAcquisition && Common.Service == ServiceEnum.QBE &&
				Common.AcquisitionManager.ContinueAcquisitionCurrentPlugin)
			{
				Common.AcquisitionManager.CurrentSession.IsFullAcquisition = true;
				this.checkBoxFullAcquisition.Enabled = false;
			}
			else
			{
				Common.AcquisitionManager.CurrentSession.IsFullAcquisition = false;
				this.checkBoxFullAcquisition.Enabled = false;
			}
		}

		#endregion === Methods ==============================================================


		#region === Event handlers ==========================================================


		private void checkedListBoxFeatures_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// In quick acquisition the list is filled by code and locked, so this handler ignores
			// those checks and leaves Next and the flags as GetEntries and OnEnterPage set them.
			if (Common.AcquisitionManager.AcquisitionType == AcquisitionTypes.QuickAcquisition) return;

			// ItemCheck fires before the new state is applied, so CheckedIndices still includes
			// the item being unchecked: a count of 1 means the last checked item is being cleared
			// and Next is disabled.
			if (CheckState.Checked == e.NewValue) Wizard.EnableButton(WizardButtons.Next, true);
			else Wizard.EnableButton(WizardButtons.Next, checkedListBoxFeatures.CheckedIndices.Count == 1 ? false : true);

			GALRALIX.PluginManager.Feature tf = (GALRALIX.PluginManager.Feature)featuresList[checkedListBoxFeatures.Items[e.Index]];
			// The flag is true when the item just checked allows continued acquisition, otherwise
			// when any other still-checked item does; e.Index is skipped because an item being
			// unchecked still appears in CheckedIndices.
			if (e.NewValue == CheckState.Checked && tf.IsContinueAcquisition)
				Common.AcquisitionManager.ContinueAcquisitionCurrentPlugin = true;
			else
			{
				Common.AcquisitionManager.ContinueAcquisitionCurrentPlugin = false;
				foreach (int index in checkedListBoxFeatures.CheckedIndices)
				{
					if (index == e.Index) continue;
					tf = (GALRALIX.PluginManager.Feature)featuresList[checkedListBoxFeatures.Items[index]];
					if (tf.IsContinueAcquisition)
					{
						Common.AcquisitionManager.ContinueAcquisitionCurrentPlugin = true;
						break;
					}
				}
			}
			// Comes after the flag is settled because EnableFullAcquisition reads it.
			EnableFullAcquisition();
		}

		private void checkBoxFullAcquisition_CheckedChanged(object sender, System.EventArgs e)
		{
			Common.AcquisitionManager.CurrentSession.IsFullAcquisition = this.checkBoxFullAcquisition.Checked;
		}

		private void linkSelectAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Each SetItemCheckState raises ItemCheck, so the continue flag and full-acquisition
			// state are updated item by item; Next is recomputed once CheckedIndices holds the
			// final states.
			for (int i = 0; i < checkedListBoxFeatures.Items.Count; i++)
				checkedListBoxFeatures.SetItemCheckState(i, CheckState.Checked);
			Wizard.EnableButton(WizardButtons.Next, checkedListBoxFeatures.CheckedIndices.Count > 0);
		}

		private void linkUnselectAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// After every item is unchecked, the count is 0 and Next ends disabled.
			for (int i = 0; i < checkedListBoxFeatures.Items.Count; i++)
				checkedListBoxFeatures.SetItemCheckState(i, CheckState.Unchecked);
			Wizard.EnableButton(WizardButtons.Next, checkedListBoxFeatures.CheckedIndices.Count > 0);
		}


		#endregion === Event handlers =======================================================
        #region === Variables ===================================================

        /// <summary>
        /// Maps each displayed name to its Feature; names must be unique, since SortedList.Add
        /// throws on a duplicate key.
        /// </summary>
        private SortedList featuresList = new SortedList();

        #endregion === Variables ================================================
        /// <summary>
        /// Returns true only when the license is neither Trial nor Lite and the build is neither
        /// Free nor GSMDemo; any one of those four values gives false.
        /// </summary>
        private bool NeedToRegistartion()
        {
            if (Common.Loader.Registration.License != GALRALIX.PluginManager.Registration.LicenseEnum.Trial &&
                Common.Loader.Registration.License != GALRALIX.PluginManager.Registration.LicenseEnum.Lite &&
                Common.Loader.Registration.Build != GALRALIX.PluginManager.Registration.BuildEnum.Free &&
                Common.Loader.Registration.Build != GALRALIX.PluginManager.Registration.BuildEnum.GSMDemo)
                return true;
            return false;
        }
        /// <summary>
        /// Returns how many leading items to precheck. That is all of them by default, or, when
        /// NeedToRegistartion holds, 3 for GSM and 0 for QBE, where EnableOnlyContactsFeature has
        /// already checked its one item. For example, GSM with five features gets its first three
        /// checked.
        /// </summary>
        private int GetTrialEntriesCount(GALRALIX.PluginManager.Feature[] features)
        {
            int retval = checkedListBoxFeatures.Items.Count;
            if (NeedToRegistartion())
            {
                switch (Common.Service)
                {
                    case ServiceEnum.GSM: // for CalLogs
                        retval = 3;
                        break;
                    case ServiceEnum.QBE: // for Contacts
                        this.EnableOnlyContactsFeature(features);
                        retval = 0;
                        break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Visits items in order, skips features whose Type is None, and checks only the first
        /// whose Type carries every bit of Contacts or of ContactsEx, then stops; the list and
        /// links are disabled whether or not a match was found.
        /// </summary>
        private void EnableOnlyContactsFeature(GALRALIX.PluginManager.Feature[] features)
        {
            if (Common.Service == ServiceEnum.QBE)
            {
                bool hasContactsType, hasContactsTypeEx;
                for (int i = 0; i < checkedListBoxFeatures.Items.Count; i++)
                {
                    // features[i] is paired with list item i, which holds because GetEntries sorts
                    // the array by name just as the sorted list box orders its items.
                    if (features[i].Type != (int)Model.EntityType.None)
                    {
                        hasContactsType = ((features[i].Type & (int)Model.EntityType.Contacts) == (int)Model.EntityType.Contacts);
                        hasContactsTypeEx = ((features[i].Type & (int)Model.EntityType.ContactsEx) == (int)Model.EntityType.ContactsEx);
                        this.checkedListBoxFeatures.SetSelected(i, true);
                        if (hasContactsType || hasContactsTypeEx)
                        {
                            checkedListBoxFeatures.SetItemChecked(i, true);
                            break;
                        }
                    }
                }
                this.checkedListBoxFeatures.Enabled = false;
                this.linkSelectAll.Enabled = false;
                this.linkUnselectAll.Enabled = false;
            }
        }

        private void SetupQuickAqcusitionMode(GALRALIX.PluginManager.Feature[] features)
        {
            bool isCallLog = (Common.Service == ServiceEnum.GSM);
            bool isContacts = (Common.Service == ServiceEnum.QBE);
            bool isTiming = (Common.Service == ServiceEnum.Ericsson);
            // Only GSM, QBE and Ericsson get prechecks; for other services nothing is checked
            // here, though GetEntries still locks the list.
            if (isCallLog || isContacts || isTiming)
            {
                int count = GetTrialEntriesCount(features);
                for (int i = 0; i < checkedListBoxFeatures.Items.Count; i++)
                    if (i < count)
                        checkedListBoxFeatures.SetItemChecked(i, true);
            }
        }

        private void GetEntries()
		{
            // for proper multiplugin functioning (plugins without data files)
            Common.AcquisitionManager.CurrentSession.Plugin.ClearFeatures();

			featuresList.Clear();
			GALRALIX.PluginManager.Feature[] Features = Common.AcquisitionManager.CurrentSession.Plugin.Features;
            // Sorting by name lines the array up with the list box order, so an array index
            // matches the list index used by the helpers above.
            Array.Sort<GALRALIX.PluginManager.Feature>
                (
                Features, 
                delegate(GALRALIX.PluginManager.Feature f1, GALRALIX.PluginManager.Feature f2) { return f1.Name.CompareTo(f2.Name); } 
                );

			foreach (GALRALIX.PluginManager.Feature tf in Features)
			{
				featuresList.Add(tf.Name, tf);
				checkedListBoxFeatures.Items.Add(tf.Name);
			}

			// The bulk links are enabled only when there is at least one feature.
			linkSelectAll.Enabled = Features.Length > 0;
			linkUnselectAll.Enabled = Features.Length > 0;

			// Locked mode: SetupQuickAqcusitionMode supplies the prechecks, the user cannot change
			// them, and Next is enabled however many items ended up checked, until OnEnterPage
			// recomputes it.
			if (AcquisitionTypes.QuickAcquisition == Common.AcquisitionManager.AcquisitionType || NeedToRegistartion())
			{
				SetupQuickAqcusitionMode(Features);
				checkedListBoxFeatures.Enabled = false;
				linkSelectAll.Enabled = false;
				linkUnselectAll.Enabled = false;
				Wizard.EnableButton(WizardButtons.Next, true);
            }
		}
	}
}
