/*
 * Shows the failure outcome of a cloning session as a wizard page. SimClonerSessionFailed fills a
 * message list with four rows (status, action, result and advice) and then switches the wizard to
 * this page. Each row's text is looked up as a resource key taken from the Status object, and
 * falls back to the raw value when no text is found. Once entered, the page leaves only the Next
 * button active, relabelled as its closing action.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Text;

using GALRALIX.PluginManager;
using RennoVia.Controls;
using RennoVia.Controls.Wizard;

namespace GALRALIX.SIMCloner.CloneWizard
{
    /// <summary>
    /// Wizard page shown when a session fails.
    /// 
    /// It displays the failed status together with the action, result and advice of the session.
    /// </summary>
    public class FailedPage : InteriorPage
	{
		/// <summary>
		/// Designer container, released in Dispose; it stays null unless components are added to
		/// it.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private MessageListBox listboxMessage_;

		public FailedPage()
		{
			InitializeComponent();

			InitializeResources();
		}
		
		private void InitializeResources()
		{
			Icon  = Common.ResourceManager.GetImage("icon.bmp", Common.Service);

			//Region strings
			Title	 		 = Common.ResourceManager.GetString("SimClonerWizard.FailedPage.Title");
			Subtitle	 	 = Common.ResourceManager.GetString("SimClonerWizard.FailedPage.Subtitle");
		}		

		/// <summary>
		/// Back and Cancel are disabled so the user can only move forward, and Next gets a new
		/// caption from resources.
		/// </summary>
		override public void OnEnterPage(System.EventArgs e, int prevPage)
		{
			Wizard.EnableButton(WizardButtons.Back,false);
			Wizard.EnableButton(WizardButtons.Cancel, false);
			Wizard.EnableButton(WizardButtons.Next, true);
			Wizard.ChangeTextButton(WizardButtons.Next, Common.ResourceManager.GetString("Wizard.Button.Colse"));
			base.OnEnterPage(e, prevPage);
		}
	
		override public void OnLeavePage(System.EventArgs e)
		{
			base.OnLeave(e);
		}


		/// <summary>
		/// The messages are loaded before the page switch, so the list is already filled when the
		/// page is shown.
		/// </summary>
		public void SimClonerSessionFailed(Status status)
		{
			LoadMessage(status);
			SwitchToThisPage();
		}

		private void SwitchToThisPage()
		{
			Wizard.ChangeWizardPage(11);
		}

		private void LoadMessage(Status status)
		{
			// Clearing first means a second failure replaces the earlier rows instead of adding to
			// them.
			listboxMessage_.Items.Clear();
		
			// Rows are added in display order: status, action, result, advice.
			DrawStatus(status);
			DrawAction(status);
			DrawResult(status);
			DrawAdvice(status);
		}

		private void DrawStatus(Status status)
		{
			// This row is built only from resource strings and uses the failed message type,
			// unlike the other three rows.
			ParseMessageEventArgs messageInfo = new ParseMessageEventArgs(ParseMessageType.failed,
				Common.ResourceManager.GetString("SimClonerWizard.FailedPage.MessageType.Status"), 
				Common.ResourceManager.GetString("SimClonerWizard.FailedPage.MessageType.Failed"));

			listboxMessage_.Items.Add(messageInfo);
			
		}

		private void DrawAction(Status status)
		{
			string action = GetAction(status);

			ParseMessageEventArgs messageInfo = new ParseMessageEventArgs(ParseMessageType.Default,
				Common.ResourceManager.GetString("SimClonerWizard.FailedPage.MessageType.Action"), action);

			listboxMessage_.Items.Add(messageInfo);
			
		}

		private void DrawResult(Status status)
		{
			string result = GetResult(status);

			ParseMessageEventArgs messageInfo = new ParseMessageEventArgs(ParseMessageType.Default,
				Common.ResourceManager.GetString("SimClonerWizard.FailedPage.MessageType.Result"), result);

			listboxMessage_.Items.Add(messageInfo);
			
		}

		private void DrawAdvice(Status status)
		{
			string advice = GetAdvice(status);

			ParseMessageEventArgs messageInfo = new ParseMessageEventArgs(ParseMessageType.Default,
				Common.ResourceManager.GetString("SimClonerWizard.FailedPage.MessageType.Advise"), advice);

			listboxMessage_.Items.Add(messageInfo);		
		}
		
		private string GetAction(Status status)
		{
			return GetCaption(status.Action);			
		}
			
		private string GetAdvice(Status status)
		{
			return GetCaption(status.Advice);
		}

		private string GetResult(Status status)
		{
			return GetCaption(status.Result);
		}
		
		/// <summary>
		/// The argument is used as a resource key; if the key has no text, the key string itself is
		/// shown.
		/// </summary>
		private string GetCaption(string str)
		{
			string caption = Common.ResourceManager.GetString(str);
			// Only an exactly empty lookup result triggers the fallback.
			if(string.Empty == caption)
			{
				caption = str;
			}
			return caption;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit dispose, not during
			// finalization.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Places the message list at a fixed position and size inside the page's interior area.
		/// </summary>
		private void InitializeComponent()
		{
            this.listboxMessage_ = new RennoVia.Controls.MessageListBox();
            this.SuspendLayout();
            // 
            // listboxMessage_
            // 
            this.listboxMessage_.AutoScroll = true;
            this.listboxMessage_.AutoScrollMinSize = new System.Drawing.Size(426, 0);
            this.listboxMessage_.BackColor = System.Drawing.Color.White;
            this.listboxMessage_.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.listboxMessage_.Location = new System.Drawing.Point(14, 88);
            this.listboxMessage_.Name = "listboxMessage_";
            this.listboxMessage_.SelectedIndex = -1;
            this.listboxMessage_.SelectedItem = null;
            this.listboxMessage_.Size = new System.Drawing.Size(456, 208);
            this.listboxMessage_.TabIndex = 2;
            // 
            // FailedPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listboxMessage_);
            this.Name = "FailedPage";
            this.VisibleWizardPage = true;
            this.Controls.SetChildIndex(this.listboxMessage_, 0);
            this.ResumeLayout(false);

		}				
	}
}
