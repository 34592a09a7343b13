/*
 * Builds the wizard page where the user picks a date layout and a start and end time for the tower
 * import, and turns those choices into an XML import file and a summary list when the page is
 * left. The dateFormats table is shared state: the constructor fills the combo box from its keys,
 * the selection handler applies its .NET patterns to both pickers, and ProcessChosenGrammar hands
 * both of its patterns to OnLeavePage. OnLeavePage writes import.xml, rebuilds the manager's
 * DisplayInfo list and records the file as ImportedSource. OnNext then sets the back page of the
 * following wizard page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;
using System.IO;

namespace GALRALIX.WizardImport
{
    public class TowerSettingsPage : InteriorPage
    {

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox settingsGroupBox_;
        private System.Windows.Forms.Label dateSettingsLabel_;
        private System.Windows.Forms.ComboBox dateFormatComboBox_;
        private GroupBox timePeriodGroupBox_;
        private DateTimePicker endDateTimePicker_;
        private DateTimePicker startDateTimePicker_;
        private Label endDateLabel_;
        private Label startDateLabel_;
        // this associates each key value pair with a C-like strftime() format and the 
        // analogous format which the C# Date.ToString() method understands
        Dictionary< string, KeyValuePair<string, string> > dateFormats;
        public TowerSettingsPage()
        {
            // Each entry maps a label shown in the combo box to a pair. The pair's Key is the
            // strftime pattern passed to the import manager, and its Value is the .NET pattern
            // used by the pickers and for formatting the dates. Labels must stay unique, and the
            // one selected at the end of the constructor must be among them.
            this.dateFormats = new Dictionary<string, KeyValuePair<string, string> >();
            this.dateFormats.Add( "month/day/year" ,    new KeyValuePair<String,String>( "%m-%d-%Y %H:%M:%S", "MM/dd/yyyy HH:mm:ss")  );
            this.dateFormats.Add( "day/month/year" ,    new KeyValuePair<String,String>( "%d-%m-%Y %H:%M:%S", "dd/MM/yyyy HH:mm:ss")  );
            this.dateFormats.Add( "year/day/month" ,    new KeyValuePair<String,String>( "%Y-%d-%m %H:%M:%S", "yyyy/dd/MM HH:mm:ss")  );
            this.dateFormats.Add( "year/month/day" ,    new KeyValuePair<String,String>( "%Y-%m-%d %H:%M:%S", "yyyy/MM/dd HH:mm:ss")  );

            // initializes this page
            this.InitializeComponent();
            this.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
            this.Title = Common.ResourceManager.GetString("WizardImport.TowerSettingsPage.Title");
            this.Subtitle = Common.ResourceManager.GetString("WizardImport.TowerSettingsPage.Subtitle");

            // The items come straight from the dictionary keys, so every item the user can pick is
            // a valid key for the lookups in the selection handler and in ProcessChosenGrammar.
            this.dateFormatComboBox_.Items.Clear();
            foreach( string s in this.dateFormats.Keys )
            {
                this.dateFormatComboBox_.Items.Add( s );
            }
            // This must run after InitializeComponent, which wires SelectedIndexChanged. Setting
            // the item here fires that handler, so both pickers switch from the designer format to
            // "MM/dd/yyyy HH:mm:ss" before the page is shown.
            this.dateFormatComboBox_.SelectedItem = "month/day/year";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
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
            this.settingsGroupBox_ = new System.Windows.Forms.GroupBox();
            this.dateFormatComboBox_ = new System.Windows.Forms.ComboBox();
            this.dateSettingsLabel_ = new System.Windows.Forms.Label();
            this.timePeriodGroupBox_ = new System.Windows.Forms.GroupBox();
            this.endDateTimePicker_ = new System.Windows.Forms.DateTimePicker();
            this.startDateTimePicker_ = new System.Windows.Forms.DateTimePicker();
            this.endDateLabel_ = new System.Windows.Forms.Label();
            this.startDateLabel_ = new System.Windows.Forms.Label();
            this.settingsGroupBox_.SuspendLayout();
            this.timePeriodGroupBox_.SuspendLayout();
            this.SuspendLayout();
            // 
            // settingsGroupBox_
            // 
            this.settingsGroupBox_.Controls.Add(this.dateFormatComboBox_);
            this.settingsGroupBox_.Controls.Add(this.dateSettingsLabel_);
            this.settingsGroupBox_.Location = new System.Drawing.Point(66, 116);
            this.settingsGroupBox_.Name = "settingsGroupBox_";
            this.settingsGroupBox_.Size = new System.Drawing.Size(310, 54);
            this.settingsGroupBox_.TabIndex = 4;
            this.settingsGroupBox_.TabStop = false;
            this.settingsGroupBox_.Text = Common.ResourceManager.GetString("WizardImport.TowerSettingsPage.SettingsGroupBox.Text");
            // 
            // dateFormatComboBox_
            // 
            this.dateFormatComboBox_.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dateFormatComboBox_.FormattingEnabled = true;
            this.dateFormatComboBox_.Location = new System.Drawing.Point(150, 19);
            this.dateFormatComboBox_.Name = "dateFormatComboBox_";
            this.dateFormatComboBox_.Size = new System.Drawing.Size(132, 21);
            this.dateFormatComboBox_.TabIndex = 8;
            this.dateFormatComboBox_.SelectedIndexChanged += new System.EventHandler(this.DateFormatComboBoxSelectedIndexChanged);
            // 
            // dateSettingsLabel_
            // 
            this.dateSettingsLabel_.AutoSize = true;
            this.dateSettingsLabel_.Location = new System.Drawing.Point(8, 23);
            this.dateSettingsLabel_.Name = "dateSettingsLabel_";
            this.dateSettingsLabel_.Size = new System.Drawing.Size(135, 13);
            this.dateSettingsLabel_.TabIndex = 0;
            this.dateSettingsLabel_.Text = Common.ResourceManager.GetString("WizardImport.TowerSettingsPage.DateSettingsLabel.Text");
            // 
            // timePeriodGroupBox_
            // 
            this.timePeriodGroupBox_.Controls.Add(this.endDateTimePicker_);
            this.timePeriodGroupBox_.Controls.Add(this.startDateTimePicker_);
            this.timePeriodGroupBox_.Controls.Add(this.endDateLabel_);
            this.timePeriodGroupBox_.Controls.Add(this.startDateLabel_);
            this.timePeriodGroupBox_.Location = new System.Drawing.Point(66, 176);
            this.timePeriodGroupBox_.Name = "timePeriodGroupBox_";
            this.timePeriodGroupBox_.Size = new System.Drawing.Size(310, 82);
            this.timePeriodGroupBox_.TabIndex = 5;
            this.timePeriodGroupBox_.TabStop = false;
            this.timePeriodGroupBox_.Text = Common.ResourceManager.GetString("WizardImport.TowerSettingsPage.TimePeriodGroupBox.Text");
            // 
            // endDateTimePicker_
            // 
            this.endDateTimePicker_.CustomFormat = "MM/dd/yyyy   HH:mm:ss";
            this.endDateTimePicker_.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.endDateTimePicker_.Location = new System.Drawing.Point(150, 45);
            this.endDateTimePicker_.Name = "endDateTimePicker_";
            this.endDateTimePicker_.Size = new System.Drawing.Size(140, 20);
            this.endDateTimePicker_.TabIndex = 12;
            // 
            // startDateTimePicker_
            // 
            this.startDateTimePicker_.CustomFormat = "MM/dd/yyyy   HH:mm:ss";
            this.startDateTimePicker_.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.startDateTimePicker_.Location = new System.Drawing.Point(150, 19);
            this.startDateTimePicker_.Name = "startDateTimePicker_";
            this.startDateTimePicker_.Size = new System.Drawing.Size(140, 20);
            this.startDateTimePicker_.TabIndex = 11;
            // 
            // endDateLabel_
            // 
            this.endDateLabel_.AutoSize = true;
            this.endDateLabel_.Location = new System.Drawing.Point(8, 49);
            this.endDateLabel_.Name = "endDateLabel_";
            this.endDateLabel_.Size = new System.Drawing.Size(53, 13);
            this.endDateLabel_.TabIndex = 10;
            this.endDateLabel_.Text = Common.ResourceManager.GetString("WizardImport.TowerSettingsPage.EndDateLabel.Text");
            // 
            // startDateLabel_
            // 
            this.startDateLabel_.AutoSize = true;
            this.startDateLabel_.Location = new System.Drawing.Point(8, 23);
            this.startDateLabel_.Name = "startDateLabel_";
            this.startDateLabel_.Size = new System.Drawing.Size(56, 13);
            this.startDateLabel_.TabIndex = 9;
            this.startDateLabel_.Text = Common.ResourceManager.GetString("WizardImport.TowerSettingsPage.StartDateLabel.Text");
            // 
            // TowerSettingsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.timePeriodGroupBox_);
            this.Controls.Add(this.settingsGroupBox_);
            this.Name = "TowerSettingsPage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.settingsGroupBox_, 0);
            this.Controls.SetChildIndex(this.timePeriodGroupBox_, 0);
            this.settingsGroupBox_.ResumeLayout(false);
            this.settingsGroupBox_.PerformLayout();
            this.timePeriodGroupBox_.ResumeLayout(false);
            this.timePeriodGroupBox_.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        // event handling
        public override void OnEnterPage(EventArgs args, int PrevPage)
        {
            base.OnEnterPage (args, PrevPage);
        }

        public override void OnLeavePage(EventArgs args)
        {
            // The file goes next to the running assembly; for example, an assembly at C:\App\x.exe
            // gives C:\App\import.xml.
            string directory = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
            string importFile = directory + "\\import.xml";
            string cppGrammar;
            string sharpGrammar;

            // Resolves the chosen label into both patterns. It throws when there is no match, so
            // nothing is written in that case.
            ProcessChosenGrammar(
                ( string )this.dateFormatComboBox_.SelectedItem, 
                out cppGrammar, 
                out sharpGrammar );

            // Both dates are formatted with the .NET half of the same entry whose strftime half is
            // passed alongside them, so their field order matches the pattern. For example, with
            // "day/month/year" the day comes first in both.
            Common.WizardBackupImportManager.CreateTowersImportedXML( 
                importFile,
                cppGrammar,
                startDateTimePicker_.Value.ToString( sharpGrammar ),
                endDateTimePicker_.Value.ToString( sharpGrammar  ));
            
            // The summary is cleared and rebuilt on every exit from the page, so going back and
            // forward again does not duplicate entries. Each resource heading is followed by its
            // value, indented by ten spaces.
            Common.WizardBackupImportManager.DisplayInfo.Clear();
            Common.WizardBackupImportManager.DisplayInfo.Add(Common.ResourceManager.GetString("WizardImport.PreprocessPage.PreprocessListBox.Items0"));
            Common.WizardBackupImportManager.DisplayInfo.Add("          " + Common.WizardBackupImportManager.Session.SummaryInfo.BackupType);

            Common.WizardBackupImportManager.DisplayInfo.Add(Common.ResourceManager.GetString("WizardImport.PreprocessPage.PreprocessListBox.TowerSourceItem"));
            Common.WizardBackupImportManager.DisplayInfo.Add("          " + Common.WizardBackupImportManager.Source);

            Common.WizardBackupImportManager.DisplayInfo.Add(Common.ResourceManager.GetString("WizardImport.PreprocessPage.PreprocessListBox.CallsSourceItem"));
            Common.WizardBackupImportManager.DisplayInfo.Add("          " + Common.WizardBackupImportManager.Source2);

            Common.WizardBackupImportManager.DisplayInfo.Add(Common.ResourceManager.GetString("WizardImport.PreprocessPage.PreprocessListBox.DateFormatItem"));
            Common.WizardBackupImportManager.DisplayInfo.Add("          " + this.dateFormatComboBox_.SelectedItem );

            Common.WizardBackupImportManager.DisplayInfo.Add(Common.ResourceManager.GetString("WizardImport.PreprocessPage.PreprocessListBox.StartDateItem"));
            Common.WizardBackupImportManager.DisplayInfo.Add("          " +
                  startDateTimePicker_.Value.ToString( sharpGrammar ));

            Common.WizardBackupImportManager.DisplayInfo.Add(Common.ResourceManager.GetString("WizardImport.PreprocessPage.PreprocessListBox.EndDateItem"));
            Common.WizardBackupImportManager.DisplayInfo.Add("          " +
                endDateTimePicker_.Value.ToString( sharpGrammar ));

            // Assigned only after CreateTowersImportedXML returns, so an exception there leaves
            // the previous ImportedSource unchanged.
            Common.WizardBackupImportManager.ImportedSource = importFile;

            base.OnLeavePage (args);
        }

        public override void OnNext (EventArgs args, ref int pageNext)
        {
            // After the base handling, the page at index 5 gets index 4 as its back page, so Back
            // from there returns to index 4.
            base.OnNext(args, ref pageNext);

            // sets the back page of the following page.
            Wizard.Pages[5].BackPage = 4;
        }

        /// <summary>
        /// Only the Value, the .NET half, is needed for display. The lookup cannot miss, because
        /// the combo items are the dictionary keys.
        /// </summary>
        private void DateFormatComboBoxSelectedIndexChanged( object Sender, EventArgs e ) 
        {
            // the date formats are associated with a C-like date-time format and an analogous 
            // date-time format which the C# code understands.
            this.startDateTimePicker_.CustomFormat = this.dateFormats[ 
                (string) dateFormatComboBox_.SelectedItem ].Value;
            this.endDateTimePicker_.CustomFormat = this.dateFormats[
                (string) dateFormatComboBox_.SelectedItem ].Value;
        }
        private void StartDateTimePickerValueChanged( object Sender, EventArgs e )
        {
            this.endDateTimePicker_.MinDate = this.startDateTimePicker_.Value;
        }
        private void EndDateTimePickerValueChanged( object Sender, EventArgs e )
        {
            this.startDateTimePicker_.MaxDate = this.endDateTimePicker_.Value;
        }

        /// <summary>
        /// On a match, Key goes to cppGrammar and Value to sharpGrammar. A label that is not a key
        /// throws a plain Exception, and a null label makes ContainsKey throw ArgumentNullException
        /// first.
        /// </summary>
        private void ProcessChosenGrammar( string userGrammar, 
            out string cppGrammar, out string sharpGrammar )
        {
            if( this.dateFormats.ContainsKey( userGrammar ) )
            {
                KeyValuePair<string,string> val = this.dateFormats[ userGrammar ];
                sharpGrammar = val.Value;
                cppGrammar = val.Key;
                return;
            }
            throw new Exception( "Unknown date format" );
        }
    }
}
