namespace GALRALIX.Controls.HTMLViewer
{
    partial class HTMLControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // HTMLControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "HTMLControl";
            this.Resize += new System.EventHandler(this.HTMLControl_Resize);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
