/*
 * A wizard page that asks for a PIN or PUK in masked fields and then returns the wizard to the
 * page it came from. A caller uses RequestPinPuk to pick the code and show the tries left.
 * OnEnterPage clears both fields and disables Back and Next. Each edit re-validates the fields and
 * sets whether Next is enabled, and OnNext signals the parent form's Resume when neither field has
 * an error.
 */
namespace GALRALIX.WizardAcquisition
{
	using System;
	using System.Windows.Forms;

	public enum PageCodes{Pin, Puk};
	public class PinPage : RennoVia.Controls.Wizard.InteriorPage
	{
		public PinPage() 
		{
			InitializeComponent();

			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString("WizardAcquisition.PinPukPage.Title");
			Subtitle = Common.ResourceManager.GetString("WizardAcquisition.PinPukPage.Subtitle");
		}

		public delegate void RequestPinPukEventHandler(int tries, PageCodes code);

		public string GetPin { get { return editPin.Text; } } 
		public string GetPuk { get { return editPuk.Text; } } 

		private System.Windows.Forms.TextBox editPin;
		private System.Windows.Forms.TextBox editPuk;
		private System.Windows.Forms.GroupBox groupBoxPinCode;
		private System.Windows.Forms.GroupBox groupBoxPukCode;

		private System.ComponentModel.IContainer components = null;
		
		private System.Windows.Forms.ErrorProvider errorProviderPinPuk;

