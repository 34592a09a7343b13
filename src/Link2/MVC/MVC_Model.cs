using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

using Model;
using Model.Data;
using Model.Data.Link2;
using Model.Algorithms;
using Model.Algorithms.Link2;
using Model.Data.Storage;
using Model.Data.Storage.Link2.Factory;
using Foundation;
using Elegant.Ui;
using Reports;

using ReportsWrapper = Model.Data.Storage.Link2.DatabaseWrapper;

using DataModel = Model.Data.Link2;
using DataAlgorithms = Model.Algorithms.Link2;
using DataComponents = Model.Data.Components.Link2;
using DataServices = Model.Services.Link2;


namespace Link2.MVC
{
    /// <summary>
    /// Owns the workspace database and the cached case list, and reports each change to the
    /// MVC_IModel listener.
    /// </summary>
    public class MVC_Model
    {
        private const string databaseVersion_ = "1.0.0.0";
        private static bool isInitialized = false;

        private MVC_IModel iModel_ = null;

        // To avoid sequential obtaining of numbers, contacts & messages for graphs and details data
        private bool isAllDataLoaded_ = false;

        // Do not use DataModel.Contact and other high-level objects
        // Read about DatabaseWrapper in Model.Data.Storage.Link2 project
        private Model.Data.Storage.Link2.StorageModel model_ = null;
        // We use Device Seizure methods for Sim Memory parsing but Link2 for other tasks.
        // Unfortunatelly, Pool can work now only with one model on each thread... 
        // Some tricks are needed to increase simcards parsing performance
        private IStorageModel deviceSeizureModel_ = null;

        private DataComponents.Components components_ = null;
        private DataServices.Services services_ = null;
        private DataAlgorithms.AlgorithmsCollection algorithms_ = null;
        private ComponentFactory factory_ = null;

        private AutoResetEvent waitEvent_ = new AutoResetEvent ( false );

        // Open when workspace opened
        private string workspaceFilePath_ = string.Empty;

        // GetCases ( )
        private List<DataModel.DSCase> cases_ = new List<DataModel.DSCase> ( );
        // GetShortNumbers ( )
        private List<DataModel.ShortNumber> shortNumbers_ = new List<DataModel.ShortNumber> ( );
        // LoadDetailsData ( )
        private DataModel.DetailsData detailsData_ = new DataModel.DetailsData ( );

        private ModelPool deviceSeizureModelPool_ = new ModelPool ( );

        public MVC_Model ( MVC_IModel iModel )
        {
            iModel_ = iModel;
            // isInitialized is never set to true in this class, so every instance builds its own
            // storage model and handlers.
            if ( MVC_Model.isInitialized == false ) {
                algorithms_ = new Model.Algorithms.Link2.AlgorithmsCollection ( );
                components_ = new DataComponents.Components ( );
                services_ = new DataServices.Services ( );
                factory_ = new Model.Data.Storage.Link2.Factory.ComponentFactory ( );

                // The storage model is always built for the SimAnalytics service, whatever edition
                // is running.
                model_ = new Model.Data.Storage.Link2.StorageModel ( factory_, components_, algorithms_, ServiceEnum.SimAnalytics, services_ );
                model_.Services.OperationsManager.Error += new Model.Services.OperationsManager.ErrorEventHandler ( OperationsManager_Error );
                model_.Services.OperationsManager.Done += new Model.Services.OperationsManager.DoneEventHandler ( OperationsManager_Done );
            }
        }

        public string WorkspaceFilePath
        {
            get { return workspaceFilePath_; }
        }

        /// <summary>
        /// Any file already at the path is deleted first, so creating over an existing workspace
        /// loses its data.
        /// </summary>
        public bool CreateWorkspace ( string filePath )
        {
            if ( File.Exists ( filePath ) == true ) {
                Utils.FileSystemUtils.ForceDeleteFile ( filePath );
            }
            workspaceFilePath_ = filePath;
            cases_.Clear ( );
            isAllDataLoaded_ = false;

            model_.New ( filePath );

            iModel_.IModel_OnWorkspaceCreated ( );
            return true;
        }

