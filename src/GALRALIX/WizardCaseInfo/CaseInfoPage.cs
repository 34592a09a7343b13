/*
 * Loads the owning CaseInfoForm's CaseInfo into four input controls when the page is entered and
 * writes their text back when it is left. In read-only mode the controls are disabled after they
 * are filled. On entry, the history list is loaded and shown in the three combo boxes. On leave,
 * their texts are merged into that list and saved. The same list field is reused on every entry.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data;

using RennoVia.Controls.Wizard;
using RennoVia.Controls;

using GALRALIX.GUI;

namespace GALRALIX.WizardCaseInfo
{
	/// <summary>
	/// Wizard page that edits the case, evidence, agency and device fields of the owning
	/// CaseInfoForm's CaseInfo. The three combo boxes offer earlier entries from a shared history.
	/// </summary>
	public class CaseInfoPage : InteriorPage
	{

		private Label labelDeviceInfo;
		/// <summary>
		/// A plain text box, so device notes never go into the shared history or any drop-down.
		/// </summary>
		private TextBox textBoxDeviceInfo;
		private Label labelCaseNumber;
		private Label labelPropertyEvidenceNumber;
		/// <summary>
		/// Combo boxes, not text boxes, so free text can be typed while earlier entries appear in
		/// the drop-down.
		/// </summary>
		private ComboBox textBoxCaseNumber;
		private ComboBox textBoxPropertyEvidenceNumber;
		private ComboBox textBoxCompanyAgency;
		private Label labelCompanyAgency;
		private SortedList mainDependentValues = new SortedList();
		/// <summary>
		/// The history list that both page methods share; OnEnterPage fills it and OnLeavePage
		/// saves it.
		/// </summary>
		private SortedList mainIndependentValues = new SortedList();

		public CaseInfoPage() : base()
		{
			InitializeComponent();
			// The icon and the localized title and subtitle come from the shared resource manager.
			this.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardCaseInfo.CaseInfoPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardCaseInfo.CaseInfoPage.Subtitle");
		}

		/// <summary>
		/// Occurs when the page has been selected.
		/// </summary>
		public override void OnEnterPage(EventArgs args,int PrevPage)
		{
			// The wizard's parent must be a CaseInfoForm; any other parent makes the cast null and
			// this line throws.
			CaseInfo caseInfo = (this.Wizard.Parent as CaseInfoForm).CaseInfo;

			this.textBoxCaseNumber.Text = caseInfo.CaseNumber;
			this.textBoxPropertyEvidenceNumber.Text = caseInfo.PropertyEvidenceNumber;
			this.textBoxDeviceInfo.Text = caseInfo.DeviceInfo;
			this.textBoxCompanyAgency.Text = caseInfo.CompanyAgency;

			// This check runs after the values are copied in, so disabled controls still show the
			// case's data.
			if (Common.Model.ReadOnlyMode)
			{
				textBoxCaseNumber.Enabled = false;
				textBoxPropertyEvidenceNumber.Enabled = false;
				textBoxDeviceInfo.Enabled = false;
				textBoxCompanyAgency.Enabled = false;
			}

			// All three combo boxes share a single history list, so an entry typed into one box is
			// offered in all of them.
			CaseInfoUtils.LoadIndependentHistory(this.mainIndependentValues);
			CaseInfoUtils.FillIndependentComboBox(this.textBoxCaseNumber, mainIndependentValues);
			CaseInfoUtils.FillIndependentComboBox(this.textBoxCompanyAgency, mainIndependentValues);
			CaseInfoUtils.FillIndependentComboBox(this.textBoxPropertyEvidenceNumber, mainIndependentValues);		
		}

		/// <summary>
		/// Occurs when the page has been left.
		/// </summary>
		public override void OnLeavePage(EventArgs args)
		{
			CaseInfo caseInfo = (this.Wizard.Parent as CaseInfoForm).CaseInfo;

			// The form's CaseInfo is written back even in read-only mode. The disabled boxes still
			// hold the values loaded on entry, so they are unchanged.
			caseInfo.CaseNumber = this.textBoxCaseNumber.Text;
			caseInfo.PropertyEvidenceNumber = this.textBoxPropertyEvidenceNumber.Text;
			caseInfo.DeviceInfo = this.textBoxDeviceInfo.Text;
			caseInfo.CompanyAgency = this.textBoxCompanyAgency.Text;
						
			// Each box's current text is merged into the shared list before the whole list is
			// saved in one call.
			CaseInfoUtils.FillIndependentHistory(this.textBoxCaseNumber, this.mainIndependentValues);
			CaseInfoUtils.FillIndependentHistory(this.textBoxCompanyAgency, this.mainIndependentValues);
			CaseInfoUtils.FillIndependentHistory(this.textBoxPropertyEvidenceNumber, this.mainIndependentValues);
			CaseInfoUtils.SaveIndependentHistory(this.mainIndependentValues);
		}

		/// <summary>
		/// Layout: device notes accept up to 1024 characters, the combo boxes 255, and each
		/// drop-down shows at most 15 items.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelCaseNumber = new System.Windows.Forms.Label();
			this.labelPropertyEvidenceNumber = new System.Windows.Forms.Label();
			this.labelDeviceInfo = new System.Windows.Forms.Label();
			this.labelCompanyAgency = new System.Windows.Forms.Label();
			this.textBoxDeviceInfo = new System.Windows.Forms.TextBox();
			this.textBoxCaseNumber = new System.Windows.Forms.ComboBox();
			this.textBoxPropertyEvidenceNumber = new System.Windows.Forms.ComboBox();
			this.textBoxCompanyAgency = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// labelCaseNumber
			// 
			this.labelCaseNumber.Location = new System.Drawing.Point(8, 72);
			this.labelCaseNumber.Name = "labelCaseNumber";
			this.labelCaseNumber.TabIndex = 1;
			this.labelCaseNumber.Text = "Case Number:";
			// 
			// labelPropertyEvidenceNumber
			// 
			this.labelPropertyEvidenceNumber.Location = new System.Drawing.Point(8, 104);
			this.labelPropertyEvidenceNumber.Name = "labelPropertyEvidenceNumber";
			this.labelPropertyEvidenceNumber.Size = new System.Drawing.Size(112, 24);
			this.labelPropertyEvidenceNumber.TabIndex = 3;
			this.labelPropertyEvidenceNumber.Text = "Property/Evidence Number:";
			// 
			// labelDeviceInfo
			// 
			this.labelDeviceInfo.AutoSize = true;
			this.labelDeviceInfo.Location = new System.Drawing.Point(8, 168);
			this.labelDeviceInfo.Name = "labelDeviceInfo";
			this.labelDeviceInfo.Size = new System.Drawing.Size(134, 16);
			this.labelDeviceInfo.TabIndex = 5;
			this.labelDeviceInfo.Text = "Device Information/Notes:";
			// 
			// labelCompanyAgency
			// 
			this.labelCompanyAgency.Location = new System.Drawing.Point(8, 136);
			this.labelCompanyAgency.Name = "labelCompanyAgency";
			this.labelCompanyAgency.Size = new System.Drawing.Size(104, 16);
			this.labelCompanyAgency.TabIndex = 5;
			this.labelCompanyAgency.Text = "Company/Agency:";
			// 
			// textBoxDeviceInfo
			// 
			this.textBoxDeviceInfo.Location = new System.Drawing.Point(8, 184);
			this.textBoxDeviceInfo.MaxLength = 1024;
			this.textBoxDeviceInfo.Multiline = true;
			this.textBoxDeviceInfo.Name = "textBoxDeviceInfo";
			this.textBoxDeviceInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxDeviceInfo.Size = new System.Drawing.Size(472, 120);
			this.textBoxDeviceInfo.TabIndex = 7;
			this.textBoxDeviceInfo.Text = "";
			// 
			// textBoxCaseNumber
			// 
			this.textBoxCaseNumber.Location = new System.Drawing.Point(112, 72);
			this.textBoxCaseNumber.MaxDropDownItems = 15;
			this.textBoxCaseNumber.MaxLength = 255;
			this.textBoxCaseNumber.Name = "textBoxCaseNumber";
			this.textBoxCaseNumber.Size = new System.Drawing.Size(368, 21);
			this.textBoxCaseNumber.TabIndex = 1;
			// 
			// textBoxPropertyEvidenceNumber
			// 
			this.textBoxPropertyEvidenceNumber.Location = new System.Drawing.Point(112, 104);
			this.textBoxPropertyEvidenceNumber.MaxDropDownItems = 15;
			this.textBoxPropertyEvidenceNumber.MaxLength = 255;
			this.textBoxPropertyEvidenceNumber.Name = "textBoxPropertyEvidenceNumber";
			this.textBoxPropertyEvidenceNumber.Size = new System.Drawing.Size(368, 21);
			this.textBoxPropertyEvidenceNumber.TabIndex = 2;
			// 
			// textBoxCompanyAgency
			// 
			this.textBoxCompanyAgency.Location = new System.Drawing.Point(112, 136);
			this.textBoxCompanyAgency.MaxDropDownItems = 15;
			this.textBoxCompanyAgency.MaxLength = 255;
			this.textBoxCompanyAgency.Name = "textBoxCompanyAgency";
			this.textBoxCompanyAgency.Size = new System.Drawing.Size(368, 21);
			this.textBoxCompanyAgency.TabIndex = 3;
			// 
			// CaseInfoPage
			// 
			this.Controls.Add(this.textBoxCompanyAgency);
			this.Controls.Add(this.textBoxPropertyEvidenceNumber);
			this.Controls.Add(this.textBoxCaseNumber);
			this.Controls.Add(this.textBoxDeviceInfo);
			this.Controls.Add(this.labelCompanyAgency);
			this.Controls.Add(this.labelDeviceInfo);
			this.Controls.Add(this.labelPropertyEvidenceNumber);
			this.Controls.Add(this.labelCaseNumber);
			this.Name = "CaseInfoPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelCaseNumber, 0);
			this.Controls.SetChildIndex(this.labelPropertyEvidenceNumber, 0);
			this.Controls.SetChildIndex(this.labelDeviceInfo, 0);
			this.Controls.SetChildIndex(this.labelCompanyAgency, 0);
			this.Controls.SetChildIndex(this.textBoxDeviceInfo, 0);
			this.Controls.SetChildIndex(this.textBoxCaseNumber, 0);
			this.Controls.SetChildIndex(this.textBoxPropertyEvidenceNumber, 0);
			this.Controls.SetChildIndex(this.textBoxCompanyAgency, 0);
			this.ResumeLayout(false);
		}
	}	
}