		/// <summary>
		/// Page index recorded by OnEnterPage; OnNext sends the wizard back to it once the codes
		/// are accepted.
		/// </summary>
		private int previousPage;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.editPin = new System.Windows.Forms.TextBox();
			this.groupBoxPinCode = new System.Windows.Forms.GroupBox();
			this.groupBoxPukCode = new System.Windows.Forms.GroupBox();
			this.editPuk = new System.Windows.Forms.TextBox();
			this.errorProviderPinPuk = new System.Windows.Forms.ErrorProvider(this.components);
			this.groupBoxPinCode.SuspendLayout();
			this.groupBoxPukCode.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderPinPuk)).BeginInit();
			this.SuspendLayout();
			// 
			// editPin
			// 
			this.editPin.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.editPin.Location = new System.Drawing.Point(16, 24);
			this.editPin.MaxLength = 8;
			this.editPin.Name = "editPin";
			this.editPin.PasswordChar = '*';
			this.editPin.Size = new System.Drawing.Size(136, 22);
			this.editPin.TabIndex = 1;
			this.editPin.TextChanged += new System.EventHandler(this.editPin_TextChanged);
			// 
			// groupBoxPinCode
			// 
			this.groupBoxPinCode.Controls.Add(this.editPin);
			this.groupBoxPinCode.Location = new System.Drawing.Point(160, 88);
			this.groupBoxPinCode.Name = "groupBoxPinCode";
			this.groupBoxPinCode.Size = new System.Drawing.Size(168, 72);
			this.groupBoxPinCode.TabIndex = 3;
			this.groupBoxPinCode.TabStop = false;
			this.groupBoxPinCode.Text = "PIN Code";
			// 
			// groupBoxPukCode
			// 
			this.groupBoxPukCode.Controls.Add(this.editPuk);
			this.groupBoxPukCode.Location = new System.Drawing.Point(160, 192);
			this.groupBoxPukCode.Name = "groupBoxPukCode";
			this.groupBoxPukCode.Size = new System.Drawing.Size(168, 72);
			this.groupBoxPukCode.TabIndex = 4;
			this.groupBoxPukCode.TabStop = false;
			this.groupBoxPukCode.Text = "PUK Code";
			// 
			// editPuk
			// 
			this.editPuk.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.editPuk.Location = new System.Drawing.Point(16, 24);
			this.editPuk.MaxLength = 8;
			this.editPuk.Name = "editPuk";
			this.editPuk.PasswordChar = '*';
			this.editPuk.Size = new System.Drawing.Size(136, 22);
			this.editPuk.TabIndex = 2;
			this.editPuk.TextChanged += new System.EventHandler(this.editPuk_TextChanged);
			// 
			// errorProviderPinPuk
			// 
			this.errorProviderPinPuk.ContainerControl = this;
			// 
			// PinPage
			// 
			this.Controls.Add(this.groupBoxPukCode);
			this.Controls.Add(this.groupBoxPinCode);
			this.Name = "PinPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.groupBoxPinCode, 0);
			this.Controls.SetChildIndex(this.groupBoxPukCode, 0);
			this.groupBoxPinCode.ResumeLayout(false);
			this.groupBoxPinCode.PerformLayout();
			this.groupBoxPukCode.ResumeLayout(false);
			this.groupBoxPukCode.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderPinPuk)).EndInit();
			this.ResumeLayout(false);

		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public override void OnEnterPage(System.EventArgs e, int PrevPage)
		{
			previousPage = PrevPage;

			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Cancel, true);
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Back, false);
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next, false);
			
			editPin.Clear();
			editPuk.Clear();
			editPin.Focus();


			base.OnEnterPage (e, PrevPage);
		}
		public override void OnNext(System.EventArgs args, ref int pageNext) 
		{
			// The error provider returns an empty string for a box with no error set, so both
			// empty means both validators passed.
			if(string.Empty == errorProviderPinPuk.GetError(editPin) &&
				string.Empty == errorProviderPinPuk.GetError(editPuk))
			{
				(Wizard.Parent as WizardForm).Resume.Set();
				pageNext = previousPage;
			}
			else
			{
				base.OnNext (args, ref pageNext);
				// Replaces whatever page the base chose with -2.
				pageNext = -2;
			}
		}


		/// <summary>
		/// Set by RequestPinPuk and read by the validator to decide whether the PUK's validity
		/// counts.
		/// </summary>
		PageCodes codeType_ = PageCodes.Pin;
		public void RequestPinPuk(int triesLeft, PageCodes code)
		{
			codeType_ = code;

			string tries = triesLeft.ToString(); 
			string TriesSubstring = Common.ResourceManager.GetString("WizardAcquisition.PinPukPage.Tries"); 

			switch(code)
			{
				case PageCodes.Pin:
					// With 3 tries left, the title is the Pin.Inf text followed by " ( 3 ", the
					// tries text and " ): ".
					groupBoxPinCode.Text = Common.ResourceManager.GetString("WizardAcquisition.Pin.Inf") + " ( " + tries + " " + TriesSubstring + " ): ";
					editPin.Enabled = true;

					groupBoxPukCode.Enabled = false;
					groupBoxPukCode.Text = Common.ResourceManager.GetString("WizardAcquisition.Puk.Inf");
					break;
				case PageCodes.Puk:
					groupBoxPukCode.Text = Common.ResourceManager.GetString("WizardAcquisition.Puk.Inf") + " ( " + tries + " " + TriesSubstring + " ): ";
					editPin.Enabled = true;
					groupBoxPukCode.Enabled = true;
					groupBoxPinCode.Text = Common.ResourceManager.GetString("WizardAcquisition.Pin.Inf");
					break;	
				default:
					throw new Exception("Wrong PageCode got in PIN/PUK update page");
			}
		}

		private void editPin_TextChanged(object sender, System.EventArgs e)
		{
			bool pinValid = DSUtils.ValidatePinInput(editPin, errorProviderPinPuk, Common.ResourceManager.GetString("WizardAcquisition.PinPukPage.ErrorLength"), Common.ResourceManager.GetString("WizardAcquisition.PinPukPage.ErrorFormat"));
			bool pukValid = DSUtils.ValidatePukInput(editPuk, errorProviderPinPuk, Common.ResourceManager.GetString("WizardAcquisition.PinPukPage.ErrorLength"), Common.ResourceManager.GetString("WizardAcquisition.PinPukPage.ErrorFormat"));

			// Both validators run on every edit so both error markers refresh, but outside Puk
			// mode an invalid PUK still lets a valid PIN enable Next.
			if(PageCodes.Puk != codeType_)
				pukValid = true;

			bool allValid = pinValid && pukValid;
			Wizard.EnableButton(RennoVia.Controls.Wizard.WizardButtons.Next, allValid);
		}

		private void editPuk_TextChanged(object sender, System.EventArgs e)
		{
			// An edit in either box re-checks both boxes.
			editPin_TextChanged( sender, e );
		}
	}
}
