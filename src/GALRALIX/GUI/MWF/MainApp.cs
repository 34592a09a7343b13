using GALRALIX.GUI.MWF;
using GALRALIX.GUI.Interfaces;
using System.Windows.Forms;

namespace GALRALIX.GUI.MWF
{
	public class MainApp: IMainApp
	{
		public MainApp()
		{
		}

        /// <summary>
        /// Visual styles must be enabled before any control is created. The main form is registered
        /// with the factory before Run so other code can reach it during loading.
        /// </summary>
        public void Run()
		{
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.DoEvents();

            // The hub is made here, by the first copy only, before the main form needs it.
            Common.Init();

            GUIFactory.Instance.MainForm = new MainForm();
            System.Windows.Forms.Application.Run(GUIFactory.Instance.MainForm);
		}

        public void Exit()
        {
            System.Windows.Forms.Application.Exit();	
        }
	}
}
