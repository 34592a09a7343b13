/*
 * Drives the export wizard: callers set Mode, Type, Target and Format, then Proceed starts a
 * background thread that walks the storage tree and attachments and hands each item to a single
 * static ExportEngine. Type picks the engine's strategy and CreateHashFiles rebuilds it; because
 * the engine is static, every instance and the static ExportGrid calls share and overwrite that
 * strategy. Progress, completion, abort and failure are reported through events raised on the
 * export thread. Abort sets an event that the walk polls, and a resulting exception routes the run
 * to Aborted or Failed with a rollback. A separate path writes a workspace file on an
 * operations-manager thread.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;


using System.Windows.Forms;
using System.Threading;

using GALRALIX.WizardExport;
using GALRALIX.WizardReport;
using Utils;
using Model.Data;
using ExportLibrary;
using Model.Services;
using Model.Data.Storage;   


namespace GALRALIX
{
    public class WizardExportManager
    {
        #region Delegates

        public delegate void AbortedEventHandler();
        public delegate void ExportedEventHandler();
        /// <summary>
        /// maxValue is the total step count; Export raises it with GetItemsCount, and the engine
        /// can raise it again through ProgressMaxValueChanged.
        /// </summary>
        public delegate void ExportingEventHandler(int maxValue);
        /// <summary>
        /// Export passes false here together with the exception message.
        /// </summary>
        public delegate void FailedEventHandler(bool result, string text);
        public delegate void ModeChangedEventHandler(ExportMode Mode);
        /// <summary>
        /// During the tree walk message is null for every type except Simple, so handlers must
        /// accept null.
        /// </summary>
        public delegate void ProgressEventHandler(int value, string message);
        public delegate void TargetChangedEventHandler(string Target);
        public delegate void TypeChangedEventHandler(ExportType Type);

        #endregion

        #region Events

        public event ProgressEventHandler Progress;
        public event AbortedEventHandler Aborted;
        public event ExportingEventHandler Exporting;
        public event ExportedEventHandler Exported;
        public event FailedEventHandler Failed;
        public event TargetChangedEventHandler TargetChanged;
        public event ModeChangedEventHandler ModeChanged;
        public event TypeChangedEventHandler TypeChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Set by Proceed and cleared only by OnExported and Clean, so it stays true after an
        /// aborted or failed run until the next ShowDialog.
        /// </summary>
        private bool messagelock_;
        private ExportMode mode_;
        private ExportType type_;
        private Thread export_;
        /// <summary>
        /// Next step number, advanced once per tree child and per attachment; reset in Export after
        /// Exporting is raised.
        /// </summary>
        private int progressValue_;
        /// <summary>
        /// Created anew by each Export run and held around every leaf and attachment write; null
        /// before a run and after Clean.
        /// </summary>
        private System.Threading.Mutex mutex_;
        private IStorageModel model_;
        private string target_ = string.Empty;
        /// <summary>
        /// Passed with Target to the engine's Initilize at the start of each run.
        /// </summary>
        private int formatID_ = 1;
        /// <summary>
        /// Manual-reset, so once Abort sets it every poll sees it until the next Export resets it.
        /// </summary>
        private ManualResetEvent abortEvent_ = new ManualResetEvent(false);
        /// <summary>
        /// One dialog instance is reused by ExportToLink2, so its settings and last file name carry
        /// over between calls.
        /// </summary>
        private SaveFileDialog fileDialog_ = new SaveFileDialog();

        #endregion

        #region Properties

        public bool MessageLock
        {
            get
            {
                return messagelock_;
            }
        }

        public ExportMode Mode
        {
            get
            {
                return mode_;
            }
            set
            {
                mode_ = value;
                OnModeChanged(mode_);
            }
        }

        public ExportType Type
        {
            get
            {
                return type_;
            }
            set
            {
                // Rebuilds the strategy on every assignment, even with the same value, which is
                // how CreateHashFiles reapplies its flag.
                type_ = value;
                switch (type_)
                {
                    case ExportType.Archive:
                        exportEngine_.SetStrategy(new ArchiveExportStrategy(exportEngine_, createHashFiles_));
                        break;
                    case ExportType.Simple:
                        exportEngine_.SetStrategy(new SimpleExportStrategy(createHashFiles_));
                        break;
                    default:
                        // Undefined or any other value leaves the engine with no strategy.
                        exportEngine_.SetStrategy(null);
                        break;
                }
                OnTypeChanged(type_);
            }
        }

        public string Target
        {
            get
            {
                return target_;
            }
            set
            {
                target_ = value;
                OnTargetChanged(target_);
            }
        }

        public int Format
        {
            get
            {
                return formatID_;
            }
            set
            {
                formatID_ = value;
            }
        }

        /// <summary>
        /// Returns the mutex of the current run; it is null until the export thread creates it in
        /// Export and after Clean.
        /// </summary>
        public System.Threading.Mutex Mutex
        {
            get
            {
                return mutex_;
            }
        }

        #endregion

       private bool createHashFiles_ = true;
        public bool CreateHashFiles
        {
            get
            {
                return createHashFiles_;
            }
            set
            {
                if (value != createHashFiles_)
                {
                    createHashFiles_ = value;
                    
                    // Reassigning Type recreates the strategy with the new hash setting; it also
                    // raises TypeChanged with the unchanged type.
                    Type = type_;
                }
            }
        }
		public WizardExportManager()
		{
			// Starts from the same reset state that ShowDialog restores.
			Clean();
		}
        
        #region Events Handling

		/// <summary>
		/// Export calls this at the start of each run; UnhookFromExportEngine is called from its
		/// catch block.
		/// </summary>
		private void HookToExportEngine()
		{
			exportEngine_.ProgressChanged+=new ExportEngine.ProgressChangedEventHandler(ExportEngine_ProgressChanged);
          	exportEngine_.ProgressMaxValueChanged+=new ExportEngine.ProgressMaxValueChangedEventHandler(ExportEngine_ProgressMaxValueChanged);
		}

        private void UnhookFromExportEngine()
		{
            exportEngine_.ProgressMaxValueChanged-=new ExportEngine.ProgressMaxValueChangedEventHandler(ExportEngine_ProgressMaxValueChanged);
			exportEngine_.ProgressChanged-=new ExportEngine.ProgressChangedEventHandler(ExportEngine_ProgressChanged);
		}

        protected virtual void OnAborted()
        {
            if (Aborted != null)
            {
                Aborted();
            }
        }

        protected virtual void OnProgress(int value, string message)
        {
            if (Progress != null)
            {
                Progress(value, message);
            }
        }

        protected virtual void OnExporting(int maxValue)
        {
            if (Exporting != null)
            {
                Exporting(maxValue);
            }
        }

        /// <summary>
        /// Besides raising Exported, clears the lock and sets type_ to Undefined directly,
        /// bypassing the Type setter, so no TypeChanged is raised and the engine keeps the strategy
        /// Export last set.
        /// </summary>
        public virtual void OnExported()
        {
            if (Exported != null)
            {
                Exported();
            }
            messagelock_ = false;
            type_ = ExportType.Undefined;
        }

        public virtual void OnFailed(bool result, string text)
        {
            if (Failed != null)
            {
                Failed(result, text);
            }
        }

        protected virtual void OnTargetChanged(string Target)
        {
            if (TargetChanged != null)
            {
                TargetChanged(Target);
            }
        }

        protected virtual void OnModeChanged(ExportMode Mode)
        {
            if (ModeChanged != null)
            {
                ModeChanged(Mode);
            }
        }

        protected virtual void OnTypeChanged(ExportType Type)
        {
            if (TypeChanged != null)
            {
                TypeChanged(Type);
            }
        }

        #endregion

        #region Export Methods

        /// <summary>
        /// The lock is set before the thread starts, so MessageLock is already true when Proceed
        /// returns; Mode, Type and Target are read later by the thread running Export.
        /// </summary>
        public void Proceed(IStorageModel model)
        {
            model_ = model;
            messagelock_ = true;
            export_ = new Thread(new ThreadStart(this.Export));
            export_.Priority = ThreadPriority.AboveNormal;
            export_.Start();
        }

        /// <summary>
        /// Turns a pending abort into an exception so Export's catch block raises Aborted and rolls
        /// back.
        /// </summary>
        public void CheckAbort()
        {
            if (IsAborted())
            {
                throw new Exception(Common.ResourceManager.GetString("Wizard.Message.AbortedByUser"));
            }
        }

        /// <summary>
        /// Only signals; the export thread notices at its next poll, so Aborted is raised later on
        /// that thread.
        /// </summary>
        public void Abort()
        {
            abortEvent_.Set();
        }

        public void ShowDialog(Form parentForm)
        {
            // State is reset before the modal form opens; the form is disposed once it closes.
            Clean();
            Form exportForm = Manager.GUIFactory.CreateExportForm();
            exportForm.ShowDialog(parentForm);
            exportForm.Dispose();
        }

        /// <summary>
        /// Writes every model attachment into a new uniquely named Attachments directory under
        /// path, plus a property file for each attachment that has grid values.
        /// </summary>
        private void ExportAttachments(string path)
        {
            ArrayList fileNames = new ArrayList();
            string fileDirName = DSUtils.CreateUniqueDirName("Attachments", path);
            fileDirName = exportEngine_.CorrectName( fileNames, fileDirName);
            string newPath = path+Path.DirectorySeparatorChar+fileDirName;
            exportEngine_.PrepareExport( newPath );

            foreach (Attachment attach in Common.Model.Components.Attachments)
            {
                // Returns quietly; the CheckAbort that Export runs after this call raises the
                // abort.
                if (IsAborted())
                {
                    return;
                }
                
                // Post-increment: the first item reports the current value, then the counter
                // advances.
                if (type_ == ExportType.Simple)
                    OnProgress(progressValue_++, "Exporting and saving...");
                else
                    OnProgress(progressValue_++, null);


                string fileName = DSUtils.CreateUniqueFileName(attach.FileName, newPath, "", false);

                // Each attachment and its property file are written while the run's mutex is held.
                mutex_.WaitOne();
                ReportAttachment attachReport = new ReportAttachment(attach);
                exportEngine_.ExportAttachment(attachReport, newPath, fileName);
                if (attachReport.AttachmentGridValue != null)
                {
                    ReportProperties rep = new ReportProperties();
                    rep.Rows = attachReport.AttachmentGridValue.Rows;
                    // The property file is named after the attachment's file name without
                    // extension, e.g. report.pdf gives report.
                    exportEngine_.ExportProperty(rep, newPath, Path.GetFileNameWithoutExtension(fileName));
                }
                mutex_.ReleaseMutex();
            }
        }

        /// <summary>
        /// Recurses through the report tree: folder, virtual-folder and image children become
        /// subdirectories that are walked before their own properties are written, while any other
        /// child is written as an item directly into path.
        /// </summary>
        private void ExportNode(ReportTreeNode node, string path)
		{
			if(IsAborted())
			{
				return;
			}

			// One list serves all siblings at this level and is passed to CorrectName with each
			// directory name.
			ArrayList fileNames = new ArrayList();
			foreach( ReportTreeNode zNode in node.Nodes )
			{
                if (type_ == ExportType.Simple)
                    OnProgress(progressValue_++, "Exporting and saving...");
                else
                    OnProgress(progressValue_++, null);

                string fileDirName = DSUtils.CreateUniqueDirName(zNode.TreeItem, path);
				fileDirName = exportEngine_.CorrectName(fileNames, fileDirName);
			
                string fileName = DSUtils.CreateUniqueFileName(zNode.Title, path, "", false);

                string newPath=path+Path.DirectorySeparatorChar+fileDirName;
				if(zNode.Meaning == Meaning.VirtualFolder || zNode.Meaning == Meaning.PhisicalFolder || zNode.Meaning == Meaning.Image)
				{
					exportEngine_.PrepareExport(newPath);
					this.ExportNode( zNode, newPath );
					if(zNode.Property != null)
					{
                        // GetDirectoryName of newPath is path, so a folder's properties land
                        // beside its directory and take the directory's name.
                        string LinkPath = Path.GetDirectoryName(newPath);
                        exportEngine_.ExportProperty(zNode.Property, LinkPath, Path.GetFileNameWithoutExtension(fileDirName));

					}
				}
				else
				{
					// Leaf writes hold the mutex; folder recursion does not, so the lock is never
					// held across a recursive call.
					mutex_.WaitOne();

					exportEngine_.ExportTreeNode(zNode, path);
					
					if(zNode.Property != null)
					{
						exportEngine_.ExportProperty(zNode.Property, path, Path.GetFileNameWithoutExtension(fileName));
					}
					mutex_.ReleaseMutex();
				}
			}

		}

        /// <summary>
        /// Total step count: tree items under Common.Model.Root plus attachments, in every mode. A
        /// root folder with two files and a subfolder holding one file counts 1+1+1+(1+1)=5; three
        /// attachments make 8.
        /// </summary>
        private int GetItemsCount()
        {
            int res = GetItemsCount(Common.Model.Root);
            res += Common.Model.Components.Attachments.Count;
            return res;
        }


        private int GetItemsCount(TreeItem root)
        {
            if ( root == null )
            {
                return 0;
            }
            // Each node counts itself; only folders, virtual folders and images add their
            // children.
            int count = 1;
            if (root.Meaning == Meaning.PhisicalFolder || root.Meaning == Meaning.VirtualFolder || root.Meaning == Meaning.Image)
            {
                foreach (TreeItem zNode in root)
                {
                    count += GetItemsCount(zNode);
                }
            }

            return count;

        }

		/// <summary>
		/// Exports the report.
		/// </summary>
		private void Export()
		{
			// A fresh mutex and a cleared abort event per run, so an Abort that arrives before
			// this point is discarded.
			mutex_= new System.Threading.Mutex(false);
			abortEvent_.Reset();
	
			// Exporting is raised before progressValue_ is reset to zero.
			OnExporting(GetItemsCount());
			progressValue_ = 0;

			try
			{
				HookToExportEngine();
				exportEngine_.Initilize(target_, formatID_);
                OnProgress(0, "Preparing of files list...");

                Common.WizardReportManager = new WizardReportManager();

                ReportTreeNode root = Common.WizardReportManager.GetStorageRootNode(model_, (ExportMode.Selected == mode_), true, null);
				ExportNode( root, target_ );
				// ExportNode returns quietly on abort, so this check is what ends the run.
				CheckAbort();

                // Attachments are exported only in All mode.
                if (ExportMode.All == mode_)
                {
                    ExportAttachments(target_);
                    CheckAbort();
                }
				OnProgress(0, "Exporting and saving...");
				exportEngine_.CompleteOperation();
				CheckAbort();
                // After completion the shared engine is set back to a simple strategy using the
                // current hash setting.
                exportEngine_.SetStrategy(new SimpleExportStrategy(CreateHashFiles));
				OnExported();
				
			}
			catch( Exception ex )
			{
				// An abort surfaces as an exception, so the abort event decides between Aborted
				// and Failed; in both cases the engine rolls back, finalizes and is unhooked.
				if(IsAborted())
				{
					Trace.WriteLine("Thread aborted : " + ex.Message);
					OnAborted();
				}
				else
				{
					Trace.WriteLine("Export failed: "+ex.Message);
					OnFailed(false, ex.Message);
				}
				exportEngine_.RollbackOperation();
				exportEngine_.Finalize();
				UnhookFromExportEngine();
			}
		}

        #endregion

        #region Helper Syncronization

        /// <summary>
        /// Zero-timeout wait: polls the event without blocking.
        /// </summary>
        private bool IsAborted()
		{
			return abortEvent_.WaitOne(0, false);
		}


		/// <summary>
		/// Clean
		/// </summary>
		private void Clean()
		{
			messagelock_ = false;
			mode_ = ExportMode.Undefined;
			target_ = string.Empty;
			export_ = null;
			progressValue_ = 0;
			mutex_ = null;
		}

        #endregion

        #region ExportEngineEvent Handlers

        private void ExportEngine_ProgressChanged(int value, string message)
        {
            OnProgress(value, message);
        }

        private void ExportEngine_ProgressMaxValueChanged(int value)
        {
            OnExporting(value);
        }

        #endregion
       
        #region Static Part

        #region Static Export Engine

        /// <summary>
        /// Static, so all instances and the static export methods share it and its current
        /// strategy.
        /// </summary>
        static ExportEngine exportEngine_= new ExportEngine();

        #endregion

        #region Static.Exporting

		/// <summary>
		/// Exports the grid.
		/// </summary>
		/// <param name="grid">The grid.</param>
		/// <param name="path">The path.</param>
		/// <param name="filename">The filename.</param>
		public static void ExportGrid(ReportTableNode grid, string path, string filename)
		{
            // Replaces the shared strategy with one that writes no hash files, whatever a wizard
            // run last set.
            exportEngine_.SetStrategy(new SimpleExportStrategy(false));
			exportEngine_.ExportGrid(grid, path, filename);
		}

		/// <summary>
		/// Exports the grid.
		/// </summary>
		/// <param name="grid">The grid.</param>
		/// <param name="path">The path.</param>
		/// <param name="filename">The filename.</param>
		public static void ExportGrid(Table grid, string path, string filename)
		{
            exportEngine_.SetStrategy(new SimpleExportStrategy(false));
			// The grid is copied with its columns and rows; a bare node would write an empty file.
			exportEngine_.ExportGrid(
				ExportCallback.ConvertToReportGrid(grid), 
				path, filename);
		}

		/// <summary>
		/// Exports the value.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="path">The path.</param>
		/// <param name="fileName">The filename.</param>
		public static void ExportValue(Stream stream, string path, string fileName)
		{
			// fs is Stream.Null except while the data file is open, so the Close in finally only
			// closes a real stream if the copy fails midway.
			Stream fs = Stream.Null;
			try
			{
				fs = new FileStream(path+Path.DirectorySeparatorChar+fileName, FileMode.Create, FileAccess.Write);
				Utils.Utils.Copy(stream, fs);
				fs.Close();
				fs = Stream.Null;

                // A hash of the written file is always saved as XML beside it, e.g. data.bin gives
                // data.bin.hash; the CreateHashFiles setting is not consulted.
                Hashes hash = Utils.Utils.getHashes(path + Path.DirectorySeparatorChar + fileName, false);
                FileStream hashfs = new FileStream(path + Path.DirectorySeparatorChar + fileName + ".hash", FileMode.Create, FileAccess.Write);
                System.Xml.Serialization.XmlSerializer xs = new XmlSerializer(typeof(Hashes));
                xs.Serialize(hashfs, hash);
                hashfs.Close();
			}
			finally
			{
				fs.Close();
			}
		}

        #endregion
        #endregion

       
        #region LINK2 Integration
        /// <summary>
        /// Asks for a workspace file on the UI thread, deletes any existing file of that name, then
        /// hands the work to the operations manager and shows a waiting form modally over the main
        /// window.
        /// </summary>
        public void ExportToLink2(TreeItem rootNode)
        {
            Trace.WriteLine("ExportToLink2::[BEGIN]");

            try
            {
                DialogResult result = System.Windows.Forms.DialogResult.Cancel;

                fileDialog_.Filter = "Link2 workspaces (*.ws)|*.ws";
                fileDialog_.InitialDirectory = Common.Options.Cases.Path;
                
                // The service extension has its leading dots trimmed, as DefaultExt takes the
                // extension without a period.
                fileDialog_.DefaultExt = Common.ResourceManager.ServiceToExtension(ServiceEnum.Link2).TrimStart(new char[] { '.' });
                fileDialog_.Title = "New Workspace...";
                result = fileDialog_.ShowDialog();

                if (result == DialogResult.OK)
                {
                    string workspaceFileName = fileDialog_.FileName;
                    if (File.Exists(workspaceFileName))
                        FileSystemUtils.ForceDeleteFile(workspaceFileName);

                    // The order is fixed: the thread function reads the root node at index 0 and
                    // the file name at index 1.
                    List<object> threadParameters = new List<object>();
                    threadParameters.Add(rootNode);
                    threadParameters.Add(workspaceFileName);


                    GALRALIX.GUI.MWF.WaitingForm wait = new GALRALIX.GUI.MWF.WaitingForm();
                    // ThreadFunc and Parameter are set before the waiting form opens.
                    Common.Model.Services.OperationsManager.ThreadFunc = new OperationsManager.ParametrizedThreadStart(this.ExportToLink2TheadFunction);
                    Common.Model.Services.OperationsManager.Parameter = threadParameters;
                    wait.ShowDialog(Manager.GUIFactory.MainForm);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Manager.GUIFactory.MainForm, ex.Message, Common.ResourceManager.GetString("Application.Name.Full"), MessageBoxButtons.OK);
                Trace.WriteLine(ex.Message, "Message");
                Trace.WriteLine(ex.StackTrace, "StackTrace");
            }
            Trace.WriteLine("ExportToLink2::[END]");
        }
        /// <summary>
        /// Builds the workspace from the root node and closes it, then opens the file only when the
        /// registry key holds a Path value; otherwise the UI thread is asked to show a
        /// not-installed message.
        /// </summary>
        public void ExportToLink2TheadFunction(object threadParameters)
        {
            Trace.WriteLine("ExportToLink2TheadFunction::[BEGIN]");
            try
            {
                List<object> _threadParameters = threadParameters as List<object>;
                TreeItem _rootNode = (TreeItem)_threadParameters[0];
                string _workspaceFileName = (string)_threadParameters[1];

                Link2.MVC.MVC_IModelStub iModelStub = new Link2.MVC.MVC_IModelStub();
                Link2.MVC.MVC_Model model = new Link2.MVC.MVC_Model(iModelStub);
                model.CreateWorkspace(_workspaceFileName);
                model.ReadDataFromRootNode(Common.Model, _rootNode, Common.Model.GetPath());
                model.CloseWorkspace();

                // Opened read-only under HKLM; a missing key yields null, which the next check
                // handles.
                Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Zenvador Corporation\\Link2", Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.ExecuteKey);
                if ((registryKey != null) && (registryKey.GetValue("Path") != null))
                {
                    GALRALIX.Logic.FileProcess.OpenFile(_workspaceFileName);
                }
                else
                {
                    // The message box is marshalled to the main form's thread.
                    CrossThreadOperation.Invoke(Manager.GUIFactory.MainForm, delegate() { MessageBox.Show(Manager.GUIFactory.MainForm, Common.ResourceManager.GetString("WizardExport.Link2NotInstalled.Text"), Common.ResourceManager.GetString("Application.Name.Full"), MessageBoxButtons.OK); });
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(Manager.GUIFactory.MainForm, ex.Message, Common.ResourceManager.GetString("Application.Name.Full"), MessageBoxButtons.OK);
                Trace.WriteLine(ex.Message, "Message");
                Trace.WriteLine(ex.StackTrace, "StackTrace");
            }
            Trace.WriteLine("ExportToLink2TheadFunction::[END]");
        }
        #endregion
    }
}
