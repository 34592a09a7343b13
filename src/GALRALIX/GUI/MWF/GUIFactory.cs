using System.Windows.Forms;

using Model.Data;
using GALRALIX.GUI.Interfaces;

namespace GALRALIX.GUI.MWF
{
	/// <summary>
	/// Makes the windows and dialogs of the Windows Forms front end and holds the main window.
	/// One instance serves the whole program.
	/// </summary>
	public class GUIFactory
	{
		private static GUIFactory instance_;

		private MainForm mainForm_;

		private GUIFactory()
		{
		}

		public static GUIFactory Instance
		{
			get
			{
				if (instance_ == null)
				{
					instance_ = new GUIFactory();
				}
				return instance_;
			}
		}

		/// <summary>
		/// The main window; set by MainApp.Run and again by the window itself when it loads.
		/// </summary>
		public MainForm MainForm
		{
			get { return mainForm_; }
			set { mainForm_ = value; }
		}

		public IMainApp CreateMainApp()
		{
			IMainApp mainApp = new MainApp();
			Manager.MainApp = mainApp;
			return mainApp;
		}

		/// <summary>
		/// The cell editions have their own About box; every other edition gets the DS one.
		/// </summary>
		public IAboutForm CreateAboutForm()
		{
			switch (Common.Service)
			{
				case ServiceEnum.StaticSolutions:
				case ServiceEnum.CellSeizureSE:
				case ServiceEnum.CellSeizureVersion2:
				case ServiceEnum.CellSeizureP:
					return new AboutFormCell();
				default:
					return new AboutFormDS();
			}
		}

		public FileDialog CreateOpenFileDialog()
		{
			return new OpenFileDialog();
		}

		public FileDialog CreateSaveFileDialog()
		{
			return new SaveFileDialog();
		}

		public Form CreateOptionsForm()
		{
			return new GALRALIX.OptionsComponents.OptionForm();
		}

		public Form CreateRegistartionForm()
		{
			return new GALRALIX.RegistartionForm();
		}

		public Form CreateUpdateStickForm()
		{
			return new GALRALIX.WizardImportStick.UpdateStickForm();
		}

		public Form CreateImportForm()
		{
			return new GALRALIX.WizardImport.ImportForm();
		}

		public Form CreateExportForm()
		{
			return new GALRALIX.WizardExport.ExportForm();
		}

		public Form CreateReportForm()
		{
			return new GALRALIX.WizardReport.ReportsForm();
		}

		public Form CreateBookmarkDialog(TreeItem node, Cell cell)
		{
			return new BookmarkDialog(node, cell);
		}

		public Form CreateWizardAcquisition()
		{
			return new GALRALIX.WizardAcquisition.WizardForm();
		}
	}
}