        public bool OpenWorkspace ( string filePath )
        {
            // The read-only flag is cleared because the updater and the model write to the
            // database.
            Utils.FileSystemUtils.RemoveReadOnlyFlag ( filePath );

            workspaceFilePath_ = filePath;
            cases_.Clear ( );
            isAllDataLoaded_ = false;
            // Listeners get the empty list first, so views clear before the update and load.
            iModel_.IModel_OnWorkspaceChanged ( cases_ );


            // If database version is incompatible with the application - run updater
            // To run updater, it's necessary to create exemplar of model that have opened
            //   created database
            // Most of cases it's not needed and Updater.NeedToUpdate do not allows to create MFC by COM
            //   components. Model should be created after updater is run.
            if ( model_.Services.Updater.NeedToUpdate ( filePath ) ) {
                FileInfo fi = new FileInfo ( filePath );
                fi.IsReadOnly = false;

                model_.Services.Updater.Run ( filePath );
            }

            // Opening must come after any update has finished, so the model sees the current
            // database schema.
            model_.Open ( filePath );
            LoadWorkspaceFromDatabaseThreadFunction ( null );

            return true;
        }

        public bool CloseWorkspace ( )
        {
            workspaceFilePath_ = string.Empty;
            cases_.Clear ( );
            isAllDataLoaded_ = false;
            iModel_.IModel_OnWorkspaceChanged ( cases_ );

            // Save runs before Close, so changes are written before the file is released.
            model_.Save ( );
            model_.Close ( );

            iModel_.IModel_OnWorkspaceClosed ( );
            return true;
        }

        public bool IsWorkspaceOpened ( )
        {
            // A workspace counts as open exactly while a file path is stored.
            return ( workspaceFilePath_ != string.Empty );
        }

        /// <summary>
        /// index counts sessions across all cases in order, not cases. Example: cases holding 2 and
        /// 1 sessions give indexes 0 to 2, and index 2 is the third case's session.
        /// </summary>
        public void RemoveCase ( int index )
        {
            if ( index >= 0 ) {
                int i = -1;
                DataModel.DSCase theCase = null;
                DataModel.AcquisitionSession session = null;
                foreach ( DataModel.DSCase oneCase in cases_ ) {
                    session = null;
                    foreach ( DataModel.AcquisitionSession oneSession in oneCase.Sessions ) {
                        i++;
                        if ( i == index ) {
                            session = oneSession;
                            theCase = oneCase;
                            // Zero or 1 sessions
                            break;
                        }
                    }
                    if ( session != null ) {
                        // Remove session from the database
                        ReportsWrapper.RemoveSession ( model_, session.ID );
                        oneCase.Sessions.Remove ( session );
                        if ( oneCase.Sessions.Count == 0 && theCase != null ) {
                            // Remove the case from the database
                            ReportsWrapper.RemoveCase ( model_, theCase.ID );
                        }
                    }
                }
                // The case leaves the in-memory list only when its last session went, as it
                // was deleted from the database only then.
                if ( theCase != null && theCase.Sessions.Count == 0 ) {
                    // Zero or 1 cases
                    cases_.Remove ( theCase );
                    theCase = null;
                }

                // Reload database data and start refresh process
                iModel_.IModel_OnWorkspaceChanged ( cases_ );
            }
        }

        /// <summary>
        /// Without loadAllData, the cached list is returned as loaded, which may hold cases only.
        /// </summary>
        public List<DataModel.DSCase> GetCases ( bool loadAllData )
        {
            if ( loadAllData == true ) {
                // Obtain all data from the database
                ReportsWrapper.GetAllData ( model_, ref cases_ );
            }
            return cases_;
        }

        public List<DataModel.ShortNumber> GetShortNumbers ( )
        {
            shortNumbers_.Clear ( );
            ReportsWrapper.GetShortNumbers ( model_, ref shortNumbers_ );
            return shortNumbers_;
        }

        /// <summary>
        /// Each id costs one database read; the result replaces earlier details before listeners
        /// are told.
        /// </summary>
        public void LoadDetailsData ( List<int> contactsIds, List<int> callHistoryIds, List<int> messagesIds )
        {
            // Array of contacts in the database
            detailsData_.Contacts.Clear ( );
            // Array of call history in the database
            detailsData_.CallHistory.Clear ( );
            // Array of messages in the database
            detailsData_.Messages.Clear ( );

            DataModel.Contact contact;
            foreach ( int id in contactsIds ) {
                contact = ReportsWrapper.GetContact ( model_, id );
                detailsData_.Contacts.Add ( contact );
            }

            DataModel.CallHistory history;
            foreach ( int id in callHistoryIds ) {
                history = ReportsWrapper.GetCallHistory ( model_, id );
                detailsData_.CallHistory.Add ( history );
            }

            DataModel.Message message;
            foreach ( int id in messagesIds ) {
                message = ReportsWrapper.GetMessage ( model_, id );
                detailsData_.Messages.Add ( message );
            }
            // Send data to all subscribers
            iModel_.IModel_DetailsDataLoaded ( detailsData_ );
        }

