/*
 * Drives plugin loading at start-up and turns the loader's licence reports into user messages. On
 * MainFormLoad it shows a splash over the main form, subscribes to loader events and calls
 * Loader.Initialize. The handlers then update the splash as plugins arrive, store the licence
 * state in the shared KeyLicenseManager and show message boxes owned by the splash.
 * Loader_Initialized ends with the main form shown with the welcome screen;
 * Loader_ErrorInitialized ends with it shown without.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using GALRALIX.PluginManager;
using GALRALIX.GUI.MWF;
using System.Threading;

namespace GALRALIX.Logic
{
    public class LoaderInit
    {
        /// <summary>
        /// Set in Manager_MainFormLoad and cleared in Loader_Initialized. The loader handlers use
        /// it to show progress text and as the owner of their message boxes.
        /// </summary>
        private SplashForm splashForm = null;
        /// <summary>
        /// Manual-reset and set once Initialize has returned. Nothing here resets it, so every wait
        /// after that returns at once.
        /// </summary>
        private ManualResetEvent initEvent_ = new ManualResetEvent(false);
        public LoaderInit() 
        {
            Common.Manager.MainFormLoad += new GALRALIX.Manager.MainFormLoadHandler(Manager_MainFormLoad);
        }

        /// <summary>
        /// Attaches five loader handlers. This runs before Loader.Initialize so the handlers are in
        /// place when it starts raising events.
        /// </summary>
        private void HookToDeviceManager()
        {
            Common.Loader.Initialized += new Loader.InitializedEventHandler(Loader_Initialized); // Initialize Plugin Manager
            Common.Loader.PluginFound += new Loader.PluginFoundEventHandler(Loader_PluginFound);
            Common.Loader.ErrorInitialized += new Loader.ErrorInitializedEventHandler(Loader_ErrorInitialized);
            Common.Loader.TrialState += new Loader.TrialStateEventHandler(Loader_TrialState);
            Common.Loader.DongleTrialState += new Loader.DongleTrialStateEventHandler(Loader_DongleTrialState);
        }

        /// <summary>
        /// Stores the reported state as the current licence, valid only when regInfo equals
        /// SerialInfo.Valid, and shows at most one message box. An expired registration is
        /// described by regState, an invalid trial by trialState, and an invalid key by a fixed
        /// text. Any other regInfo, Valid included, returns without a dialog. For example, regInfo
        /// InvalidTrial with trialState OK shows the nag text with the remaining days and runs.
        /// </summary>
        private void Loader_TrialState(int days, int execs, int regInfo, int regState, int trialState, string hid, string name, string company)
        {
            bool valid = (regInfo == (int)SerialInfo.Valid);
            Common.KeyLicenseManager.KeyLicenseInfo = new KeyLicenseInfo(hid, days, execs, name, company, String.Empty, valid, regInfo);
            String message = "";
            String title = Common.ResourceManager.GetString("RegistartionForm.Message.Trial.Caption");

            if ((int)SerialInfo.RegExpired == regInfo)
            {
                message = GetExpiredLicenseMessage(regState);
            }
            else if (regInfo == (int)SerialInfo.InvalidTrial)
            {
                message = GetTrialMessage(trialState, days, execs); ;
            }
            else if ((int)SerialInfo.InvalidReg == regInfo)
            {
                message = Common.ResourceManager.GetString("RegistartionForm.Message.License.InvalidKey");
            }
            else
            {
                return;
            }

            MessageBox.Show(this.splashForm, message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Stores the licence the same way as Loader_TrialState, but uses licenseDays only in the
        /// LicenseKey case, and some states show two boxes in turn. An expired registration or an
        /// invalid key first shows its reason and then the trial message, so the user sees both. A
        /// LicenseKey state shows the temporary-key notice only the first time, as tracked in the
        /// registry. It then shows the days left, e.g. licenseDays 12 formatted into the days-left
        /// text.
        /// </summary>
        private void Loader_DongleTrialState(int days, int execs, int licenseDays, int regInfo, int regState,
            int trialState, string hid, string name, string company)
        {
            bool valid = (regInfo == (int)SerialInfo.Valid);
            Common.KeyLicenseManager.KeyLicenseInfo = new KeyLicenseInfo(hid, days, execs, name, company, String.Empty,
                valid, regInfo);
            String message = "";
            String title = Common.ResourceManager.GetString("RegistartionForm.Message.Trial.Caption");
            if ((int)SerialInfo.RegExpired == regInfo)
            {
                message = GetExpiredDongleLicenseMessage(regState);
                MessageBox.Show(this.splashForm, message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);

                message = GetTrialMessage(trialState, days, execs);
            }
            else if (regInfo == (int)SerialInfo.InvalidTrial)
            {
                message = GetTrialMessage(trialState, days, execs);
            }
            else if ((int)SerialInfo.InvalidReg == regInfo)
            {
                message = Common.ResourceManager.GetString("RegistartionForm.Message.License.InvalidKey");
                MessageBox.Show(this.splashForm, message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);

                message = GetTrialMessage(trialState, days, execs);
            }
            else if ((int)SerialInfo.LicenseKey == regInfo)
            {
                // The flag is written only after the notice has been shown. If writing fails, the
                // notice appears again on the next report.
                if (!IsTemporaryKeyMessageShown())
                {
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.License.TemporaryLicenseKey");
                    
                    MessageBox.Show(this.splashForm, message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    SetTemporaryKeyMessage(true);
                }
                message = String.Format(Common.ResourceManager.GetString("RegistartionForm.Message.License.LicenseKeyDaysLeft"), licenseDays);
            }
            else
            {
                return;
            }

            MessageBox.Show(this.splashForm, message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Returns true only when the registry key under LocalMachine exists and its TemporaryKey
        /// value is a 32-bit integer equal to 1. A missing key, a value of another type, or any
        /// exception such as denied access counts as not shown.
        /// </summary>
        private bool IsTemporaryKeyMessageShown()
        {
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Zenvador Corporation\\Device Seizure\\");
                if (key != null)
                {
                    object val = key.GetValue("TemporaryKey");
                    if (val is Int32)
                    {
                        return (1 == (int)val);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the key if needed and stores 1 or 0 as a DWORD. Every exception is swallowed, so
        /// a failure here leaves the stored flag unchanged.
        /// </summary>
        private void SetTemporaryKeyMessage(bool show)
        {
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\Zenvador Corporation\\Device Seizure\\");
                key.SetValue("TemporaryKey", show ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps a trial state to its resource text. Only OK is formatted, taking the full
        /// application name, the days and the runs as format arguments. A state not listed yields
        /// an empty string.
        /// </summary>
        private string GetTrialMessage(int state, int days, int execs)
        {
            String message = "";
            switch (state)
            {
                case (int)TrialState.OK:
                    message = String.Format(Common.ResourceManager.GetString("RegistartionForm.Message.Trial.NagScreen"),
                    Common.ResourceManager.GetString("Application.Name.Full"), days, execs);
                    break;
                case (int)TrialState.DaysExpired:
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.Trial.DaysExpired");
                    break;
                case (int)TrialState.ExecutionsExpired:
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.Trial.ExecutionsExpired");
                    break;
                case (int)TrialState.DateExpired:
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.Trial.DateExpired");
                    break;
                case (int)TrialState.RunTimeExpired:
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.Trial.RuntimeExpired");
                    break;
                case (int)TrialState.GlobalTimeExpired:
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.Trial.GlobalTimeExpired");
                    break;
                case (int)TrialState.LockedToDifferentCountry:
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.Trial.LockedToDifferentCountry");
                    break;
                case (int)TrialState.LicensingManagerManipulated:
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.License.LicensingManagerManipulated");
                    break;
            }
            return message;
        }

        /// <summary>
        /// Covers four expiry states with the dongle texts; RunTimeExpired uses the global-time
        /// text. Any other state gives an empty string.
        /// </summary>
        private string GetExpiredDongleLicenseMessage(int state)
        {
            String message = "";
            switch (state)
            {
                case (int)TrialState.DaysExpired:
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.License.DongleDaysExpired");
                    break;
                case (int)TrialState.ExecutionsExpired:
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.License.DongleExecutionsExpired");
                    break;
                case (int)TrialState.DateExpired:
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.License.DongleDateExpired");
                    break;
                case (int)TrialState.RunTimeExpired:
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.License.DongleGlobalTimeExpired");
                    break;
            }
            return message;
        }

        /// <summary>
        /// Handles the same four states as GetExpiredDongleLicenseMessage, but with the non-dongle
        /// texts; other states give an empty string.
        /// </summary>
        private string GetExpiredLicenseMessage(int state)
        {
            String message = "";
            switch (state)
            {
                case (int)TrialState.DaysExpired:
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.License.DaysExpired");
                    break;
                case (int)TrialState.ExecutionsExpired:
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.License.ExecutionsExpired");
                    break;
                case (int)TrialState.DateExpired:
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.License.DateExpired");
                    break;
                case (int)TrialState.RunTimeExpired:
                    message = Common.ResourceManager.GetString("RegistartionForm.Message.License.GlobalTimeExpired");
                    break;
            }
            return message;
        }

        /// <summary>
        /// Removes handlers by building new delegates. This works because delegates with the same
        /// target and method compare equal. It detaches the error, plugin, initialized and
        /// trial-state handlers.
        /// </summary>
        private void UnhookFromDeviceManager()
        {
            Common.Loader.ErrorInitialized -= new Loader.ErrorInitializedEventHandler(Loader_ErrorInitialized);
            Common.Loader.PluginFound -= new Loader.PluginFoundEventHandler(Loader_PluginFound);
            Common.Loader.Initialized -= new Loader.InitializedEventHandler(Loader_Initialized); // Initialize Plugin Manager
            Common.Loader.TrialState -= new Loader.TrialStateEventHandler(Loader_TrialState);
        }

        /// <summary>
        /// Runs on the manager's MainFormLoad event. The splash is owned by the main form, and each
        /// text change is followed by Update so it paints before the work that follows. Initialize
        /// runs on this thread, and initEvent_ is set only after it returns.
        /// </summary>
        private void Manager_MainFormLoad()
        {
	        // Splash
            this.splashForm = new SplashForm();
            this.splashForm.Show(Manager.GUIFactory.MainForm);
            this.splashForm.SetText(Common.ResourceManager.GetString("PDAConstructor.ctor.LoadConfig"));
            this.splashForm.Update();
	        System.Threading.Thread.Sleep(100);

            this.splashForm.SetText(Common.ResourceManager.GetString("PDAConstructor.ctor.InitPlugins"));
            
            Version appVersion = Assembly.GetExecutingAssembly().GetName().Version;

            this.splashForm.Update();
            HookToDeviceManager();
            // Passes the current service, the plugin path from the options and the executing
            // assembly's version.
            Common.Loader.Initialize(Common.Service, Common.Options.Plugins.Path, appVersion);
            initEvent_.Set();
        }

        /// <summary>
        /// Success path. The cryptor is first configured with the service and the latest database
        /// version from the updater. The 500 ms pause keeps the final splash text visible. After
        /// unhooking, the splash is closed and the field cleared. Then the dongle manager is
        /// initialized and the main form is shown with the welcome screen requested.
        /// </summary>
        private void Loader_Initialized()
        {
            Model.Services.Firebird.Updater updater = new Model.Services.Firebird.Updater();

            Utils.Cryptor.SetService(Common.Service, updater.LatestDBVersion.ToString());
            
            this.splashForm.SetText(Common.ResourceManager.GetString("PDAConstructor.ctor.ReadingPluginsDone"));
            System.Threading.Thread.Sleep(500);

            UnhookFromDeviceManager();            
            this.splashForm.CloseForm();
            this.splashForm = null;

            Common.DongleManager.Initialize();

            Common.Manager.ShowWelcome = true;
            ManagerProxy.Instance.OnMainFormShow();
        }

        /// <summary>
        /// Adds each reported plugin to the options list and shows its name under the progress
        /// text. The pause is 1000 ms per plugin for the Upgrade service and 1 ms otherwise, so ten
        /// plugins add about ten seconds in that service.
        /// </summary>
        private void Loader_PluginFound(PluginInfo info)
        {
            Common.Options.Plugins.PluginItems.Add(new GALRALIX.OptionsComponents.Plugin(info));
            this.splashForm.SetText(Common.ResourceManager.GetString("PDAConstructor.ctor.ReadingPlugins")
                + "\n" + info.Name);

            if(Model.Data.ServiceEnum.Upgrade == Common.Service)
                System.Threading.Thread.Sleep(1000);
            else
                System.Threading.Thread.Sleep(1);
        }

        /// <summary>
        /// Failure path. It blocks until Manager_MainFormLoad has set initEvent_ after Initialize
        /// returned. errorMessage is used as a resource key: its localized text goes to the manager
        /// and stays on the splash for one second before the splash closes. The main form is then
        /// shown without the welcome screen.
        /// </summary>
        private void Loader_ErrorInitialized(String errorMessage)
        {
            this.initEvent_.WaitOne();
            Common.Manager.OnLoaderInitFail(Common.ResourceManager.GetString(errorMessage));
            this.splashForm.SetText(Common.ResourceManager.GetString(errorMessage));
            this.splashForm.Update();
            System.Threading.Thread.Sleep(1000);
            this.splashForm.CloseForm();

            Common.Manager.ShowWelcome = false;
            ManagerProxy.Instance.OnMainFormShow();
        }
    }
}
