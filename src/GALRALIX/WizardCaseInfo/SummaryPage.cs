/*
 * Wizard page that lists the collected case details as caption and value rows in a message list
 * box. Each time the page is entered, it rebuilds the list from the CaseInfo held by the wizard's
 * parent CaseInfoForm, so edits made on earlier pages show up. Captions, title and subtitle are
 * resource strings, and the icon is looked up for the current service.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace GALRALIX.WizardCaseInfo
{
	/// <summary>
	/// Summary of the entered case information.
	/// </summary>
	public class SummaryPage : RennoVia.Controls.Wizard.InteriorPage
	{
		private RennoVia.Controls.MessageListBox listboxMessage;
        
        /// <summary>
        /// Clears the list first so that re-entering the page does not duplicate rows. The parent
        /// is cast with as, so a parent other than CaseInfoForm gives null and the CaseInfo access
        /// throws. Rows follow this fixed order, which puts CompanyAgency before DeviceInfo, unlike
        /// the field order in CaseInfo.
        /// </summary>
        public override void OnEnterPage(EventArgs args, int PrevPage)	
		{
            listboxMessage.Items.Clear();

            CaseInfo caseInfo = (Wizard.Parent as CaseInfoForm).CaseInfo;

            AddMessage(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.CaseNumber"),caseInfo.CaseNumber);
            AddMessage(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.PropertyEvidenceNumber"),caseInfo.PropertyEvidenceNumber);
            AddMessage(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.CompanyAgency"),caseInfo.CompanyAgency);
            AddMessage(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.DeviceInfo"),caseInfo.DeviceInfo);
            AddMessage(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Examiner"),caseInfo.Examiner);
            AddMessage(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Address1"),caseInfo.Address1);
            AddMessage(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Address2"),caseInfo.Address2);
            AddMessage(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.City"),caseInfo.City);
            AddMessage(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.State"),caseInfo.State);
            AddMessage(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Zip"),caseInfo.Zip);
            AddMessage(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Country"),caseInfo.Country);
            AddMessage(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Phone"),caseInfo.Phone);
            AddMessage(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Fax"),caseInfo.Fax);
            AddMessage(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Email"),caseInfo.Email);
            AddMessage(Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.ExaminerInfo"),caseInfo.ExaminerInfo);
        }
        /// <summary>
        /// Each row is a ParseMessageEventArgs of type None holding the caption and the value; a
        /// null value is passed through as is.
        /// </summary>
        private void AddMessage(string caption, string message)
        {
            RennoVia.Controls.ParseMessageEventArgs args=new RennoVia.Controls.ParseMessageEventArgs(RennoVia.Controls.ParseMessageType.None,caption,message);
            listboxMessage.Items.Add(args);
        }

		/// <summary>
		/// InitializeComponent must come first because it creates listboxMessage. The icon is
		/// looked up per service, while the title and subtitle are plain resource strings.
		/// </summary>
		public SummaryPage()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

            this.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
            this.Title = Common.ResourceManager.GetString("WizardCaseInfo.SummaryPage.Title");
            this.Subtitle = Common.ResourceManager.GetString("WizardCaseInfo.SummaryPage.Subtitle");
		}

        #region Designer generated code
        /// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.listboxMessage = new RennoVia.Controls.MessageListBox();
            this.SuspendLayout();
            // 
            // listboxMessage
            // 
            this.listboxMessage.AutoScroll = true;
            this.listboxMessage.AutoScrollMinSize = new System.Drawing.Size(426, 0);
            this.listboxMessage.BackColor = System.Drawing.Color.White;
            this.listboxMessage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.listboxMessage.Location = new System.Drawing.Point(16, 104);
            this.listboxMessage.Name = "listboxMessage";
            this.listboxMessage.SelectedIndex = -1;
            this.listboxMessage.SelectedItem = null;
            this.listboxMessage.Size = new System.Drawing.Size(456, 169);
            this.listboxMessage.TabIndex = 9;
            // 
            // SummaryPage
            // 
            this.Controls.Add(this.listboxMessage);
            this.Name = "SummaryPage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.listboxMessage, 0);
            this.ResumeLayout(false);

        }
		#endregion
	}
}