        /// <summary>
        /// The localized message is built but neither shown nor stored.
        /// </summary>
        private void OperationsManager_Error ( Model.Utils.ModelException exception )
        {
            GALRALIX.ResourceManager resMan = GALRALIX.Common.ResourceManager;
            string message = resMan.GetString ( exception.FormattedMessage );
            if ( exception.IsParametrized ) {
                message = string.Format ( message, exception.Param );
            }
        }
        /// <summary>
        /// Releases whoever waits on waitEvent_ once the operations manager reports an operation
        /// done.
        /// </summary>
        private void OperationsManager_Done ( )
        {
            waitEvent_.Set ( );
        }

        /// <summary>
        /// The case is written to the database before it joins the in-memory list.
        /// </summary>
        public void ReadDataFromRootNode ( IStorageModel deviceSeizureModel, Model.Data.TreeItem rootNode, string fileName )
        {
            // Convert general model to this application model
            DataModel.DSCase theCase = new DataModel.DSCase ( );
            theCase.FilePath = fileName;
            theCase.CaseInfo = deviceSeizureModel.Components.CaseInfo.GetCaseInfo ( );
            theCase.Hashes = new Hashes ( );
            
            ModelUtils.ReadCaseData ( deviceSeizureModel, theCase, rootNode );
            ModelUtils.SaveWorkspaceToDatabase ( theCase, model_ );

            cases_.Add ( theCase );
        }

        private void LoadTimeLimeDataThreadFunction ( object nullObject )
        {
            model_.Services.OperationsManager.OnSetMessage ( "Application.Workspace.LoadingData", Model.Services.OperationsManager.MessageLevel.Debug );

            // No messages needed. Reports model will do it.
            // Do this only once per session
            if ( isAllDataLoaded_ == false ) {
                ReportsWrapper.GetAllData ( model_, ref cases_ );
                isAllDataLoaded_ = true;
            }
        }

        private void LoadGraphDataThreadFunction ( object nullObject )
        {
            bool allData = (bool)nullObject;

            model_.Services.OperationsManager.OnSetMessage ( "Application.Workspace.LoadingData", Model.Services.OperationsManager.MessageLevel.Debug );

            // Listeners get empty lists first so the graph clears, then the full data once loading
            // ends.
            iModel_.IModel_GraphDataLoaded ( new List<DataModel.DSCase> ( ), new List<DataModel.ShortNumber> ( ), allData );

            // Do this only once per session
            if ( isAllDataLoaded_ == false ) {
                ReportsWrapper.GetAllData ( model_, ref cases_ );
                isAllDataLoaded_ = true;
            }
            iModel_.IModel_GraphDataLoaded ( cases_, GetShortNumbers ( ), allData );
        }

        private void LoadStatisticsDataThreadFunction ( object nullObject )
        {
            model_.Services.OperationsManager.OnSetMessage ( "Application.Workspace.LoadingData", Model.Services.OperationsManager.MessageLevel.Debug );

            // Do this only once per session
            if ( isAllDataLoaded_ == false ) {
                ReportsWrapper.GetAllData ( model_, ref cases_ );
                isAllDataLoaded_ = true;
            }
        }

        /// <summary>
        /// Reads only the cases; full data loads later through the isAllDataLoaded_ flag. Errors
        /// are traced and rethrown.
        /// </summary>
        public void LoadWorkspaceFromDatabaseThreadFunction ( object nullObject )
        {
            model_.Services.OperationsManager.OnSetMessage ( "Application.Workspace.Openning", Model.Services.OperationsManager.MessageLevel.Debug );

            // Fake. Remove all cases from the database's list, to drow left table properly
            cases_.Clear ( );

            try {
                ReportsWrapper.GetCases ( model_, ref cases_ );

                iModel_.IModel_OnWorkspaceOpened ( );
                iModel_.IModel_OnWorkspaceChanged ( cases_ );
            } catch ( Exception e) {
                Trace.WriteLine ( e.Message, "Error Message" );
                Trace.WriteLine ( e.StackTrace, "Error StackTrace" );
                throw;
            }
        }
    }
}
