using System;
using System.IO;
using System.Windows.Forms;

using Model.Data;
using Model.Data.Storage;

namespace GALRALIX
{
    using GALRALIX.OptionsComponents;
    using GALRALIX.PluginManager;
    using GALRALIX.WizardBurn;
    using GALRALIX.WizardImportStick;
    using GALRALIX.WizardWelcome;

    /// <summary>
    /// Static hub of the program: the resources, the active model, the pool, the manager, the
    /// settings and every manager of the jobs. Init creates them once at start, in the order their
    /// constructors need: each one reaches the ones made before it through this class.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Key of the edition setting in the appSettings section of the program's config file.
        /// </summary>
        public const string ServiceSettingKey = "service";

        private static ServiceEnum service_ = ServiceEnum.Zalvetor;
        private static IStorageModel model_;
        private static GALRALIX.ModelPool modelPool_;
        private static GALRALIX.Manager manager_;
        private static GALRALIX.Configuration configuration_;
        private static GALRALIX.Settings settings_;
        private static Options options_;
        private static Loader loader_;
        private static MainLogic mainLogic_;
        private static KeyLicenseManager keyLicenseManager_;
        private static DongleManager dongleManager_;
        private static CaseInfoManager caseInfoManager_;
        private static AcquisitionManager acquisitionManager_;
        private static BookmarkManager bookmarkManager_;
        private static ViewFileController viewFileController_;
        private static MapViewManager mapViewManager_;
        private static GALRALIX.MagicSorter.SorterManager sorterManager_;
        private static GALRALIX.Search.SearchManager searchManager_;
        private static AttachmentsManager attachmentsManager_;
        private static WizardBurnManager wizardBurnManager_;
        private static WizardWelcomeManager wizardWelcomeManager_;
        private static GALRALIX.SIMCloner.CloningManager simCloningManager_;
        private static global::Model.Data.View view_ = new global::Model.Data.View();

        /// <summary>
        /// Creates everything once. ModelPool first (the manager and the settings hook its
        /// ModelSwitched), the manager (the configuration flags it), the configuration, the
        /// settings and options read from it, the string tables in the chosen language, the
        /// loader and the managers, and MainLogic last: its constructors only subscribe to the
        /// manager's events, and the main window shows only through them.
        /// </summary>
        public static void Init()
        {
            modelPool_ = new GALRALIX.ModelPool();
            // Subscribed before anyone else, so every other handler already sees the new model.
            modelPool_.ModelSwitched += new GALRALIX.ModelPool.ModelSwitchedEventHandler(ModelPool_ModelSwitched);

            manager_ = new GALRALIX.Manager();

            configuration_ = new GALRALIX.Configuration(Path.Combine(Application.StartupPath, Path.GetFileNameWithoutExtension(Application.ExecutablePath)));
            configuration_.LoadConfiguration();

            settings_ = new GALRALIX.Settings();
            options_ = new Options();

            service_ = ReadService();
            // Models take the edition at construction: the old format's encoding and extension follow it.
            modelPool_.ServiceOfModel = service_;

            GALRALIX.ResourceManager.Initialize(options_.Language, service_);

            loader_ = new Loader();
            keyLicenseManager_ = new KeyLicenseManager();
            dongleManager_ = new DongleManager();
            caseInfoManager_ = new CaseInfoManager();
            bookmarkManager_ = new BookmarkManager();
            viewFileController_ = new ViewFileController();
            mapViewManager_ = new MapViewManager();
            sorterManager_ = new GALRALIX.MagicSorter.SorterManager();
            searchManager_ = new GALRALIX.Search.SearchManager();
            attachmentsManager_ = new AttachmentsManager();
            acquisitionManager_ = new AcquisitionManager();
            wizardBurnManager_ = new WizardBurnManager();
            wizardWelcomeManager_ = new WizardWelcomeManager();

            mainLogic_ = new MainLogic();
        }

        /// <summary>
        /// The edition from the appSettings key "service" (a ServiceEnum name). A missing or
        /// unknown value gives Zalvetor, which is written back so the file shows the setting.
        /// </summary>
        private static ServiceEnum ReadService()
        {
            ServiceEnum service = ServiceEnum.Zalvetor;
            AppSettings settings = configuration_.GetSection(typeof(AppSettings)) as AppSettings;
            if (settings == null)
            {
                settings = new AppSettings();
                configuration_.AddSection(settings);
            }

            string value = settings[ServiceSettingKey];
            if (value != null && Enum.IsDefined(typeof(ServiceEnum), value))
            {
                service = (ServiceEnum)Enum.Parse(typeof(ServiceEnum), value);
            }
            else
            {
                settings[ServiceSettingKey] = service.ToString();
            }
            return service;
        }

