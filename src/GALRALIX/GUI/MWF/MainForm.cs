using System;
using System.Windows.Forms;
using System.Drawing;
using Common = GALRALIX.Common;
using Logic = GALRALIX.Logic;


namespace GALRALIX.GUI.MWF
{
	/// <summary>
	/// Main application window. Activated for the first time before the manager shows it, it
	/// hides itself, and it opens files sent to it through a custom window message.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region MainForm members
		private PDAConstructor constructor = new PDAConstructor();
		private bool firstBoot = true;
		#endregion

		#region MainForm constructors
		public MainForm()
		{	
			InitializeComponent();
			Init();
		}
		#endregion

		#region Init
		/// <summary>
		/// The form is set as parent and as GUIFactory.Instance.MainForm before OnMainFormLoad and
		/// Build run. Keep that order.
		/// </summary>
		private void Init()
		{
			constructor.ParentControl = this;
			SetCommonParentAsThisForm();

			Common.Manager.OnMainFormLoad();
			// Once the manager has shown the form, a first activation that comes late no longer hides it.
			Common.Manager.MainFormDone += delegate { firstBoot = false; };

			// Without this style OnNotifyMessage is never called, and files sent by another copy
			// would not be opened.
			this.SetStyle(ControlStyles.EnableNotifyMessage, true);
		
			this.Text = Common.ResourceManager.GetString("Application.Name.Full");

			constructor.Build();
		}
		
		#endregion

		#region MainForm euvents

		#region designer refreshing
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(688, 493);
			this.Name = "MainForm";
			this.MinimumSize = new System.Drawing.Size(500, 400);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Activated += new System.EventHandler(this.MainForm_Activated);
		}

		#endregion


        public void ChangeSelectedPanel()
        {
            constructor.ChangeSelectedPanel();
        }
		
		#region customized event handlers

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			bool saveChecked = false;
			try
			{
				// When ConditionalSave returns true the close is cancelled. The constructor is
				// closed only when the window really closes.
				e.Cancel = Common.MainLogic.FileCommands.ConditionalSave();
				saveChecked = true;

				if(!e.Cancel)
				{	
					constructor.Close();
				}
			}
			catch
			{
				// A save check that failed keeps the window, so unsaved work is not lost.
				e.Cancel = !saveChecked;
			}

			base.OnClosing (e);
		}

		#region winform notification handlers

		protected override void OnNotifyMessage(Message m)
		{
			// WParam points to a Unicode file name, and LParam is the size passed to
			// VirtualFreeEx.
			if(m.Msg == 55000)
			{
				try
				{
					int owns = 0;
					for(int i = 0; i < OwnedForms.Length; ++i)
					{
						if(OwnedForms[i].Visible) ++owns;
					}

					// The file is opened only when no owned window is visible; otherwise the
					// message is ignored.
					if(owns == 0)
					{
						// The string must be read before the memory is released on the next lines.
						string filename = System.Runtime.InteropServices.Marshal.PtrToStringUni(m.WParam);
		
						System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess();
						Logic.RemoteObject.VirtualFreeEx( process.Handle , m.WParam , m.LParam.ToInt32() , 0x00004000 );
						
						// A null or empty name is ignored.
						if(filename != string.Empty && filename != null)
						{
							Common.MainLogic.FileCommands.RemoteOpenFile(filename);
						}
					}
				}
				catch(Exception e)
				{
					string xx = e.Message;
				}
			}

			base.OnNotifyMessage (m);
		}

		#endregion

		#endregion

		#region MainForm public methodes
		/// <summary>
		/// The first activation before the manager shows the window hides it. After that, a
		/// visible owned window is brought back in front of this form.
		/// </summary>
		private void MainForm_Activated(object sender, EventArgs e)
		{
			if(firstBoot) 
			{
				firstBoot = false;
				this.Visible = false;
			}
			for(int i = 0; i < OwnedForms.Length; ++i)
			{
				if(OwnedForms[i].Visible)
				{
					Activate();
					OwnedForms[i].Focus();
					OwnedForms[i].Activate();
				}
			}
		}
		#endregion
	
		#endregion

		#region MainForm private methodes

		private void SetCommonParentAsThisForm()
		{
			GALRALIX.GUI.MWF.GUIFactory.Instance.MainForm = this;
		}

		#endregion
	}
}
