namespace GALRALIX.WizardCleanStick
{
    partial class PreprocessPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
			this.listboxMessage.Size = new System.Drawing.Size(456, 160);
			this.listboxMessage.TabIndex = 10;
			// 
			// PreprocessPage
			// 
			this.Controls.Add(this.listboxMessage);
			this.Name = "PreprocessPage";
			this.VisibleWizardPage = true;
			this.Controls.SetChildIndex(this.listboxMessage, 0);
			this.ResumeLayout(false);

        }

        #endregion

		private RennoVia.Controls.MessageListBox listboxMessage;
    }
}