        private static void ModelPool_ModelSwitched(IStorageModel model)
        {
            model_ = model;
        }

        /// <summary>
        /// ModelPool.Remove raises no event; the pool calls this so that a removed active model
        /// is no longer Common.Model.
        /// </summary>
        public static void OnModelRemoved(IStorageModel model)
        {
            if (model_ == model)
            {
                model_ = null;
            }
        }

        /// <summary>
        /// The string tables. Before Init (a second copy reporting that the first one runs) the
        /// English tables of the edition are loaded on first use.
        /// </summary>
        public static GALRALIX.ResourceManager ResourceManager
        {
            get
            {
                if (!resourcesInitialized_)
                {
                    resourcesInitialized_ = true;
                    if (options_ == null)
                    {
                        GALRALIX.ResourceManager.Initialize(Language.EN, service_);
                    }
                }
                return GALRALIX.ResourceManager.Instance;
            }
        }
        private static bool resourcesInitialized_;

        /// <summary>The active model, or null when no case is open.</summary>
        public static IStorageModel Model
        {
            get { return model_; }
        }

        /// <summary>The edition the program runs as.</summary>
        public static ServiceEnum Service
        {
            get { return service_; }
        }

        public static GALRALIX.ModelPool ModelPool
        {
            get { return modelPool_; }
        }

        public static GALRALIX.Manager Manager
        {
            get { return manager_; }
        }

        public static MainLogic MainLogic
        {
            get { return mainLogic_; }
        }

        public static GALRALIX.Configuration Configuration
        {
            get { return configuration_; }
        }

        public static GALRALIX.Settings Settings
        {
            get { return settings_; }
        }

        /// <summary>Replaced by the options dialog with a copy holding the new values.</summary>
        public static Options Options
        {
            get { return options_; }
            set { options_ = value; }
        }

        public static Loader Loader
        {
            get { return loader_; }
        }

        /// <summary>View settings of the open case: search settings and results, grid columns.</summary>
        public static global::Model.Data.View View
        {
            get { return view_; }
            set { view_ = value; }
        }

        public static KeyLicenseManager KeyLicenseManager
        {
            get { return keyLicenseManager_; }
        }

        public static DongleManager DongleManager
        {
            get { return dongleManager_; }
        }

        public static CaseInfoManager CaseInfoManager
        {
            get { return caseInfoManager_; }
        }

        public static AcquisitionManager AcquisitionManager
        {
            get { return acquisitionManager_; }
        }

        public static BookmarkManager BookmarkManager
        {
            get { return bookmarkManager_; }
        }

        public static ViewFileController ViewFileController
        {
            get { return viewFileController_; }
        }

        public static MapViewManager MapViewManager
        {
            get { return mapViewManager_; }
        }

        public static GALRALIX.MagicSorter.SorterManager SorterManager
        {
            get { return sorterManager_; }
        }

        public static GALRALIX.Search.SearchManager SearchManager
        {
            get { return searchManager_; }
        }

        public static AttachmentsManager AttachmentsManager
        {
            get { return attachmentsManager_; }
        }

        public static WizardBurnManager WizardBurnManager
        {
            get { return wizardBurnManager_; }
        }

        public static WizardWelcomeManager WizardWelcomeManager
        {
            get { return wizardWelcomeManager_; }
        }

        /// <summary>
        /// The SIM cloner, made on first use once the loader has reported a SIM cloner plug-in;
        /// null while there is none.
        /// </summary>
        public static GALRALIX.SIMCloner.CloningManager SimCloningManager
        {
            get
            {
                if (simCloningManager_ == null && loader_ != null && loader_.SimClonerPlugins.Length > 0)
                {
                    simCloningManager_ = new GALRALIX.SIMCloner.CloningManager();
                }
                return simCloningManager_;
            }
        }

        /// <summary>Text and hex viewers of the binary streams; set by PDAConstructor.</summary>
        public static DSTarpanViewManager HexTextViewManager { get; set; }

        public static WizardReportManager WizardReportManager { get; set; }

        public static WizardExportManager WizardExportManager { get; set; }

        public static WizardBackupImportManager WizardBackupImportManager { get; set; }

        public static WizardImportStickManager WizardImportStickManager { get; set; }
    }
}
