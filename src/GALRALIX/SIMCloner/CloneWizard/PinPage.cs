using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using RennoVia.Controls;
using RennoVia.Controls.Wizard;

namespace GALRALIX.SIMCloner.CloneWizard
{
	/// <summary>
	/// Wizard page that asks for the SIM card PIN code.
	/// </summary>
	public class PinPage : InteriorPage
	{
		private System.ComponentModel.IContainer components;
		protected System.Windows.Forms.GroupBox groupBoxPinCode_;
		protected System.Windows.Forms.TextBox editPin_;
		protected System.Windows.Forms.ErrorProvider errorProviderPinPuk_;
		public override void OnEnterPage(EventArgs args, int PrevPage)
		{
			base.OnEnterPage(args, PrevPage);
			Wizard.EnableButton(WizardButtons.Next, false);
			UpdateCaptions();
			// Next leads back to whichever page opened this one.
			NextPage = PrevPage;
		}
		public override void OnNext(EventArgs args, ref int pageNext)
		{
			base.OnNext (args, ref pageNext);
			Common.SimCloningManager.Pin = editPin_.Text;
			// Clear after copying the code so it does not remain in the box if this page is shown
			// again.
			editPin_.Clear();
			// Signal only after Pin is stored, so the waiting copy process reads the new code
			// rather than a stale one.
			Common.SimCloningManager.EventPinPukEntered.Set();
		}
		public PinPage()
			: base()
		{
			InitializeComponent();
			InitializeResources();
		}
		private void InitializeResources()
		{
			Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
			Title = Common.ResourceManager.GetString ("SimClonerWizard.PinPage.Title");
			Subtitle = Common.ResourceManager.GetString ("SimClonerWizard.PinPage.Subtitle");
		}
		private void UpdateCaptions()
		{
			// Read on every entry, so the caption shows the count as it stands at that moment.
			int triesLeft = Common.SimCloningManager.TriesLeft;
			string strTriesLeft = triesLeft.ToString();
			string tryWord = Common.ResourceManager.GetString ("SimClonerWizard.PinPukPage.Tries");
			groupBoxPinCode_.Text = Common.ResourceManager.GetString ("SimClonerWizard.Pin.Inf") + " ( " +
				strTriesLeft + " " + tryWord + " )" + ": ";
		}
		private void editPin__TextChanged(object sender, System.EventArgs e)
		{
		  // Runs on each keystroke; MaxLength already caps input at 8 characters.
		  bool pinValid = DSUtils.ValidatePinInput(editPin_, errorProviderPinPuk_,
       Common.ResourceManager.GetString ("SimCloningWizard.PinPukPage.ErrorLength"), 
       Common.ResourceManager.GetString ("SimCloningWizard.PinPukPage.ErrorFormat"));
		  Wizard.EnableButton(WizardButtons.Next, pinValid);
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.groupBoxPinCode_ = new System.Windows.Forms.GroupBox();
			this.editPin_ = new System.Windows.Forms.TextBox();
			this.errorProviderPinPuk_ = new System.Windows.Forms.ErrorProvider(components);
			this.groupBoxPinCode_.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderPinPuk_)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBoxPinCode_
			// 
			this.groupBoxPinCode_.Controls.Add(this.editPin_);
			this.groupBoxPinCode_.Location = new System.Drawing.Point(161, 121);
			this.groupBoxPinCode_.Name = "groupBoxPinCode_";
			this.groupBoxPinCode_.Size = new System.Drawing.Size(168, 72);
			this.groupBoxPinCode_.TabIndex = 5;
			this.groupBoxPinCode_.TabStop = false;
			this.groupBoxPinCode_.Text = "PIN Code";
			// 
			// editPin_
			// 
			this.editPin_.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.editPin_.Location = new System.Drawing.Point(16, 24);
			this.editPin_.MaxLength = 8;
			this.editPin_.Name = "editPin_";
			this.editPin_.PasswordChar = '*';
			this.editPin_.Size = new System.Drawing.Size(136, 22);
			this.editPin_.TabIndex = 1;
			this.editPin_.TextChanged += new System.EventHandler(this.editPin__TextChanged);
			// 
			// errorProviderPinPuk_
			// 
			this.errorProviderPinPuk_.ContainerControl = this;
			// 
			// PinPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBoxPinCode_);
			this.Name = "PinPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.groupBoxPinCode_, 0);
			this.groupBoxPinCode_.ResumeLayout(false);
			this.groupBoxPinCode_.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderPinPuk_)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
