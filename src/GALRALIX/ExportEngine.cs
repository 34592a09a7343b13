/*
 * Wraps a swappable export strategy: a caller sets an ExportStrategy once, and the grid, value,
 * tree-node, property, attachment and name-correction exports are passed to it unchanged. Setup
 * (Init, PrepareExport) and ending calls (Finish, CompleteOperation, RollbackOperation) go through
 * the same field. The engine enforces no call order, so the strategy receives calls exactly as the
 * caller makes them. Two progress events let a view track export progress, which is raised through
 * the public On* methods.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Model;
using Model.Data;
using ExportLibrary;
using System.Collections;

namespace GALRALIX
{
    public class ExportEngine
    {
        #region Constructors & Destructors

        public ExportEngine()
        {
        }

        #endregion

        #region Variables

        /// <summary>
        /// Null until SetStrategy is called; every forwarding method dereferences it, so calling
        /// any of them first throws NullReferenceException.
        /// </summary>
        private ExportStrategy exportStrategy_;

        #endregion

        #region Public methods

        /// <summary>
        /// Replaces the strategy for all later calls; nothing is reset or finished on the previous
        /// one.
        /// </summary>
        public void SetStrategy(ExportStrategy exportStrategy)
        {
            exportStrategy_ = exportStrategy;
        }

        public void ExportGrid(ExportLibrary.ReportTableNode grid, string path, string filename)
        {
            exportStrategy_.ExportGrid(grid, path, filename);
        }
        public void ExportValue(AbstractItemModel value, string path, string fileName)
        {
            exportStrategy_.ExportValue(value, path, fileName);
        }

        public void ExportTreeNode(ReportTreeNode node, string path)
        {
            exportStrategy_.ExportTreeNode(node, path);
        }

        public void ExportProperty(ReportProperties properties, string path, string propertyName)
        {
            // A null property set is skipped here and never reaches the strategy; the other export
            // methods pass null arguments through unchecked.
            if (properties == null)
            {
                return;
            }
            exportStrategy_.ExportProperty(properties, path, propertyName);
        }

        public void ExportAttachment(ReportAttachment attachment, string path, string fileName)
        {
            exportStrategy_.ExportAttachment(attachment, path, fileName);
        }

        public string CorrectName(ArrayList nodeNameList, string nodeName)
        {
            return exportStrategy_.CorrectName(nodeNameList, nodeName);
        }

        #endregion
        #region Initialization

        public void Initilize(string path, int formatID)
        {
            exportStrategy_.Init(path, formatID);
        }

        public void PrepareExport(string path)
        {
            exportStrategy_.PrepareExport(path);
        }
        public delegate void ProgressChangedEventHandler(int value, string message);
        public delegate void ProgressMaxValueChangedEventHandler(int value);

        public event ProgressChangedEventHandler ProgressChanged;

        public event ProgressMaxValueChangedEventHandler ProgressMaxValueChanged;


        /// <summary>
        /// Forwards to the strategy's Finish; it is an ordinary public method and must be called
        /// explicitly.
        /// </summary>
        public void Finalize()
        {
            exportStrategy_.Finish();
        }

        public void CompleteOperation()
        {
            exportStrategy_.CompleteOperation();
        }

        public void RollbackOperation()
        {
            exportStrategy_.RollbackOperation();
        }
        #endregion

        /// <summary>
        /// Public so export code outside the engine can report the total step count; with no
        /// subscribers the call does nothing.
        /// </summary>
        public void OnProgressMaxValueChanged(int value)
        {
            if (this.ProgressMaxValueChanged != null)
            {
                ProgressMaxValueChanged(value);
            }
        }

        /// <summary>
        /// Same null-subscriber guard as the max-value raiser: nothing happens when no handler is
        /// attached.
        /// </summary>
        public void OnProgressChanged(int value, string message)
        {
            if (this.ProgressChanged != null)
            {
                this.ProgressChanged(value, message);
            }
        }
    }
}
