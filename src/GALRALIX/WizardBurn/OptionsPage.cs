/*
 * Reads the media in the selected recorder, shows its type, space usage and write speeds, and
 * keeps the burn options in step with the shared WizardBurnManager settings. On entering the page,
 * RefreshMediaInfo runs first and sends control to ClearMediaInfo or ShowMediaInfo, depending on
 * whether media info came back; both also set whether Next is enabled. The saved settings are then
 * copied into the controls, and each control's handler writes its value back to the manager. On
 * leaving, the page rebuilds WizardOptionsInfo as a list of label-and-value text lines.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace GALRALIX.WizardBurn
{
    /// <summary>
    /// Wizard page that shows the inserted media and its burn options. It stores each choice in
    /// WizardBurnManager and writes a text summary of the choices when the page is left.
    /// </summary>
    public class OptionsPage : RennoVia.Controls.Wizard.InteriorPage
    {
        /// <summary>
        /// Last result of GetMediaInfo, or null when none was returned. The write speed combo is
        /// filled from this object, and its handler maps the selected index back through this same
        /// object's SupportedWriteSpeeds.
        /// </summary>
        private MediaInfo mediaInfo_;
        private System.Windows.Forms.GroupBox groupBoxMedia_;
        private System.Windows.Forms.Label labelWriteProtected_;
        private System.Windows.Forms.Label labelMediaType_;
        private System.Windows.Forms.Label labelMediaTypeData_;
        private System.Windows.Forms.ProgressBar progressBarMedia_;
        private System.Windows.Forms.Label labelFreeSpace_;
        private System.Windows.Forms.Label labelUsedSpace_;
        private System.Windows.Forms.Label labelFreeSpaceData_;
        private System.Windows.Forms.Label labelUsedSpaceData_;
        private System.Windows.Forms.Label labelWriteSpeed_;
        private System.Windows.Forms.ComboBox comboBoxWriteSpeed_;
        private System.Windows.Forms.Label labelVerifyType_;
        private System.Windows.Forms.CheckBox checkBoxEject_;
        private System.Windows.Forms.ComboBox comboBoxVerifyType_;
        private System.Windows.Forms.Button buttonRefresh_;
        private System.Windows.Forms.CheckBox checkBoxErase_;
        private System.Windows.Forms.CheckBox checkBoxFullErase_;
        private System.Windows.Forms.CheckBox checkBoxFinalize_;
        private System.Windows.Forms.Label labelVolumeName_;
        private System.Windows.Forms.TextBox textBoxVolumeName_;
        /// <summary>
        /// Starts disabled in InitializeComponent and is enabled only by ShowMediaInfo, so options
        /// can't be changed before supported, writable media is found.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxBurnOptions_;

        public OptionsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the layout, takes the visible text from Common.ResourceManager and wires the
        /// handlers. Defaults matter here: the burn options group is disabled, full erase and the
        /// write-protected label are hidden, and the verify items are added in the fixed order that
        /// the enum cast depends on.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPage));
            this.groupBoxMedia_ = new System.Windows.Forms.GroupBox();
            this.buttonRefresh_ = new System.Windows.Forms.Button();
            this.labelUsedSpaceData_ = new System.Windows.Forms.Label();
            this.labelUsedSpace_ = new System.Windows.Forms.Label();
            this.labelFreeSpaceData_ = new System.Windows.Forms.Label();
            this.labelFreeSpace_ = new System.Windows.Forms.Label();
            this.progressBarMedia_ = new System.Windows.Forms.ProgressBar();
            this.labelMediaTypeData_ = new System.Windows.Forms.Label();
            this.labelMediaType_ = new System.Windows.Forms.Label();
            this.labelWriteProtected_ = new System.Windows.Forms.Label();
            this.groupBoxBurnOptions_ = new System.Windows.Forms.GroupBox();
            this.textBoxVolumeName_ = new System.Windows.Forms.TextBox();
            this.labelVolumeName_ = new System.Windows.Forms.Label();
            this.checkBoxFinalize_ = new System.Windows.Forms.CheckBox();
            this.checkBoxFullErase_ = new System.Windows.Forms.CheckBox();
            this.checkBoxErase_ = new System.Windows.Forms.CheckBox();
            this.comboBoxVerifyType_ = new System.Windows.Forms.ComboBox();
            this.labelVerifyType_ = new System.Windows.Forms.Label();
            this.checkBoxEject_ = new System.Windows.Forms.CheckBox();
            this.comboBoxWriteSpeed_ = new System.Windows.Forms.ComboBox();
            this.labelWriteSpeed_ = new System.Windows.Forms.Label();
            this.groupBoxMedia_.SuspendLayout();
            this.groupBoxBurnOptions_.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxMedia_
            // 
            this.groupBoxMedia_.Controls.Add(this.buttonRefresh_);
            this.groupBoxMedia_.Controls.Add(this.labelUsedSpaceData_);
            this.groupBoxMedia_.Controls.Add(this.labelUsedSpace_);
            this.groupBoxMedia_.Controls.Add(this.labelFreeSpaceData_);
            this.groupBoxMedia_.Controls.Add(this.labelFreeSpace_);
            this.groupBoxMedia_.Controls.Add(this.progressBarMedia_);
            this.groupBoxMedia_.Controls.Add(this.labelMediaTypeData_);
            this.groupBoxMedia_.Controls.Add(this.labelMediaType_);
            this.groupBoxMedia_.Controls.Add(this.labelWriteProtected_);
            this.groupBoxMedia_.Location = new System.Drawing.Point(14, 73);
            this.groupBoxMedia_.Name = "groupBoxMedia_";
            this.groupBoxMedia_.Size = new System.Drawing.Size(462, 112);
            this.groupBoxMedia_.TabIndex = 1;
            this.groupBoxMedia_.TabStop = false;
            this.groupBoxMedia_.Text = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.MediaGroupBox.Text");
            // 
            // buttonRefresh_
            // 
            this.buttonRefresh_.Location = new System.Drawing.Point(393, 15);
            this.buttonRefresh_.Name = "buttonRefresh_";
            this.buttonRefresh_.Size = new System.Drawing.Size(63, 23);
            this.buttonRefresh_.TabIndex = 8;
            this.buttonRefresh_.UseVisualStyleBackColor = true;
            this.buttonRefresh_.Click += new System.EventHandler(this.buttonRefresh_Click);
            this.buttonRefresh_.Text = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.RefreshButton.Text");
            // 
            // labelUsedSpaceData_
            // 
            this.labelUsedSpaceData_.AutoSize = true;
            this.labelUsedSpaceData_.Location = new System.Drawing.Point(81, 48);
            this.labelUsedSpaceData_.Name = "labelUsedSpaceData_";
            this.labelUsedSpaceData_.Size = new System.Drawing.Size(13, 13);
            this.labelUsedSpaceData_.TabIndex = 7;
            this.labelUsedSpaceData_.Text = "0";
            // 
            // labelUsedSpace_
            // 
            this.labelUsedSpace_.AutoSize = true;
            this.labelUsedSpace_.Location = new System.Drawing.Point(6, 48);
            this.labelUsedSpace_.Name = "labelUsedSpace_";
            this.labelUsedSpace_.Size = new System.Drawing.Size(69, 13);
            this.labelUsedSpace_.TabIndex = 6;
            this.labelUsedSpace_.Text = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.UsedSpaceLabel.Text");
            // 
            // labelFreeSpaceData_
            // 
            this.labelFreeSpaceData_.AutoSize = true;
            this.labelFreeSpaceData_.Location = new System.Drawing.Point(390, 48);
            this.labelFreeSpaceData_.Name = "labelFreeSpaceData_";
            this.labelFreeSpaceData_.Size = new System.Drawing.Size(13, 13);
            this.labelFreeSpaceData_.TabIndex = 5;
            this.labelFreeSpaceData_.Text = "0";
            // 
            // labelFreeSpace_
            // 
            this.labelFreeSpace_.AutoSize = true;
            this.labelFreeSpace_.Location = new System.Drawing.Point(319, 48);
            this.labelFreeSpace_.Name = "labelFreeSpace_";
            this.labelFreeSpace_.Size = new System.Drawing.Size(65, 13);
            this.labelFreeSpace_.TabIndex = 4;
            this.labelFreeSpace_.Text = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.FreeSpaceLabel.Text");
            // 
            // progressBarMedia_
            // 
            this.progressBarMedia_.Location = new System.Drawing.Point(9, 74);
            this.progressBarMedia_.Name = "progressBarMedia_";
            this.progressBarMedia_.Size = new System.Drawing.Size(447, 23);
            this.progressBarMedia_.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBarMedia_.TabIndex = 3;
            // 
            // labelMediaTypeData_
            // 
            this.labelMediaTypeData_.AutoSize = true;
            this.labelMediaTypeData_.Location = new System.Drawing.Point(74, 20);
            this.labelMediaTypeData_.Name = "labelMediaTypeData_";
            this.labelMediaTypeData_.Size = new System.Drawing.Size(53, 13);
            this.labelMediaTypeData_.TabIndex = 2;
            this.labelMediaTypeData_.Text = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.MediaTypeDataLabel.Text");
            // 
            // labelMediaType_
            // 
            this.labelMediaType_.AutoSize = true;
            this.labelMediaType_.Location = new System.Drawing.Point(6, 20);
            this.labelMediaType_.Name = "labelMediaType_";
            this.labelMediaType_.Size = new System.Drawing.Size(62, 13);
            this.labelMediaType_.TabIndex = 1;
            this.labelMediaType_.Text = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.MediaTypeLabel.Text");
            // 
            // labelWriteProtected_
            // 
            this.labelWriteProtected_.AutoSize = true;
            this.labelWriteProtected_.ForeColor = System.Drawing.Color.Red;
            this.labelWriteProtected_.Location = new System.Drawing.Point(303, 20);
            this.labelWriteProtected_.Name = "labelWriteProtected_";
            this.labelWriteProtected_.Size = new System.Drawing.Size(81, 13);
            this.labelWriteProtected_.TabIndex = 0;
            this.labelWriteProtected_.Text = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.WriteProtectedLabel.Text");
            this.labelWriteProtected_.Visible = false;
            // 
            // groupBoxBurnOptions_
            // 
            this.groupBoxBurnOptions_.Controls.Add(this.textBoxVolumeName_);
            this.groupBoxBurnOptions_.Controls.Add(this.labelVolumeName_);
            this.groupBoxBurnOptions_.Controls.Add(this.checkBoxFinalize_);
            this.groupBoxBurnOptions_.Controls.Add(this.checkBoxFullErase_);
            this.groupBoxBurnOptions_.Controls.Add(this.checkBoxErase_);
            this.groupBoxBurnOptions_.Controls.Add(this.comboBoxVerifyType_);
            this.groupBoxBurnOptions_.Controls.Add(this.labelVerifyType_);
            this.groupBoxBurnOptions_.Controls.Add(this.checkBoxEject_);
            this.groupBoxBurnOptions_.Controls.Add(this.comboBoxWriteSpeed_);
            this.groupBoxBurnOptions_.Controls.Add(this.labelWriteSpeed_);
            this.groupBoxBurnOptions_.Enabled = false;
            this.groupBoxBurnOptions_.Location = new System.Drawing.Point(14, 191);
            this.groupBoxBurnOptions_.Name = "groupBoxBurnOptions_";
            this.groupBoxBurnOptions_.Size = new System.Drawing.Size(462, 109);
            this.groupBoxBurnOptions_.TabIndex = 2;
            this.groupBoxBurnOptions_.TabStop = false;
            this.groupBoxBurnOptions_.Text = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.BurnOptionsGroupBox.Text");
            // 
            // textBoxVolumeName_
            // 
            this.textBoxVolumeName_.Location = new System.Drawing.Point(88, 19);
            this.textBoxVolumeName_.MaxLength = 32;
            this.textBoxVolumeName_.Name = "textBoxVolumeName_";
            this.textBoxVolumeName_.Size = new System.Drawing.Size(368, 20);
            this.textBoxVolumeName_.TabIndex = 9;
            this.textBoxVolumeName_.Leave += new System.EventHandler(this.textBoxVolumeName_Leave);
            // 
            // labelVolumeName_
            // 
            this.labelVolumeName_.AutoSize = true;
            this.labelVolumeName_.Location = new System.Drawing.Point(6, 22);
            this.labelVolumeName_.Name = "labelVolumeName_";
            this.labelVolumeName_.Size = new System.Drawing.Size(76, 13);
            this.labelVolumeName_.TabIndex = 8;
            this.labelVolumeName_.Text = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.VolumeNameLabel.Text");
            // 
            // checkBoxFinalize_
            // 
            this.checkBoxFinalize_.AutoSize = true;
            this.checkBoxFinalize_.Location = new System.Drawing.Point(263, 52);
            this.checkBoxFinalize_.Name = "checkBoxFinalize_";
            this.checkBoxFinalize_.Size = new System.Drawing.Size(85, 17);
            this.checkBoxFinalize_.TabIndex = 7;
            this.checkBoxFinalize_.Text = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.FinalizeCheckBox.Text");
            this.checkBoxFinalize_.UseVisualStyleBackColor = true;
            this.checkBoxFinalize_.CheckedChanged += new System.EventHandler(this.checkBoxFinalize_CheckedChanged);
            // 
            // checkBoxFullErase_
            // 
            this.checkBoxFullErase_.AutoSize = true;
            this.checkBoxFullErase_.Location = new System.Drawing.Point(379, 81);
            this.checkBoxFullErase_.Name = "checkBoxFullErase_";
            this.checkBoxFullErase_.Size = new System.Drawing.Size(72, 17);
            this.checkBoxFullErase_.TabIndex = 6;
            this.checkBoxFullErase_.Text = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.FullEraseCheckBox.Text");
            this.checkBoxFullErase_.UseVisualStyleBackColor = true;
            this.checkBoxFullErase_.Visible = false;
            this.checkBoxFullErase_.CheckedChanged += new System.EventHandler(this.checkBoxFullErase_CheckedChanged);
            // 
            // checkBoxErase_
            // 
            this.checkBoxErase_.AutoSize = true;
            this.checkBoxErase_.Location = new System.Drawing.Point(379, 52);
            this.checkBoxErase_.Name = "checkBoxErase_";
            this.checkBoxErase_.Size = new System.Drawing.Size(77, 17);
            this.checkBoxErase_.TabIndex = 5;
            this.checkBoxErase_.Text = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.EraseCheckBox.Text");
            this.checkBoxErase_.UseVisualStyleBackColor = true;
            this.checkBoxErase_.CheckedChanged += new System.EventHandler(this.checkBoxErase_CheckedChanged);
            // 
            // comboBoxVerifyType_
            // 
            this.comboBoxVerifyType_.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxVerifyType_.FormattingEnabled = true;
            this.comboBoxVerifyType_.Items.AddRange(new object[] {
            GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.VerifyTypeNone"),
            GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.VerifyTypeQuick"),
            GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.VerifyTypeFull")});
            this.comboBoxVerifyType_.Location = new System.Drawing.Point(88, 79);
            this.comboBoxVerifyType_.Name = "comboBoxVerifyType_";
            this.comboBoxVerifyType_.Size = new System.Drawing.Size(126, 21);
            this.comboBoxVerifyType_.TabIndex = 4;
            this.comboBoxVerifyType_.SelectedIndexChanged += new System.EventHandler(this.comboBoxVerifyType_SelectedIndexChanged);
            // 
            // labelVerifyType_
            // 
            this.labelVerifyType_.AutoSize = true;
            this.labelVerifyType_.Location = new System.Drawing.Point(6, 82);
            this.labelVerifyType_.Name = "labelVerifyType_";
            this.labelVerifyType_.Size = new System.Drawing.Size(63, 13);
            this.labelVerifyType_.TabIndex = 3;
            this.labelVerifyType_.Text = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.VerifyTypeLabel.Text");
            // 
            // checkBoxEject_
            // 
            this.checkBoxEject_.AutoSize = true;
            this.checkBoxEject_.Location = new System.Drawing.Point(263, 81);
            this.checkBoxEject_.Name = "checkBoxEject_";
            this.checkBoxEject_.Size = new System.Drawing.Size(74, 17);
            this.checkBoxEject_.TabIndex = 2;
            this.checkBoxEject_.Text = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.EjectCheckBox.Text");
            this.checkBoxEject_.UseVisualStyleBackColor = true;
            this.checkBoxEject_.CheckedChanged += new System.EventHandler(this.checkBoxEject_CheckedChanged);
            // 
            // comboBoxWriteSpeed_
            // 
            this.comboBoxWriteSpeed_.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWriteSpeed_.FormattingEnabled = true;
            this.comboBoxWriteSpeed_.Location = new System.Drawing.Point(88, 50);
            this.comboBoxWriteSpeed_.Name = "comboBoxWriteSpeed_";
            this.comboBoxWriteSpeed_.Size = new System.Drawing.Size(126, 21);
            this.comboBoxWriteSpeed_.TabIndex = 1;
            this.comboBoxWriteSpeed_.SelectedIndexChanged += new System.EventHandler(this.comboBoxWriteSpeed_SelectedIndexChanged);
            // 
            // labelWriteSpeed_
            // 
            this.labelWriteSpeed_.AutoSize = true;
            this.labelWriteSpeed_.Location = new System.Drawing.Point(6, 53);
            this.labelWriteSpeed_.Name = "labelWriteSpeed_";
            this.labelWriteSpeed_.Size = new System.Drawing.Size(69, 13);
            this.labelWriteSpeed_.TabIndex = 0;
            this.labelWriteSpeed_.Text = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.WriteSpeedLabel.Text");
            // 
            // OptionsPage
            // 
            this.Controls.Add(this.groupBoxMedia_);
            this.Controls.Add(this.groupBoxBurnOptions_);
            this.Icon = GALRALIX.WizardBurn.Common.ResourceManager.GetImage("icon.bmp", GALRALIX.WizardBurn.Common.Service);
            this.Name = "OptionsPage";
            this.Subtitle = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.Subtitle");
            this.Title = GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.Title");
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.groupBoxBurnOptions_, 0);
            this.Controls.SetChildIndex(this.groupBoxMedia_, 0);
            this.groupBoxMedia_.ResumeLayout(false);
            this.groupBoxMedia_.PerformLayout();
            this.groupBoxBurnOptions_.ResumeLayout(false);
            this.groupBoxBurnOptions_.PerformLayout();
            this.ResumeLayout(false);

        }

        //Called when the Wizard moves to this page
        public override void OnEnterPage(EventArgs args, int PrevPage)
        {
            // Media info is read first, so the checkbox Enabled states are set before the saved
            // values are applied. Each Checked assignment raises its handler, which writes the
            // same value back to the manager.
            RefreshMediaInfo();
            checkBoxEject_.Checked = GALRALIX.WizardBurn.Common.WizardBurnManager.EjectMedia;
            checkBoxErase_.Checked = GALRALIX.WizardBurn.Common.WizardBurnManager.EraseMedia;
            // Full erase is restored even when erase is off, so it can hold a saved true while
            // hidden.
            checkBoxFullErase_.Checked = GALRALIX.WizardBurn.Common.WizardBurnManager.FullErase;
            checkBoxFinalize_.Checked = GALRALIX.WizardBurn.Common.WizardBurnManager.FinalizeMedia;
            // The enum value is used as the combo index. The verify items must stay in the order
            // None, Quick, Full to match BurnVerificationLevel.
            comboBoxVerifyType_.SelectedIndex = (int)GALRALIX.WizardBurn.Common.WizardBurnManager.BurnVerification;
            // The base call comes after all controls hold their values.
            base.OnEnterPage(args, PrevPage);
        }

        //Called when the Wizard leaves the page
        public override void OnLeavePage(EventArgs args)
        {
            //Add all the options to the WizardBurn options info
            GALRALIX.WizardBurn.Common.WizardBurnManager.WizardOptionsInfo.Clear();
            // The summary is cleared and rebuilt on every leave, so going back and forth does not
            // duplicate lines.
            GALRALIX.WizardBurn.Common.WizardBurnManager.WizardOptionsInfo.Add(string.Format("{0} {1}",
                GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.MediaTypeLabel.Text"),
                labelMediaTypeData_.Text));
            // The volume name line is always added, even when the text box is empty.
            GALRALIX.WizardBurn.Common.WizardBurnManager.WizardOptionsInfo.Add(
                string.Format("{0} {1}", GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.VolumeNameLabel.Text"), textBoxVolumeName_.Text));

            // The speed and verify lines are skipped when nothing is selected, for example when
            // the media lists no write speeds.
            if (comboBoxWriteSpeed_.SelectedIndex >= 0)
            {
                // The item is the formatted string built by FormatWriteSpeed, such as "4x (5.5
                // KB/s)", not the raw speed.
                GALRALIX.WizardBurn.Common.WizardBurnManager.WizardOptionsInfo.Add(string.Format("{0} {1}", GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.WriteSpeedLabel.Text"),
                    comboBoxWriteSpeed_.Items[comboBoxWriteSpeed_.SelectedIndex]));
            }

            if (comboBoxVerifyType_.SelectedIndex >= 0)
            {
                GALRALIX.WizardBurn.Common.WizardBurnManager.WizardOptionsInfo.Add(string.Format("{0} {1}", GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.VerifyTypeLabel.Text"),
                    comboBoxVerifyType_.Items[comboBoxVerifyType_.SelectedIndex]));
            }
            // The four check box lines are always added, even for a disabled or hidden box. They
            // use "label: value", unlike the "label value" lines above.
            GALRALIX.WizardBurn.Common.WizardBurnManager.WizardOptionsInfo.Add(string.Format("{0}: {1}", GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.FinalizeCheckBox.Text"),
                FormatBool(checkBoxFinalize_.Checked)));
            GALRALIX.WizardBurn.Common.WizardBurnManager.WizardOptionsInfo.Add(string.Format("{0}: {1}", GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.EjectCheckBox.Text"),
                FormatBool(checkBoxEject_.Checked)));
            GALRALIX.WizardBurn.Common.WizardBurnManager.WizardOptionsInfo.Add(string.Format("{0}: {1}", GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.EraseCheckBox.Text"),
                FormatBool(checkBoxErase_.Checked)));
            GALRALIX.WizardBurn.Common.WizardBurnManager.WizardOptionsInfo.Add(string.Format("{0}: {1}", GALRALIX.WizardBurn.Common.ResourceManager.GetString("WizardBurn.OptionsPage.FullEraseCheckBox.Text"),
                FormatBool(checkBoxFullErase_.Checked)));
            // The base call runs after the summary list is complete.
            base.OnLeavePage(args);
        }

        //Convert true and false to yes and no
        private string FormatBool(bool value)
        {
            if (value == false)
            {
                // The text is a fixed English word, not a resource string.
                return "No";
            }
            else
            {
                return "Yes";
            }
        }

        //Convert the DiscSpace to a string
        private string FormatDiscSpace(long bytes)
        {
            // Units are decimal (powers of 1000). A value exactly on a boundary falls to the
            // smaller unit: 1000000000 bytes gives "1000 MB". For example, 4700000000 gives "4.7
            // GB", and whole values show no decimal, so 2000000 gives "2 MB".
            if (bytes > 1000000000)
            {
                double doubleBytes = bytes / 1000000000.0;
                // The "#" format drops trailing zero decimals and rounds to one decimal place, so
                // 1500000000 gives "1.5 GB" and 1000000001 gives "1 GB".
                return doubleBytes.ToString("####.# GB");
            }
            else if (bytes > 1000000)
            {
                double doubleBytes = bytes / 1000000.0;
                return doubleBytes.ToString("####.# MB");
            }
            else if (bytes > 1000)
            {
                double doubleBytes = bytes / 1000.0;
                return doubleBytes.ToString("####.# KB");
            }

            // Values of 1000 or less are shown as whole bytes. ClearMediaInfo relies on this,
            // since 0 gives "0 B".
            return bytes.ToString() + " B";
        }

        //Pass in a write speed and its unit, and retrieve back a human readable string
        private string FormatWriteSpeed(long rate, long unit)
        {
            // The rate is shown as a multiple of the unit, followed by the raw rate per second.
            // For example, rate 5540 with unit 1385 gives "4x (5.5 KB/s)".
            return ((double)rate / unit).ToString("###.#x ") + "(" + FormatDiscSpace(rate) + "/s)";
        }

        //Reset the controls to their default values
        private void ClearMediaInfo()
        {
            // Without media info, nothing can be burned, so Next stays disabled until a refresh
            // finds media.
            Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next, false);
            groupBoxBurnOptions_.Enabled = false;
            // With the items gone, no speed is selected, so OnLeavePage leaves out the speed line.
            comboBoxWriteSpeed_.Items.Clear();
            labelWriteProtected_.Visible = false;
            labelMediaTypeData_.Text = "Unknown";
            labelFreeSpaceData_.Text = FormatDiscSpace(0);
            labelUsedSpaceData_.Text = FormatDiscSpace(0);
            // Only the text box is cleared here; the manager's VolumeName is not touched.
            textBoxVolumeName_.Text = string.Empty;
            progressBarMedia_.Value = 0;
        }

        //Show the media info in the controls
        private void ShowMediaInfo()
        {
            // Next and the burn options are enabled only for supported media that is not
            // write-protected.
            bool enableWizardButtons = mediaInfo_.IsSupported && !mediaInfo_.IsWriteProtected;
            // Wizard is the host wizard, taken from the InteriorPage base.
            Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next, enableWizardButtons);
            groupBoxBurnOptions_.Enabled = enableWizardButtons;
            // The list is cleared before it is refilled, so repeated refreshes don't stack
            // entries. The speed handler ignores the -1 index this can leave.
            comboBoxWriteSpeed_.Items.Clear();

            labelWriteProtected_.Visible = mediaInfo_.IsWriteProtected;
            // The media type string from MediaInfo is shown as is.
            labelMediaTypeData_.Text = mediaInfo_.Type;
            labelFreeSpaceData_.Text = FormatDiscSpace(mediaInfo_.FreeBytes);
            labelUsedSpaceData_.Text = FormatDiscSpace(mediaInfo_.UsedBytes);
            // Erase and full erase are enabled together. Their checked values stay as they were
            // when they are disabled.
            checkBoxErase_.Enabled = mediaInfo_.IsRewritable;
            checkBoxFullErase_.Enabled = mediaInfo_.IsRewritable;
            // Erase applies only to rewritable media, and finalize only to media that is not
            // rewritable.
            checkBoxFinalize_.Enabled = !mediaInfo_.IsRewritable;

            // The text box is only overwritten when the disc has a volume name. Otherwise, a name
            // the user already typed is kept.
            if (!string.IsNullOrEmpty(mediaInfo_.VolumeName))
            {
                textBoxVolumeName_.Text = mediaInfo_.VolumeName;
                // The manager is set directly here, because setting Text does not fire the Leave
                // handler that normally stores the name.
                GALRALIX.WizardBurn.Common.WizardBurnManager.VolumeName = textBoxVolumeName_.Text;
            }

            // If both used and free bytes are 0, the total is 0. This check avoids dividing by
            // zero below.
            if (mediaInfo_.UsedBytes == 0 && mediaInfo_.FreeBytes == 0)
            {
                progressBarMedia_.Value = 0;
            }
            else
            {
                // Used bytes are multiplied by 100 before the integer division, so the percentage
                // is not truncated to 0 too early. For example, 300 MB used and 700 MB free gives
                // 30000 MB / 1000 MB = 30.
                progressBarMedia_.Value = (int)((mediaInfo_.UsedBytes * 100) / (mediaInfo_.FreeBytes + mediaInfo_.UsedBytes));
            }

            // -1 means that no matching entry has been found yet.
            int desiredWriteSpeedIndex = -1;
            int currWriteSpeedIndex = -1;
            foreach (long speed in mediaInfo_.SupportedWriteSpeeds)
            {
                comboBoxWriteSpeed_.Items.Add(FormatWriteSpeed(speed, mediaInfo_.WriteSpeedUnit));
                // The saved speed is checked first, so if one speed matches both the saved and the
                // current value, only the desired index is set. If the list repeats a matching
                // speed, the later entry wins.
                if (speed == GALRALIX.WizardBurn.Common.WizardBurnManager.WriteSpeed)
                {
                    desiredWriteSpeedIndex = comboBoxWriteSpeed_.Items.Count - 1;
                }
                else if (mediaInfo_.CurrentWriteSpeed == speed)
                {
                    currWriteSpeedIndex = comboBoxWriteSpeed_.Items.Count - 1;
                }
            }
            // The saved WriteSpeed is picked first, then the drive's current speed, then the last
            // entry in the list. With no supported speeds, Count - 1 is -1, which leaves nothing
            // selected. Setting SelectedIndex raises SelectedIndexChanged, which stores the chosen
            // speed back into WizardBurnManager.
            comboBoxWriteSpeed_.SelectedIndex = (desiredWriteSpeedIndex >= 0) ? desiredWriteSpeedIndex : (currWriteSpeedIndex >= 0 ?
                currWriteSpeedIndex : comboBoxWriteSpeed_.Items.Count - 1);
        }

        //Refresh the media info of the selected recorder
        private void RefreshMediaInfo()
        {
            // The recorder is taken from the manager's RecorderId, so the media shown follows the
            // recorder chosen there.
            mediaInfo_ = GALRALIX.WizardBurn.Common.WizardBurnManager.GetMediaInfo(GALRALIX.WizardBurn.Common.WizardBurnManager.RecorderId);
            // Null is treated as no usable media: the controls are reset and Next is disabled.
            if (mediaInfo_ == null)
            {
                ClearMediaInfo();
            }
            else
            {
                ShowMediaInfo();
            }
        }

        //Update the device status
        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            // A refresh updates only the media fields and the speed choice. The saved check box
            // and verify values are not reapplied.
            RefreshMediaInfo();
        }

        /// <summary>
        /// This and the next three handlers also run when OnEnterPage assigns Checked, so the
        /// manager gets the same value written back.
        /// </summary>
        private void checkBoxErase_CheckedChanged(object sender, EventArgs e)
        {
            GALRALIX.WizardBurn.Common.WizardBurnManager.EraseMedia = checkBoxErase_.Checked;
            // Full erase is offered only while erase is checked. Its saved value is not changed
            // when it is hidden.
            checkBoxFullErase_.Visible = checkBoxErase_.Checked;
        }

        private void checkBoxFinalize_CheckedChanged(object sender, EventArgs e)
        {
            // This value is kept even while the box is disabled for rewritable media.
            GALRALIX.WizardBurn.Common.WizardBurnManager.FinalizeMedia = checkBoxFinalize_.Checked;
        }

        private void checkBoxEject_CheckedChanged(object sender, EventArgs e)
        {
            GALRALIX.WizardBurn.Common.WizardBurnManager.EjectMedia = checkBoxEject_.Checked;
        }

        private void checkBoxFullErase_CheckedChanged(object sender, EventArgs e)
        {
            // This is stored even when the box is hidden, so an earlier choice can remain set.
            GALRALIX.WizardBurn.Common.WizardBurnManager.FullErase = checkBoxFullErase_.Checked;
        }

        private void comboBoxWriteSpeed_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The null check covers a refresh that found no media, where mediaInfo_ is null.
            if (comboBoxWriteSpeed_.SelectedIndex >= 0 && mediaInfo_ != null)
            {
                // Combo items are added one per entry of SupportedWriteSpeeds, in the same order,
                // so the selected index maps straight back to a speed. Adding any other item to
                // this combo would break that mapping.
                GALRALIX.WizardBurn.Common.WizardBurnManager.WriteSpeed = mediaInfo_.SupportedWriteSpeeds[comboBoxWriteSpeed_.SelectedIndex];
            }
        }

        private void comboBoxVerifyType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxVerifyType_.SelectedIndex >= 0)
            {
                // This cast is the inverse of the one in OnEnterPage, so the index and
                // BurnVerificationLevel must keep the same order.
                GALRALIX.WizardBurn.Common.WizardBurnManager.BurnVerification = (BurnVerificationLevel)comboBoxVerifyType_.SelectedIndex;
            }
        }

        /// <summary>
        /// The name is stored only when focus leaves the box, so typing alone doesn't update the
        /// manager.
        /// </summary>
        private void textBoxVolumeName_Leave(object sender, EventArgs e)
        {
            // A typed volume name is stored when the text box loses focus.
            GALRALIX.WizardBurn.Common.WizardBurnManager.VolumeName = textBoxVolumeName_.Text;
        }
    }


}
