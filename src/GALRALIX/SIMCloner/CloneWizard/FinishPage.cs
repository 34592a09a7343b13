/*
 * Final wizard page that tells the user cloning has finished. The constructor runs the designer
 * layout, which creates two labels holding resource keys as placeholder text. It then swaps those
 * keys for the resource strings and loads the watermark image. When the page is entered, Cancel
 * and Back are disabled and Next is relabelled "Finish".
 */
#region Using directives
using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;
#endregion
namespace GALRALIX.SIMCloner.CloneWizard
{
    /// <summary>
    /// Final page of wizard. Simply says us that cloning was finished
    /// </summary>
    public class FinishPage : CompletionPage
    {
		/// <summary>
		/// Nothing in this class assigns it, so Dispose only disposes it if it is non-null.
		/// </summary>
		private System.ComponentModel.IContainer components;

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
		#region "InitializeComponent"
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelCaption_ = new System.Windows.Forms.Label();
			this.labelDesc_ = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelCaption_
			// 
			this.labelCaption_.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelCaption_.Location = new System.Drawing.Point(184, 16);
			this.labelCaption_.Name = "labelCaption_";
			this.labelCaption_.Size = new System.Drawing.Size(296, 48);
			this.labelCaption_.TabIndex = 5;
			this.labelCaption_.Text = "SimCloningWizard.FinishPage.labelCaption.Text";
			// 
			// labelDesc_
			// 
			this.labelDesc_.Location = new System.Drawing.Point(184, 80);
			this.labelDesc_.Name = "labelDesc_";
			this.labelDesc_.Size = new System.Drawing.Size(296, 64);
			this.labelDesc_.TabIndex = 6;
			this.labelDesc_.Text = "SimCloningWizard.FinishPage.labelDesc.Text";
			// 
			// FinishPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.labelCaption_);
			this.Controls.Add(this.labelDesc_);
			this.Name = "FinishPage";
			this.Controls.SetChildIndex(this.labelDesc_, 0);
			this.Controls.SetChildIndex(this.labelCaption_, 0);
			this.ResumeLayout(false);

		}
		#endregion

		private System.Windows.Forms.Label labelCaption_;
		private System.Windows.Forms.Label labelDesc_;

		/// <summary>
		/// Do last-minute initialization
		/// </summary>
		/// <param name="args">event parameters</param>
		/// <param name="PrevPage">From which page we have moved</param>
        public override void OnEnterPage( System.EventArgs args, int PrevPage )
        {
            // The base handling runs first; the button changes below then apply on top of it.
            base.OnEnterPage( args, PrevPage );
            this.Wizard.EnableButton( WizardButtons.Cancel, false );
            this.Wizard.EnableButton( WizardButtons.Back, false );
            this.Wizard.ChangeTextButton( WizardButtons.Next, "Finish" );
        }
        /// <summary>
        /// Create a new nstance
        /// </summary>
        public FinishPage()
        {
            InitializeComponent();

            // This must follow InitializeComponent, because the labels it fills are created there.
            this.InitializeResources();
        }
        void InitializeResources()
        {
            WatermarkImage = GALRALIX.Common.ResourceManager.GetImage( "logo.bmp", GALRALIX.Common.Service  );

            // The label's designer text is the same key looked up here.
            labelCaption_.Text = GALRALIX.Common.ResourceManager.GetString( "SimCloningWizard.FinishPage.labelCaption.Text" );
            labelDesc_.Text = GALRALIX.Common.ResourceManager.GetString( "SimCloningWizard.FinishPage.labelDesc.Text" );
        }
    }
}
