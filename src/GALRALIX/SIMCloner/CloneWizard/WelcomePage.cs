namespace GALRALIX.SIMCloner.CloneWizard
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Data;
    using System.Windows.Forms;
    
    	

	
	/// <summary>
	/// Summary description for WelcomePage.
	/// </summary>
	public class WelcomePage : RennoVia.Controls.Wizard.CompletionPage
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelDesc_;
		private System.Windows.Forms.Label labelCaption_;

		public WelcomePage()
		{
			
			InitializeComponent();
			
			// Runs after InitializeComponent because it writes to the labels that method creates;
			// called first, the labels would still be null.
			InitializeResources();
		}
		
		private void InitializeResources()
		{
			WatermarkImage = Common.ResourceManager.GetImage("logo.bmp", Common.Service);
			
			// The resource key replaces the designer's placeholder text with the localized
			// caption.
			labelCaption_.Text = Common.ResourceManager.GetString("SimCloningWizard.WelcomePage.labelCaption.Text");
			labelDesc_.Text = Common.ResourceManager.GetString("SimCloningWizard.WelcomePage.labelDesc.Text");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// The base class is disposed whether or not disposing is true.
			base.Dispose( disposing );
		}
		

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.labelDesc_ = new System.Windows.Forms.Label();
            this.labelCaption_ = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelDesc_
            // 
            this.labelDesc_.Location = new System.Drawing.Point(184, 72);
            this.labelDesc_.Name = "labelDesc_";
            this.labelDesc_.Size = new System.Drawing.Size(296, 80);
            this.labelDesc_.TabIndex = 4;
            this.labelDesc_.Text = "SimCloningWizard.WelcomePage.labelDesc.Text";
            // 
            // labelCaption_
            // 
            this.labelCaption_.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCaption_.Location = new System.Drawing.Point(184, 16);
            this.labelCaption_.Name = "labelCaption_";
            this.labelCaption_.Size = new System.Drawing.Size(296, 40);
            this.labelCaption_.TabIndex = 3;
            this.labelCaption_.Text = "SimCloningWizard.WelcomePage.labelCaption.Text";
            // 
            // WelcomePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.labelCaption_);
            this.Controls.Add(this.labelDesc_);
            this.Name = "WelcomePage";
            this.Size = new System.Drawing.Size(519, 355);
            this.Controls.SetChildIndex(this.labelDesc_, 0);
            this.Controls.SetChildIndex(this.labelCaption_, 0);
            this.ResumeLayout(false);
		}
		#endregion

	}
}
