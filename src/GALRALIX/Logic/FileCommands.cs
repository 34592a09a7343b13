/*
 * Runs the main form's file commands against the current model: new, open, save, save as and
 * close, plus launchers for wizards and dialogs. Model operations are started by storing a proxy
 * delegate and its argument in the model's OperationsManager and then showing a modal WaitingForm.
 * The manager's Done event signals waitEvent_, and its Error event shows the message and sets
 * conditionalSaveCancel_. ConditionalSave and Close(true) read these two fields to learn the
 * outcome. Handlers are attached through the ModelSwitched subscription made in the constructor.
 */
#region Using directives

using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Model;
using Model.Utils;
using Model.Services;

using GALRALIX.Converter;
using GALRALIX.GUI.MWF;
using GALRALIX.PluginManager;
using GALRALIX.OptionsComponents;

using System.Diagnostics;

#endregion

namespace GALRALIX.Logic
{
	/// <summary>
	/// Commands for operations with files(model)
	/// </summary>
	public class FileCommands
	{
		/// <summary>
		/// Both dialogs are created lazily by the properties below and then reused, so settings
		/// made on one call are still there on the next.
		/// </summary>
		private FileDialog openFileDialog;
        private FileDialog saveFileDialog;

        /// <summary>
        /// Set to true only by OperationsManager_Error. ConditionalSave clears it before starting
        /// an operation and reads it after waitEvent_ fires, to tell a failed operation from a
        /// successful one.
        /// </summary>
        private bool conditionalSaveCancel_ = false;

        /// <summary>
        /// Auto-reset, so each WaitOne consumes one signal. Callers Reset it before starting an
        /// operation so that a leftover signal from an earlier operation cannot release the wait.
        /// </summary>
        private AutoResetEvent waitEvent_ = new AutoResetEvent( false );

		/// <summary>
		/// Gets command for performinf API opening a file with application
		/// </summary>
		public FileDialog OpenFileDialog
		{
			get
			{
				// Built only on first access. InitialDirectory is read from the options at that
				// moment and is not refreshed on later calls.
				if( openFileDialog == null )
				{
					openFileDialog = Manager.GUIFactory.CreateOpenFileDialog();

					openFileDialog.Title = Common.ResourceManager.GetString( "Application.OpenSaveDialog.Open.Title" );
					openFileDialog.Filter = Common.ResourceManager.GetString( "PDAConstructor.FileOpenFilter" );
					openFileDialog.FilterIndex = 1;
					openFileDialog.RestoreDirectory = true;
                    openFileDialog.InitialDirectory = Common.Options.Cases.Path;
				}
				return openFileDialog;
			}
		}
		/// <summary>
		/// Gets command for performinf API saving a file with application
		/// </summary>
		public FileDialog SaveFileDialog
		{
			get
			{
				// Only the filter is set here. New, NewWithDialog and SaveAs share this instance
				// and each assigns Title and, where needed, InitialDirectory and DefaultExt before
				// showing it.
				if( saveFileDialog == null )
				{
					saveFileDialog = Manager.GUIFactory.CreateSaveFileDialog();

					saveFileDialog.Filter = Common.ResourceManager.GetString( "PDAConstructor.FileFilter" );
				}
				return saveFileDialog;
			}
		}

		/// <summary>
		/// Creates new file commands
		/// </summary>
		public FileCommands()
		{
            // The operations manager belongs to the current model, so its Error and Done handlers
            // are attached on every model switch rather than once here.
            Common.ModelPool.ModelSwitched += new ModelPool.ModelSwitchedEventHandler( Common_ModelSwitched );
		}

		/// <summary>
		/// Make indirectly hooked events for FileCommands
		/// </summary>
		/// <param name="model">Model instance</param>
		private void Common_ModelSwitched( Model.Data.Storage.IStorageModel model )
		{
			// Removed first, so a manager that is switched to again runs its handlers once.
			Common.Model.Services.OperationsManager.Error -= new OperationsManager.ErrorEventHandler( OperationsManager_Error );
			Common.Model.Services.OperationsManager.Done -= new OperationsManager.DoneEventHandler( OperationsManager_Done );
			Common.Model.Services.OperationsManager.Error += new OperationsManager.ErrorEventHandler( OperationsManager_Error );
			Common.Model.Services.OperationsManager.Done += new OperationsManager.DoneEventHandler( OperationsManager_Done );
        }

