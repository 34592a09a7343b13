/*
 * Wizard page that edits the examiner contact fields of the CaseInfo owned by the parent
 * CaseInfoForm. On entry it copies CaseInfo into the controls, then loads history stored under the
 * examiner combo's name into mainDependentValues. It passes each dependent combo, paired with the
 * examiner combo, to CaseInfoUtils with that history. Changing the examiner selection runs the
 * same history through SetActiveComboBoxItem. On leaving, the page writes the control text back to
 * CaseInfo, records each dependent combo into the history and then saves it.
 */
using System;
using System.Text;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.WizardCaseInfo
{
	public class ExaminerInfoPage : RennoVia.Controls.Wizard.InteriorPage
	{
		/// <summary>
		/// History shared by OnEnterPage, the examiner selection handler and OnLeavePage. It is
		/// loaded on entry and recorded and saved on leave, so all three work on the same list.
		/// </summary>
		private System.Collections.SortedList mainDependentValues = new System.Collections.SortedList();
		private System.Collections.SortedList mainIndependentValues = new System.Collections.SortedList();

		private System.Windows.Forms.Label labelExaminer;
		private System.Windows.Forms.Label labelAddress1;
		private System.Windows.Forms.Label labelAddress2;
		private System.Windows.Forms.Label labelCity;
		private System.Windows.Forms.Label labelState;
		private System.Windows.Forms.Label labelZip;
		private System.Windows.Forms.Label labelCountry;
		private System.Windows.Forms.Label labelPhone;
		private System.Windows.Forms.Label labelFax;
		private System.Windows.Forms.Label labelEmail;
		/// <summary>
		/// These fields are ComboBoxes, not text boxes, so they can offer history values. Only
		/// textBoxExaminerInfo is a plain TextBox, and it never takes part in the history.
		/// </summary>
		private System.Windows.Forms.ComboBox textBoxAddress1;
		private System.Windows.Forms.ComboBox textBoxAddress2;
		private System.Windows.Forms.ComboBox textBoxCountry;
		private System.Windows.Forms.ComboBox textBoxState;
		private System.Windows.Forms.ComboBox textBoxZip;
		private System.Windows.Forms.ComboBox textBoxCity;
		private System.Windows.Forms.ComboBox textBoxPhone;
		private System.Windows.Forms.ComboBox textBoxFax;
		private System.Windows.Forms.ComboBox textBoxEmail;
		private System.Windows.Forms.ComboBox textBoxExaminer;
		private System.Windows.Forms.TextBox textBoxExaminerInfo;
		private System.Windows.Forms.Label labelExaminerInfo;

		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			// The cast needs the wizard to be parented by a CaseInfoForm. Any other parent throws
			// InvalidCastException here, and the same applies in OnLeavePage.
			CaseInfo info = ((CaseInfoForm)Wizard.Parent).CaseInfo;

			textBoxExaminer.Text   = info.Examiner;
			textBoxAddress1.Text   = info.Address1;
			textBoxAddress2.Text   = info.Address2;
			textBoxCity.Text       = info.City;
			textBoxState.Text      = info.State;
			textBoxZip.Text        = info.Zip;
			textBoxCountry.Text    = info.Country;
			textBoxPhone.Text      = info.Phone;
			textBoxFax.Text        = info.Fax;
			textBoxEmail.Text      = info.Email;
			textBoxExaminerInfo.Text = info.ExaminerInfo;

			// The key is the control's Name, "textBoxExaminer", set in InitializeComponent. The
			// save call in OnLeavePage uses the same key, so renaming the control switches to a
			// different stored history. The load must run before the FillDependentComboBox calls
			// below, which read mainDependentValues.
			CaseInfoUtils.LoadDependentHistory(textBoxExaminer.Name, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxAddress1, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxAddress2, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxCity, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxState, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxZip, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxCountry, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxPhone, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxFax, mainDependentValues);
			CaseInfoUtils.FillDependentComboBox(textBoxExaminer, textBoxEmail, mainDependentValues);



			// Inputs are disabled only after they have been filled, so existing values stay
			// visible but cannot be edited. OnLeavePage still writes them back and saves the
			// history.
			if (Common.Model.ReadOnlyMode)
			{
				textBoxExaminer.Enabled = false;
				textBoxAddress1.Enabled = false;
				textBoxAddress2.Enabled = false;
				textBoxCity.Enabled     = false;
				textBoxState.Enabled    = false;
				textBoxZip.Enabled      = false;
				textBoxCountry.Enabled  = false;
				textBoxPhone.Enabled    = false;
				textBoxFax.Enabled      = false;
				textBoxEmail.Enabled    = false;
				textBoxExaminerInfo.Enabled = false;
			}
			
		}

		/// <summary>
		/// Every dependent combo is recorded with FillDependentHistory before SaveDependentHistory
		/// runs. Saving first would leave out the values entered on this visit.
		/// </summary>
		public override void OnLeavePage(EventArgs args)
		{
			CaseInfo info = ((CaseInfoForm)Wizard.Parent).CaseInfo;

			info.Examiner   = textBoxExaminer.Text;
			info.Address1   = textBoxAddress1.Text;
			info.Address2   = textBoxAddress2.Text;
			info.City       = textBoxCity.Text;
			info.State      = textBoxState.Text;
			info.Zip        = textBoxZip.Text;
			info.Country    = textBoxCountry.Text;
			info.Phone      = textBoxPhone.Text;
			info.Fax        = textBoxFax.Text;
			info.Email      = textBoxEmail.Text;
			info.ExaminerInfo = textBoxExaminerInfo.Text;

			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxAddress1, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxAddress2, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxCity, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxState, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxZip, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxCountry, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxPhone, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxFax, mainDependentValues);
			CaseInfoUtils.FillDependentHistory(textBoxExaminer, textBoxEmail, mainDependentValues);
			CaseInfoUtils.SaveDependentHistory(textBoxExaminer.Name, mainDependentValues);
		}

		private void UpdateResources()
		{
			// These resource strings replace the designer's placeholder label texts, such as
			// "Examiner:".
			labelExaminer.Text = Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Examiner");
			labelAddress1.Text = Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Address1");
			labelAddress2.Text = Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Address2");
			labelCity.Text     = Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.City");
			labelState.Text    = Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.State");
			labelZip.Text      = Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Zip");
			labelCountry.Text  = Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Country");
			labelPhone.Text    = Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Phone");
			labelFax.Text      = Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Fax");
			labelEmail.Text    = Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.Email");
			labelExaminerInfo.Text    = Common.ResourceManager.GetString("WizardCaseInfo.CaseInfo.ExaminerInfo");
		}

		public ExaminerInfoPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// The labels are created in InitializeComponent. Calling UpdateResources before it
			// would dereference null fields and throw NullReferenceException.
			UpdateResources();

			Icon     = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title    = Common.ResourceManager.GetString("WizardCaseInfo.ExaminerInfoPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardCaseInfo.ExaminerInfoPage.Subtitle");
		}

		/// <summary>
		/// Combo texts are limited to 255 characters and the notes box to 1024. The examiner combo
		/// is the only control with an event handler wired here.
		/// </summary>
		private void InitializeComponent() {
			this.labelExaminer = new System.Windows.Forms.Label();
			this.labelAddress1 = new System.Windows.Forms.Label();
			this.labelAddress2 = new System.Windows.Forms.Label();
			this.labelCity = new System.Windows.Forms.Label();
			this.labelState = new System.Windows.Forms.Label();
			this.labelZip = new System.Windows.Forms.Label();
			this.labelCountry = new System.Windows.Forms.Label();
			this.labelPhone = new System.Windows.Forms.Label();
			this.labelFax = new System.Windows.Forms.Label();
			this.labelEmail = new System.Windows.Forms.Label();
			this.textBoxExaminer = new System.Windows.Forms.ComboBox();
			this.textBoxAddress1 = new System.Windows.Forms.ComboBox();
			this.textBoxAddress2 = new System.Windows.Forms.ComboBox();
			this.textBoxCountry = new System.Windows.Forms.ComboBox();
			this.textBoxState = new System.Windows.Forms.ComboBox();
			this.textBoxZip = new System.Windows.Forms.ComboBox();
			this.textBoxCity = new System.Windows.Forms.ComboBox();
			this.textBoxPhone = new System.Windows.Forms.ComboBox();
			this.textBoxFax = new System.Windows.Forms.ComboBox();
			this.textBoxEmail = new System.Windows.Forms.ComboBox();
			this.textBoxExaminerInfo = new System.Windows.Forms.TextBox();
			this.labelExaminerInfo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelExaminer
			// 
			this.labelExaminer.Location = new System.Drawing.Point(8, 80);
			this.labelExaminer.Name = "labelExaminer";
			this.labelExaminer.Size = new System.Drawing.Size(56, 16);
			this.labelExaminer.TabIndex = 2;
			this.labelExaminer.Text = "Examiner:";
			// 
			// labelAddress1
			// 
			this.labelAddress1.Location = new System.Drawing.Point(8, 112);
			this.labelAddress1.Name = "labelAddress1";
			this.labelAddress1.Size = new System.Drawing.Size(56, 16);
			this.labelAddress1.TabIndex = 3;
			this.labelAddress1.Text = "Address1:";
			// 
			// labelAddress2
			// 
			this.labelAddress2.Location = new System.Drawing.Point(8, 144);
			this.labelAddress2.Name = "labelAddress2";
			this.labelAddress2.Size = new System.Drawing.Size(56, 16);
			this.labelAddress2.TabIndex = 4;
			this.labelAddress2.Text = "Address2:";
			// 
			// labelCity
			// 
			this.labelCity.Location = new System.Drawing.Point(32, 208);
			this.labelCity.Name = "labelCity";
			this.labelCity.Size = new System.Drawing.Size(32, 16);
			this.labelCity.TabIndex = 5;
			this.labelCity.Text = "City:";
			// 
			// labelState
			// 
			this.labelState.Location = new System.Drawing.Point(232, 176);
			this.labelState.Name = "labelState";
			this.labelState.Size = new System.Drawing.Size(40, 16);
			this.labelState.TabIndex = 6;
			this.labelState.Text = "State:";
			// 
			// labelZip
			// 
			this.labelZip.Location = new System.Drawing.Point(368, 176);
			this.labelZip.Name = "labelZip";
			this.labelZip.Size = new System.Drawing.Size(32, 16);
			this.labelZip.TabIndex = 7;
			this.labelZip.Text = "Zip:";
			// 
			// labelCountry
			// 
			this.labelCountry.Location = new System.Drawing.Point(16, 176);
			this.labelCountry.Name = "labelCountry";
			this.labelCountry.Size = new System.Drawing.Size(48, 16);
			this.labelCountry.TabIndex = 8;
			this.labelCountry.Text = "Country:";
			// 
			// labelPhone
			// 
			this.labelPhone.Location = new System.Drawing.Point(232, 208);
			this.labelPhone.Name = "labelPhone";
			this.labelPhone.Size = new System.Drawing.Size(40, 16);
			this.labelPhone.TabIndex = 9;
			this.labelPhone.Text = "Phone:";
			// 
			// labelFax
			// 
			this.labelFax.Location = new System.Drawing.Point(368, 208);
			this.labelFax.Name = "labelFax";
			this.labelFax.Size = new System.Drawing.Size(32, 16);
			this.labelFax.TabIndex = 10;
			this.labelFax.Text = "Fax:";
			// 
			// labelEmail
			// 
			this.labelEmail.Location = new System.Drawing.Point(24, 240);
			this.labelEmail.Name = "labelEmail";
			this.labelEmail.Size = new System.Drawing.Size(40, 16);
			this.labelEmail.TabIndex = 11;
			this.labelEmail.Text = "E-mail:";
			// 
			// textBoxExaminer
			// 
			this.textBoxExaminer.Location = new System.Drawing.Point(72, 80);
			this.textBoxExaminer.MaxDropDownItems = 15;
			this.textBoxExaminer.MaxLength = 255;
			this.textBoxExaminer.Name = "textBoxExaminer";
			this.textBoxExaminer.Size = new System.Drawing.Size(408, 21);
			this.textBoxExaminer.TabIndex = 2;
			this.textBoxExaminer.SelectedValueChanged += new System.EventHandler(this.textBoxExaminer_SelectedValueChanged);
			// 
			// textBoxAddress1
			// 
			this.textBoxAddress1.Location = new System.Drawing.Point(72, 112);
			this.textBoxAddress1.MaxDropDownItems = 15;
			this.textBoxAddress1.MaxLength = 255;
			this.textBoxAddress1.Name = "textBoxAddress1";
			this.textBoxAddress1.Size = new System.Drawing.Size(408, 21);
			this.textBoxAddress1.TabIndex = 3;
			// 
			// textBoxAddress2
			// 
			this.textBoxAddress2.Location = new System.Drawing.Point(72, 144);
			this.textBoxAddress2.MaxDropDownItems = 15;
			this.textBoxAddress2.MaxLength = 255;
			this.textBoxAddress2.Name = "textBoxAddress2";
			this.textBoxAddress2.Size = new System.Drawing.Size(408, 21);
			this.textBoxAddress2.TabIndex = 4;
			// 
			// textBoxCountry
			// 
			this.textBoxCountry.Location = new System.Drawing.Point(72, 176);
			this.textBoxCountry.MaxDropDownItems = 15;
			this.textBoxCountry.MaxLength = 255;
			this.textBoxCountry.Name = "textBoxCountry";
			this.textBoxCountry.Size = new System.Drawing.Size(152, 21);
			this.textBoxCountry.TabIndex = 5;
			// 
			// textBoxState
			// 
			this.textBoxState.Location = new System.Drawing.Point(272, 176);
			this.textBoxState.MaxDropDownItems = 15;
			this.textBoxState.MaxLength = 255;
			this.textBoxState.Name = "textBoxState";
			this.textBoxState.Size = new System.Drawing.Size(88, 21);
			this.textBoxState.TabIndex = 6;
			// 
			// textBoxZip
			// 
			this.textBoxZip.Location = new System.Drawing.Point(400, 176);
			this.textBoxZip.MaxDropDownItems = 15;
			this.textBoxZip.MaxLength = 255;
			this.textBoxZip.Name = "textBoxZip";
			this.textBoxZip.Size = new System.Drawing.Size(80, 21);
			this.textBoxZip.TabIndex = 7;
			// 
			// textBoxCity
			// 
			this.textBoxCity.Location = new System.Drawing.Point(72, 208);
			this.textBoxCity.MaxDropDownItems = 15;
			this.textBoxCity.MaxLength = 255;
			this.textBoxCity.Name = "textBoxCity";
			this.textBoxCity.Size = new System.Drawing.Size(152, 21);
			this.textBoxCity.TabIndex = 8;
			// 
			// textBoxPhone
			// 
			this.textBoxPhone.Location = new System.Drawing.Point(272, 208);
			this.textBoxPhone.MaxDropDownItems = 15;
			this.textBoxPhone.MaxLength = 255;
			this.textBoxPhone.Name = "textBoxPhone";
			this.textBoxPhone.Size = new System.Drawing.Size(88, 21);
			this.textBoxPhone.TabIndex = 9;
			// 
			// textBoxFax
			// 
			this.textBoxFax.Location = new System.Drawing.Point(400, 208);
			this.textBoxFax.MaxDropDownItems = 15;
			this.textBoxFax.MaxLength = 255;
			this.textBoxFax.Name = "textBoxFax";
			this.textBoxFax.Size = new System.Drawing.Size(80, 21);
			this.textBoxFax.TabIndex = 10;
			// 
			// textBoxEmail
			// 
			this.textBoxEmail.Location = new System.Drawing.Point(72, 240);
			this.textBoxEmail.MaxDropDownItems = 15;
			this.textBoxEmail.MaxLength = 255;
			this.textBoxEmail.Name = "textBoxEmail";
			this.textBoxEmail.Size = new System.Drawing.Size(408, 21);
			this.textBoxEmail.TabIndex = 11;
			// 
			// textBoxExaminerInfo
			// 
			this.textBoxExaminerInfo.Location = new System.Drawing.Point(72, 272);
			this.textBoxExaminerInfo.MaxLength = 1024;
			this.textBoxExaminerInfo.Multiline = true;
			this.textBoxExaminerInfo.Name = "textBoxExaminerInfo";
			this.textBoxExaminerInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxExaminerInfo.Size = new System.Drawing.Size(408, 32);
			this.textBoxExaminerInfo.TabIndex = 13;
			this.textBoxExaminerInfo.Text = "";
			// 
			// labelExaminerInfo
			// 
			this.labelExaminerInfo.AutoSize = true;
			this.labelExaminerInfo.Location = new System.Drawing.Point(24, 272);
			this.labelExaminerInfo.Name = "labelExaminerInfo";
			this.labelExaminerInfo.Size = new System.Drawing.Size(37, 16);
			this.labelExaminerInfo.TabIndex = 12;
			this.labelExaminerInfo.Text = "Notes:";
			// 
			// ExaminerInfoPage
			// 
			this.Controls.Add(this.textBoxExaminerInfo);
			this.Controls.Add(this.labelExaminerInfo);
			this.Controls.Add(this.textBoxEmail);
			this.Controls.Add(this.textBoxFax);
			this.Controls.Add(this.textBoxPhone);
			this.Controls.Add(this.textBoxCity);
			this.Controls.Add(this.textBoxZip);
			this.Controls.Add(this.textBoxState);
			this.Controls.Add(this.textBoxCountry);
			this.Controls.Add(this.textBoxAddress2);
			this.Controls.Add(this.textBoxAddress1);
			this.Controls.Add(this.textBoxExaminer);
			this.Controls.Add(this.labelEmail);
			this.Controls.Add(this.labelFax);
			this.Controls.Add(this.labelPhone);
			this.Controls.Add(this.labelCountry);
			this.Controls.Add(this.labelZip);
			this.Controls.Add(this.labelState);
			this.Controls.Add(this.labelCity);
			this.Controls.Add(this.labelAddress2);
			this.Controls.Add(this.labelAddress1);
			this.Controls.Add(this.labelExaminer);
			this.Name = "ExaminerInfoPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.labelExaminer, 0);
			this.Controls.SetChildIndex(this.labelAddress1, 0);
			this.Controls.SetChildIndex(this.labelAddress2, 0);
			this.Controls.SetChildIndex(this.labelCity, 0);
			this.Controls.SetChildIndex(this.labelState, 0);
			this.Controls.SetChildIndex(this.labelZip, 0);
			this.Controls.SetChildIndex(this.labelCountry, 0);
			this.Controls.SetChildIndex(this.labelPhone, 0);
			this.Controls.SetChildIndex(this.labelFax, 0);
			this.Controls.SetChildIndex(this.labelEmail, 0);
			this.Controls.SetChildIndex(this.textBoxExaminer, 0);
			this.Controls.SetChildIndex(this.textBoxAddress1, 0);
			this.Controls.SetChildIndex(this.textBoxAddress2, 0);
			this.Controls.SetChildIndex(this.textBoxCountry, 0);
			this.Controls.SetChildIndex(this.textBoxState, 0);
			this.Controls.SetChildIndex(this.textBoxZip, 0);
			this.Controls.SetChildIndex(this.textBoxCity, 0);
			this.Controls.SetChildIndex(this.textBoxPhone, 0);
			this.Controls.SetChildIndex(this.textBoxFax, 0);
			this.Controls.SetChildIndex(this.textBoxEmail, 0);
			this.Controls.SetChildIndex(this.labelExaminerInfo, 0);
			this.Controls.SetChildIndex(this.textBoxExaminerInfo, 0);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// The examiner combo is the only control wired to this handler, so the cast of sender
		/// yields textBoxExaminer. Each dependent combo is updated against the same history, but
		/// the notes box is left untouched.
		/// </summary>
		private void textBoxExaminer_SelectedValueChanged(object sender, System.EventArgs e)
		{
			CaseInfoUtils.SetActiveComboBoxItem((ComboBox)sender, textBoxAddress1, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem((ComboBox)sender, textBoxAddress2, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem((ComboBox)sender, textBoxCity, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem((ComboBox)sender, textBoxState, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem((ComboBox)sender, textBoxZip, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem((ComboBox)sender, textBoxCountry, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem((ComboBox)sender, textBoxPhone, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem((ComboBox)sender, textBoxFax, mainDependentValues);
			CaseInfoUtils.SetActiveComboBoxItem((ComboBox)sender, textBoxEmail, mainDependentValues);
		}
	}
}
