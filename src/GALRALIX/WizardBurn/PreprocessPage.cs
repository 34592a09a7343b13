/*
 * A wizard page that shows a read-only list of messages. Each time the page is entered, the list
 * box is emptied and then filled with the recorder info entries followed by the options info
 * entries from WizardBurnManager.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using Common = GALRALIX.WizardBurn;
using GALRALIX.WizardBurn;

namespace GALRALIX.WizardBurn
{
    public class PreprocessPage : RennoVia.Controls.Wizard.InteriorPage
    {
        private ListBox messagesListBox_;
        public PreprocessPage():base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
        }
        private void InitializeComponent()
        {
            this.messagesListBox_ = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // messagesListBox_
            // 
            this.messagesListBox_.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (204)));
            this.messagesListBox_.HorizontalScrollbar = true;
            this.messagesListBox_.ItemHeight = 16;
            this.messagesListBox_.Location = new System.Drawing.Point(16, 80);
            this.messagesListBox_.Name = "messagesListBox_";
            this.messagesListBox_.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.messagesListBox_.Size = new System.Drawing.Size(456, 212);
            this.messagesListBox_.TabIndex = 1;
            this.Controls.Add(this.messagesListBox_);
            // 
            // PreprocessPage
            // 
            this.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
            this.Title = Common.ResourceManager.GetString("WizardBurn.PreprocessPage.Title");
            this.Subtitle = Common.ResourceManager.GetString("WizardBurn.PreprocessPage.Subtitle");
            this.Name = "PreprocessPage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.messagesListBox_, 0);
            this.ResumeLayout(false);

        }
		#region Methods

        public override void OnEnterPage(System.EventArgs args, int PrevPage)
        {
            base.OnEnterPage(args, PrevPage);
        
            // The list is cleared first so that entering the page again does not add a second copy
            // of the entries.
            messagesListBox_.Items.Clear();
            messagesListBox_.Items.AddRange(Common.WizardBurnManager.WizardRecorderInfo.ToArray());
            messagesListBox_.Items.AddRange(Common.WizardBurnManager.WizardOptionsInfo.ToArray());
        }
    }   

		#endregion
}