		/// <summary>
		/// Open a file with openfiledialog
		/// </summary>
		/// <returns>DialogResult status for openfiledialog</returns>
		public DialogResult OpenFileWithDialog()
		{
			DialogResult result = DialogResult.Cancel;

			try
			{
				// Only an ApplicationException raised by the dialog or by OpenFile is caught and
				// shown here; other exception types propagate to the caller.
				result = OpenFileDialog.ShowDialog();
				if( result == DialogResult.OK )
				{
					// OpenFile returns when its modal waiting form closes.
					OpenFile( OpenFileDialog.FileName );
				}
			}
			catch( ApplicationException exc )
			{
				MessageBox.Show( exc.Message + "\n" + exc.StackTrace, Common.ResourceManager.GetString( "Application.Name.Full" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			// Returns the dialog's result even when opening then failed, or Cancel if an exception
			// was thrown before the dialog returned.
			return result;
        }

        /// <summary>
        /// Method that processes New command from main form
        /// </summary>
        /// <returns>DialogResult after Save File Dialog closed</returns>
        public DialogResult NewWithDialog()
        {
            DialogResult result = DialogResult.Cancel;

            // ConditionalSave returns true when the user cancels or the save reports an error. In
            // that case no dialog is shown and Cancel is returned.
            bool cancel = Common.MainLogic.FileCommands.ConditionalSave();
            if ( !cancel )
            {			
				SaveFileDialog.Title = Common.ResourceManager.GetString( "Application.OpenSaveDialog.New.Title" );
                SaveFileDialog.InitialDirectory = Common.Options.Cases.Path;
                // DefaultExt takes an extension without its leading dot, so any '.' at the start
                // is trimmed.
                SaveFileDialog.DefaultExt = Common.ResourceManager.ServiceToExtension(Common.Service).TrimStart( new char [] { '.' });

                result = SaveFileDialog.ShowDialog();
                if ( result == DialogResult.OK )
                {
                    try
                    {
                        // A model is created in the pool only when none exists and the existing
                        // one is reused otherwise. New, by contrast, closes and removes the
                        // current model first.
                        if ( Common.Model == null )
                        {
                            Common.ModelPool.New( Model.Data.Storage.ModelPool.ModelTypes.SQLite );
                        }
                        
                        // The file is created and then opened directly on the calling thread, not
                        // through a waiting form, before the case info wizard runs against it.
                        Common.Model.New( SaveFileDialog.FileName );
                        Common.Model.Open( SaveFileDialog.FileName );

                        WizardCaseInfo.CaseInfoForm caseInfo = new GALRALIX.WizardCaseInfo.CaseInfoForm();
                        caseInfo.ShowDialog( Manager.GUIFactory.MainForm );

                        // Clearing CallSaveAs means the next ConditionalSave takes the dirty-check
                        // branch instead of forcing Save As.
                        Common.Manager.CallSaveAs = false;
                    }
                    catch( ModelException modelException )
                    {
                        // Model errors go to the same handler used for background operations, so
                        // the user gets the same localized message and conditionalSaveCancel_ is
                        // set.
                        OperationsManager_Error( modelException );
                    }
                    catch( Exception excp )
                    {
                        MessageBox.Show( excp.Message, Common.ResourceManager.GetString( "Application.Name.Full" ) + ": " + Common.ResourceManager.GetString( "Application.New.Failed" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Remote case open methid for other app
        /// </summary>
        /// <param name="fileName">Case file name</param>
        public void RemoteOpenFile(string fileName)
        {
            try
            {
                // Any exception, including one from ConditionalSave, is shown as a warning. The
                // model's dirty flag is then cleared so the failed open does not lead to a save
                // prompt.
                bool cancel = Common.MainLogic.FileCommands.ConditionalSave();
                if ( !cancel )
                {
                    OpenFile( fileName );
                }
            }
            catch( Exception exc )
            {
                MessageBox.Show( exc.Message, Common.ResourceManager.GetString( "Application.DatabaseOpenError" ), MessageBoxButtons.OK, MessageBoxIcon.Warning );

                Common.Model.IsDirty = false;
            }
        }

        /// <summary>
        /// Method that processes opening file with name fileName
        /// </summary>
        /// <param name="fileName">Full file name with path</param>
        public void OpenFile( string fileName )
        {
            // The model is created here because Common.Model.Services is needed to assign the
            // thread function below.
            if ( Common.Model == null )
            {
                Common.ModelPool.New( Model.Data.Storage.ModelPool.ModelTypes.SQLite );
            }
			
			WaitingForm form = new WaitingForm();

			// The Open proxy and the file name are stored in the operations manager before the
			// modal waiting form is shown. ShowDialog blocks until that form closes.
			Common.Model.Services.OperationsManager.ThreadFunc = new OperationsManager.ParametrizedThreadStart( Open );
			Common.Model.Services.OperationsManager.Parameter = fileName;
			
			form.ShowDialog( Manager.GUIFactory.MainForm );
		}

        /// <summary>
        /// Saves model if it isDirty
        /// </summary>
        /// <returns>true if the operation has been cancelled</returns>
		public bool ConditionalSave()
		{
            bool result = false;

            // There are two paths. When CallSaveAs is set, the case must be saved to a location
            // the user picks. Otherwise the user is asked only if the model is dirty.
            if (Common.Manager.CallSaveAs)
            {
                // The old path is captured before Save As so the old file can be deleted once the
                // new copy is written.
                string oldPath = Common.Model.GetPath();
                conditionalSaveCancel_ = false;
                waitEvent_.Reset();
                // Order matters. waitEvent_ is waited on only after the dialog returned OK, and
                // the old file is deleted only if no Error set conditionalSaveCancel_. In this
                // branch result stays false, so a cancelled or failed Save As does not cancel the
                // caller's command.
                if (Common.MainLogic.FileCommands.SaveAs() == DialogResult.OK && waitEvent_.WaitOne() && !conditionalSaveCancel_)
                {
                    try
                    {
                        // If deleting the old case fails, the failure is only traced; the saved
                        // copy is kept.
                        Common.Model.Delete(oldPath);
                    }
                    catch (Exception)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format("Can't delete the case : {0}", oldPath));
                    }

					Common.CaseInfoManager.CheckSaveState();
                }

                // CallSaveAs is cleared whatever the outcome, so the next call takes the
                // dirty-check branch.
                Common.Manager.CallSaveAs = false;
            }
            else
            {
                // When there is no model or no unsaved change, false is returned, meaning the
                // caller may proceed.
                if (Common.Model == null)
                {
                    return result;
                }

                if (!Common.Model.IsDirty)
                {
                    return result;
                }

                Form parentForm = Manager.GUIFactory.MainForm;
                DialogResult userAnswer = MessageBox.Show(parentForm,
                    Common.ResourceManager.GetString("MainForm.OnClosing.MessageBox.Text"),
                    Common.ResourceManager.GetString("Application.Name.Full"),
                    MessageBoxButtons.YesNoCancel);

                // Cancel makes the method return true so the caller aborts. No continues without
                // saving. Yes saves first.
                switch (userAnswer)
                {
                    case DialogResult.Cancel:
                        result = true;
                        break;

                    default:
                        {
                            result = false;

                            if (userAnswer == DialogResult.Yes)
                            {
                                // A save is attempted only when the model already has a path. With
                                // an empty path, a Yes answer continues without saving and returns
                                // false.
                                if (Common.Model.GetPath() != String.Empty)
                                {
                                    conditionalSaveCancel_ = false;
                                    // Reset before Save so that only the Done signal from this
                                    // save releases the wait. The result becomes true if
                                    // OperationsManager_Error ran in the meantime.
                                    waitEvent_.Reset();
                                    Save();
                                    waitEvent_.WaitOne();
                                    result = conditionalSaveCancel_;
                                }

								// CheckSaveState runs after every Yes answer, whether or not a
								// save was attempted.
								Common.CaseInfoManager.CheckSaveState();
                            }
                        }
                        break;
                }
            }
            return result;
		}

        /// <summary>
        /// Method that processes New command from main form
        /// </summary>
        public void New()
        {
            // Unlike NewWithDialog, New closes and removes any existing model before creating a
            // fresh one, and it does not open the file after creating it.
            bool cancel = Common.MainLogic.FileCommands.ConditionalSave();
            if ( !cancel )
            {
				SaveFileDialog.Title = Common.ResourceManager.GetString( "Application.OpenSaveDialog.New.Title" );
                SaveFileDialog.InitialDirectory = Common.Options.Cases.Path;
                SaveFileDialog.DefaultExt = Common.ResourceManager.ServiceToExtension(Common.Service).TrimStart( new char [] { '.' });

				if ( SaveFileDialog.ShowDialog() == DialogResult.OK )
				{
					try
					{
                        if ( Common.Model != null )
                        {
                            Common.Model.Close();
                            Common.ModelPool.Remove( Common.Model );
                        }

                        // A new model is created only if Common.Model is null at this point, after
                        // the removal above.
                        if ( Common.Model == null )
                        {
                            Common.ModelPool.New( Model.Data.Storage.ModelPool.ModelTypes.SQLite );
                        }

						Common.Model.New( SaveFileDialog.FileName );

						WizardCaseInfo.CaseInfoForm caseInfo = new GALRALIX.WizardCaseInfo.CaseInfoForm();
						caseInfo.ShowDialog( Manager.GUIFactory.MainForm );

                        Common.Manager.CallSaveAs = false;
					}
					catch( ModelException modelException )
					{
						OperationsManager_Error( modelException );
					}
					catch( Exception excp )
					{
						MessageBox.Show( excp.Message, Common.ResourceManager.GetString( "Application.Name.Full" ) + ": " + Common.ResourceManager.GetString( "Application.New.Failed" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
					}

				}
			}
		}

		/// <summary>
		/// Method that processes Close command from main form
		/// </summary>
		public void Close( bool wait )
		{
            // Does nothing without a model. In that case waitEvent_ is not waited on, even when
            // wait is true.
            if ( Common.Model != null )
			{
				// Reset before the close starts so that the later WaitOne waits for this close's
				// Done signal and not an older one.
				waitEvent_.Reset();

				WaitingForm form = new WaitingForm();

				Common.Model.Services.OperationsManager.ThreadFunc = new OperationsManager.ParametrizedThreadStart( Close );
				Common.Model.Services.OperationsManager.Parameter = null;
				
				form.ShowDialog( Manager.GUIFactory.MainForm );
				// With wait true, the caller blocks after the waiting form closes until Done is
				// raised. In the code shown, waitEvent_ is set only by OperationsManager_Done.
				if( wait )
				{
					waitEvent_.WaitOne();
				}
			}
		}

        /// <summary>
        /// Method that processes Open command from main form
        /// </summary>
        public void Open()
        {
            bool cancel = Common.MainLogic.FileCommands.ConditionalSave();
            if ( !cancel )
            {
                // The current case is closed, and the close is waited for, before the open dialog
                // appears. OpenFile then reuses the existing model object.
                Close( true );

                Common.MainLogic.FileCommands.OpenFileWithDialog();
            }
        }

        /// <summary>
        /// Method that processes Save command from main form
        /// </summary>
        public void Save()
        {
            // Runs the Save proxy through the operations manager. ConditionalSave calls this and
            // then waits on waitEvent_ for the Done signal.
            WaitingForm form = new WaitingForm();
			
			Common.Model.Services.OperationsManager.ThreadFunc = new OperationsManager.ParametrizedThreadStart( Save );
			Common.Model.Services.OperationsManager.Parameter = null;
			
			form.ShowDialog( Manager.GUIFactory.MainForm );
		}

		 /// <summary>
		 /// Both sorter commands pass the current model's root, so Common.Model must be non-null
		 /// when they are called.
		 /// </summary>
		 public void FillSorter()
        {
            Common.SorterManager.FillSort( Common.Model.Root );
        }

        public void AdvanceSorter()
        {           
            Common.SorterManager.AdvanceSort( Common.Model.Root );
        }

        /// <summary>
        /// Method that processes SaveAs command from main form
        /// </summary>
        /// <returns>Status for save file dialog</returns>
        public DialogResult SaveAs()
        {
			// The title is set on every call because New and NewWithDialog give the shared dialog
			// their own title.
			SaveFileDialog.Title = Common.ResourceManager.GetString( "Application.OpenSaveDialog.SaveAs.Title" );

            DialogResult result = SaveFileDialog.ShowDialog();
            if ( DialogResult.OK == result )
            {
                try
                {
                    // Paths are compared case-insensitively. Choosing the current file again runs
                    // a plain Save instead of a copy.
                    if( SaveFileDialog.FileName.ToLower() != Common.Model.GetPath().ToLower() )
                    {
                        // An existing file at the chosen target is force-deleted before the Save
                        // As operation starts.
                        if( File.Exists( SaveFileDialog.FileName ) )
                        {
                            Utils.FileSystemUtils.ForceDeleteFile( SaveFileDialog.FileName );
                        }
                        WaitingForm form = new WaitingForm();
					
					    // The chosen file name is passed as the parameter that the SaveAs proxy
					    // casts back to a string.
					    Common.Model.Services.OperationsManager.ThreadFunc = new OperationsManager.ParametrizedThreadStart( SaveAs );
					    Common.Model.Services.OperationsManager.Parameter = SaveFileDialog.FileName;

					    form.ShowDialog( Manager.GUIFactory.MainForm );
                    }
                    else
                    {
                        Save();
                    }
                    // CallSaveAs is cleared and OK is returned after either path starts. An
                    // exception instead shows a message and returns Cancel, leaving CallSaveAs
                    // unchanged.
                    Common.Manager.CallSaveAs = false;
                    return result;
                }
                catch( Exception excp )
                {
                    MessageBox.Show( excp.Message, Common.ResourceManager.GetString( "Application.Name.Full" ) + ": " + Common.ResourceManager.GetString( "Application.Save.Failed" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
                    result = DialogResult.Cancel;
                }
            } 

            return result;
        }

        /// <summary>
        /// Method that processes Option command from main form
        /// </summary>
        /// <param name="parentForm">Parent form of the options form</param>
		public void Options( Form parentForm )
		{
			// The factory result is cast with as and then shown modally under the given parent.
			OptionForm optionsForm = Manager.GUIFactory.CreateOptionsForm() as OptionForm;
			optionsForm.ShowDialog( parentForm );
		}

		public void Report( Form parent )
		{
			// A new wizard manager is created on each call and stored in Common, replacing any
			// earlier one. Export, Import, ImportStick and CleanStick work the same way.
			Common.WizardReportManager = new WizardReportManager();
			Common.WizardReportManager.ShowDialog( parent );
		}

		/// <summary>
		/// Find the selected node file in a model and open this file.
		/// </summary>
		public bool OpenSelectedNodeFile()
		{
            // Only a selected value that is a Model.Data.Binary is written out. The method returns
            // true in every case, including when nothing is opened.
            if( Common.Manager.SelectedValue != null && Common.Manager.SelectedNode != null )
			{
                // The file name comes from DSUtils.CreateUniqueFileName for the selected node and
                // is appended to the temp directory path.
                string uniqueFileName = Path.GetTempPath() + DSUtils.CreateUniqueFileName( Common.Manager.SelectedNode, Path.GetTempPath(), true );

                if( Common.Manager.SelectedValue is Model.Data.Binary )
                {
                    // The binary's stream is disposed as soon as FileProcess.OpenFile returns.
                    using ( Stream stream = ( Common.Manager.SelectedValue as Model.Data.Binary ).ToStream() )
                    {
                        FileProcess.OpenFile( uniqueFileName, stream );
                    }
                }
            }
			return true;
		}

		/// <summary>
		/// Starts export wizard
		/// </summary>
		/// <param name="parentForm">Instance of parent form</param>
		public void Export( Form parentForm )
		{
            Common.WizardExportManager = new WizardExportManager();
            Common.WizardExportManager.ShowDialog( parentForm );
		}

        /// <summary>
        /// Performs import from a backup
        /// </summary>
        /// <param name="parentForm">Parent form</param>
        public void Import( Form parentForm )
        {
            Common.WizardBackupImportManager = new WizardBackupImportManager();
            Common.WizardBackupImportManager.StartWizardBackupImportSession( parentForm );
		}

        /// <summary>
        /// Performs import from stick
        /// </summary>
        /// <param name="parentForm">Parent form</param>
        public void ImportStick( Form parentForm )
		{
            Common.WizardImportStickManager = new WizardImportStickManager();
            Common.WizardImportStickManager.ShowDialog( parentForm );
		}

        /// <summary>
        /// Performs 'Clean SD-stick' command
        /// </summary>
        /// <param name="parentForm">Parent form</param>
        public void CleanStick( Form parentForm )
		{
            Common.WizardImportStickManager = new WizardImportStickManager();
            Common.WizardImportStickManager.ShowCleanDialog( parentForm );
		}

        /// <summary>
        /// Performs 'Update SD-stick' command
        /// </summary>
        /// <param name="parentForm">Parent form</param>
        public void UpdateStick( Form parentForm )
        {
            Form updateForm = Manager.GUIFactory.CreateUpdateStickForm();
            updateForm.ShowDialog( parentForm );
        }

        /// <summary>
        /// Performs 'Burn case' command
        /// </summary>
        /// <param name="parentForm">Parent form</param>
        public void BurnCase( Form parentForm )
        {
            // Unlike the other wizards, this one uses the existing Common.WizardBurnManager
            // instead of creating a new one.
            Common.WizardBurnManager.ShowDialog( parentForm );
		}

		/// <summary>
		/// Starts cloning manager
		/// </summary>
        /// <param name="parentForm">Parent form</param>
		public void StartSimCloner( Form parentForm )
		{
            // The cloner is optional. If Common.SimCloningManager is null or not a CloningManager,
            // the as cast yields null and an information box is shown instead of starting the
            // wizard.
            GALRALIX.SIMCloner.CloningManager cm = Common.SimCloningManager as GALRALIX.SIMCloner.CloningManager;
			if ( cm == null )
			{
				MessageBox.Show( parentForm, Common.ResourceManager.GetString( "SimCloner.PluginNotFound.Message" ), Common.ResourceManager.GetString( "SimCloner.PluginNotFound.Header" ), MessageBoxButtons.OK, MessageBoxIcon.Information );
				return;
			}
			Common.SimCloningManager.StartWizardSimClonerSession( parentForm );
		}

        public void Registration( Form parentForm )
        {
            Form registrationForm = Manager.GUIFactory.CreateRegistartionForm();
            registrationForm.ShowDialog( parentForm );
        }

		/// <summary>
		/// Method that processes Exit command from main form
		/// </summary>
		public void Exit()
		{
			Manager.GUIFactory.MainForm.Close();
        }

		/// <summary>
		/// Shows modal about dialog
		/// </summary>
		/// <param name="parentForm">Form that will by parent of the modal date</param>
		public void About( Form parentForm )
		{
			AboutForm form = new AboutForm();
			form.ShowAsModal( parentForm );
		}

		/// <summary>
		/// Proxy for working model open
		/// </summary>
		/// <param name="file">Full filename with path to file</param>
		private void Open( object file )
		{
			// Stored as the operations manager's thread function, with the file name passed as an
			// object. It makes sure a model exists before opening.
			if ( Common.Model == null )
			{
				Common.ModelPool.New( Model.Data.Storage.ModelPool.ModelTypes.SQLite );
			}

            string fileName = file as string;

            // Paths starting with two backslashes, that is UNC network paths, are refused with a
            // warning and nothing is opened.
            if ( fileName.StartsWith( @"\\" ) )
            {
                MessageBox.Show(Common.ResourceManager.GetString("Model.Error.CannotOpen"), Common.ResourceManager.GetString("Application.ErrorOperation"), MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return;
            }

            // A file without the main case extension is treated as an older format. Yes converts
            // it and opens the converted file; No opens the original file as it is.
            if ( !fileName.EndsWith( Common.ResourceManager.GetString( "PDAConstructor.CaseFileMainExtension" ) ) )
            {			
                DialogResult result = MessageBox.Show( 
                    Common.ResourceManager.GetString( "DBConverter.ConvertToNewFormat.Question" ),
                    Common.ResourceManager.GetString( "Application.Name.Full" ),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question );

                if ( result == DialogResult.Yes )
                {
                    try
                    {
                        GALRALIX.Converter.Common.ConverterManager = new GALRALIX.Converter.ConverterManager( Common.Service, Common.Model, Common.ModelPool );
                        GALRALIX.Converter.Common.ConverterManager.Convert( fileName );
                        // ConvertSuccess becomes true only after Convert returns. Any exception
                        // from conversion or from opening the result sets it back to false.
                        GALRALIX.Converter.Common.ConverterManager.ConvertSuccess = true;

                        // ModelPool.Open takes the model by ref, so a local copy of Common.Model
                        // is passed.
                        Model.Data.Storage.IStorageModel convertedModel = Common.Model;
                        Common.ModelPool.Open( ref convertedModel, GALRALIX.Converter.Common.ConverterManager.FileName );
                    }
                    catch ( Exception ecxp )
                    {
                        Trace.WriteLine( " $Exception: Conversion is fault: " + ecxp.Message + Environment.NewLine + ecxp.StackTrace );                        
                        GALRALIX.Converter.Common.ConverterManager.ConvertSuccess = false;

                        MessageBox.Show( ecxp.Message, Common.ResourceManager.GetString( "Application.Name.Full" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
                    }
                }
                else
                {
                    Model.Data.Storage.IStorageModel oldModel = Common.Model;
                    Common.ModelPool.Open( ref oldModel, fileName );
                    return;
                }
            }
            else
            {
                Model.Data.Storage.IStorageModel model = Common.Model;
                FileInfo fileInfo = new FileInfo( fileName );
                // Read-only case files are refused. Their warning is shown through
                // CrossThreadOperation.Invoke on the main form.
                if ( fileInfo.IsReadOnly )
                {
                    CrossThreadOperation.Invoke( Manager.GUIFactory.MainForm, new CrossThreadOperation.Func( () =>
                    {
                        MessageBox.Show( Manager.GUIFactory.MainForm, "The case can not be opened as the file is read-only. Please remove the read-only attribute of the file.", Common.ResourceManager.GetString( "Application.ErrorOperation" ), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 );
                    } ) );
                    return;
                }
                Common.ModelPool.Open( ref model, fileName );
            }
        }

		/// <summary>
		/// Proxy for working model save
		/// </summary>
		/// <param name="file">Full filename with path to file</param>
		private void Save( object file )
		{
			// The argument is not used, because the model's Save takes no path.
			Common.Model.Save();
		}

		/// <summary>
		/// Proxy for working model save as
		/// </summary>
		/// <param name="file">Full filename with path to file</param>
		private void SaveAs( object file )
		{
			// The parameter is cast with as, so a value that is not a string arrives as null.
			Common.Model.SaveAs( file as string );
		}

		/// <summary>
		/// Proxy for working model close
		/// </summary>
		private void Close( object file )
		{
			// The null check lets this proxy run even when no model is present.
			if ( Common.Model != null )
			{
				Common.Model.Close();
			}
		}

		/// <summary>
		/// Error Event for model operations
		/// </summary>
		/// <param name="exception">ModelException object that indicates the error</param>
		private void OperationsManager_Error( ModelException exception )
		{
			// The exception's FormattedMessage is used as a resource key. When IsParametrized is
			// true, the resource text is a format string filled with Param.
			string message = Common.ResourceManager.GetString( exception.FormattedMessage );
			if( exception.IsParametrized )
			{
				message = string.Format( message, exception.Param );
			}

		    // The message box is shown through CrossThreadOperation.Invoke. conditionalSaveCancel_
		    // is set afterwards, so ConditionalSave sees the failure once its wait ends.
		    CrossThreadOperation.Invoke( Manager.GUIFactory.MainForm, new CrossThreadOperation.Func( () =>
		    {
		        MessageBox.Show( Manager.GUIFactory.MainForm, message, Common.ResourceManager.GetString( "Application.ErrorOperation" ), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 );
		    } ) );
            conditionalSaveCancel_ = true;
		}

        /// <summary>
		/// Done Event for model operations
		/// </summary>
		private void OperationsManager_Done()
		{
			// This is the only place waitEvent_ is signaled. Each Done releases one WaitOne, in
			// ConditionalSave or in Close(true).
			waitEvent_.Set();
		}
	}
}
