using System;
using System.Windows.Forms;
using RennoVia.Controls.Wizard;

namespace GALRALIX.WizardWelcome
{
    public partial class WelcomeWizardForm : Form
    {
        private StartPage pageStart;

        // Коды страниц помощника
        public enum PageCodes
        {
            Start = 0
        } // PageCodes

        public WelcomeWizardForm()
        {
            InitializeComponent();
            this.Text = Common.ResourceManager.GetString("WizardWelcome.Text");
        } // WelcomeWizardForm()

        protected override void OnLoad(EventArgs e)
        {
            // The pages are created before base.OnLoad, so they already exist when Load handlers
            // run.
            WizardInitialize();
            base.OnLoad(e);
        } // OnLoad(EventArgs e)

        // Инициализация помощника - создание страниц помощника.
        public void WizardInitialize()
        {
            // Страницы мастера
            pageStart = new StartPage();            

            // Установить первую и последнюю страницы помощника
            wizardControl.WelcomePage = 0;
            // The single page is both the first and the last page of the wizard.
            wizardControl.FinishPage = 0;
            
            // Создание страниц помощника
            wizardControl.AddPage((int)PageCodes.Start, pageStart);

            wizardControl.Activate();
        } // WizardInitialize()

        // Отмена работы помощника
        private void wizardControl_Cancel(object sender, EventArgs e)
        {
            // With ControlBox off there is no title-bar close button, so these handlers are the
            // usual way out. Callers should test for OK rather than for a particular cancel value.
            DialogResult = DialogResult.None;
            Close();
        } // wizardControl_Cancel(object sender, EventArgs e)

        // Завершение работы помощника
        private void wizardControl_Finish(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        } // wizardControl_Finish(object sender, EventArgs e)
    } // WelcomeWizardForm
} // DS.WizardWelcome
