/*
 * Result page of the import-stick wizard that shows the messages gathered on the parent
 * ImportStickForm. On each entry it rebuilds the list box from those messages. It then empties the
 * form's collection and disables Back and Cancel before the base entry handler runs. Id gives this
 * page's code within that form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;
using GALRALIX.WizardBurn;

namespace GALRALIX.WizardImportStick
{
	public class AcqResultPage : InteriorPage
	{
		private RennoVia.Controls.MessageListBox listboxMessage;
		private System.ComponentModel.Container components = null;

		/// <summary>Page code in ImportStickForm.</summary>
		public static int Id { get { return 4; } }

		public AcqResultPage()
		{
      this.InitializeComponent();
      this.Icon = Common.ResourceManager.GetImage("icon.bmp", Common.Service);
      this.Title = Common.ResourceManager.GetString("WizardAcquisition.AcqResultPage.Title");
      this.Subtitle = Common.ResourceManager.GetString("WizardAcquisition.AcqResultPage.Subtitle");

		}

		#region IInteriorPage Members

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
      this.listboxMessage.TabStop = false;
      // 
      // AcqResultPage
      // 
      this.Controls.Add(this.listboxMessage);
      this.Name = "AcqResultPage";
      this.VisibleWizardPage = true;
      this.TabStop = false;
      this.Controls.SetChildIndex(this.listboxMessage, 0);
      this.ResumeLayout(false);

		}
		#endregion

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

    public override void OnEnterPage(EventArgs agrs, int PrevPage)
    {
      listboxMessage.Items.Clear();
      // Each message is copied into a new ParseMessageEventArgs, so the later Clear on the form's
      // collection leaves the displayed entries in place.
      foreach (GALRALIX.AcquisitionResult.Message msg in ((ImportStickForm)Wizard.Parent).Messages)
      {
        ParseMessageEventArgs m = new ParseMessageEventArgs(msg.Type, msg.Caption, msg.Text);
        listboxMessage.Items.Add(m);
      }
      listboxMessage.Refresh();

      ((ImportStickForm)Wizard.Parent).Messages.Clear();

      Wizard.EnableButton(WizardButtons.Back, false);
      Wizard.EnableButton(WizardButtons.Cancel, false);

      base.OnEnterPage(agrs, PrevPage);
    }

		}
}
