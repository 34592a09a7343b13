/*
 * Holds the application's current selection (tree node, value, data range, property, bookmark and
 * attachment) and raises an event for each change so that views can stay in step. Setting
 * SelectedNode clears the data range and, between RepaintBegin and RepaintEnd, derives
 * SelectedValue from the node's Meaning. Setting SelectedValue closes the hex/text view stream
 * before the change and reloads it afterwards for binary data types. On every model switch,
 * handlers for database closing, bookmark deletion and node deletion are attached again, so the
 * selection is cleared or moved when its target disappears. It also creates a numbered default
 * case file and exports tables or binary values through save dialogs and WizardExportManager.
 */
using GALRALIX.GUI.Interfaces;
using GALRALIX.GUI.MWF;
using SessionsWrapper;
using Model.Data;
using Model.Data.Storage;
using Model.Data.Utils;
using Model.Utils;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RennoVia.Controls;
using WeifenLuo.WinFormsUI.Docking;
using System.Collections;
using ExportLibrary;

namespace GALRALIX
{
	public class Manager
	{
		/// <summary>
		/// Starts as Selection.Empty, not null. The node and value setters reset it to Empty, so
		/// any data range is dropped whenever the selection moves.
		/// </summary>
		private Model.Data.Selection selection_ = Model.Data.Selection.Empty;

		private TreeItem selectedNode;

		private AbstractItemModel selectedValue;

		private PropertyCell selectedProperty;

		private bool defaultConfiguration = true;

		private bool searchGrid = false;

		private DockPanel dockPanel;

		private ImageList stateImageList;

		private bool currentFile = false;

		private Bookmark selectedBookmark;

		private Attachment selectedAttachment;

		/// <summary>
		/// Encoding name passed to the hex/text view on each binary load. UpdateHexTextViewManager
		/// also adds its full name to the offered encodings when it is missing.
		/// </summary>
		private string curEncoding = "ASCII";

		/// <summary>
		/// Wraps the stream of the current Binary or Cell value. It is replaced on each
		/// UpdateHexTextViewManager call.
		/// </summary>
		private BinaryStream binaryStream;

    public bool DeviceInSorter = false;

		private static GALRALIX.GUI.MWF.GUIFactory guiFactory;

		/// <summary>
		/// GuiConstructor object
		/// </summary>
		private GuiConstructor guiConstructor;

    /// <summary>
    /// Lazily caches GUIFactory.Instance on first access. The field is static, so every Manager
    /// shares it.
    /// </summary>
    public static GALRALIX.GUI.MWF.GUIFactory GUIFactory
    {
      get
      {
        if (guiFactory == null)
          guiFactory = GALRALIX.GUI.MWF.GUIFactory.Instance;
        return guiFactory;
      }
    }

    private static GALRALIX.GUI.Interfaces.IMainApp mainApp;

    /// <summary>
    /// Static and null until something assigns it. Nothing in this class sets it.
    /// </summary>
    public static GALRALIX.GUI.Interfaces.IMainApp MainApp
    {
      get { return mainApp; }
      set { mainApp = value; }
    }

		private AbstractItemModel sorterSelectedValue;

		/// <summary>
		/// Gui Constructor
		/// </summary>
		public GuiConstructor GuiConstructor
		{
			get
			{
				return this.guiConstructor;
			}
			set
			{
				this.guiConstructor = value;
			}
		}

		public bool CurrentFile
		{
			get { return this.currentFile; }
			set { this.currentFile = value; }
		}

		public bool DefaultConfiguration
		{
			get { return this.defaultConfiguration; }
			set { this.defaultConfiguration = value; }
		}

		public ImageList StateImageList
		{
			get { return this.stateImageList; }
			set { this.stateImageList = value; }
		}

		public DockPanel DockPanel
		{
			get { return this.dockPanel; }
			set { this.dockPanel = value; }
		}

		public bool SearchGrid
		{
			get { return this.searchGrid; }
			set { this.searchGrid = value; }
		}

		public TreeItem SelectedNode
		{
			get { return this.selectedNode; }
			// Returns early only when both the old and new node are null. Assigning the same
			// non-null node again still clears the data range and raises every event.
			set
			{
				if (this.selectedNode == null && value == null)
					return;

				this.selectedNode = value;
				this.SelectedData = Model.Data.Selection.Empty;
				
				this.OnRepaintBegin();
				this.OnSelectedNodeChanged();
				this.OnRepaintEnd();
			}
		}

    public AbstractItemModel SorterSelectedValue
    {
      get { return this.sorterSelectedValue; }
      set { this.sorterSelectedValue = value; }
    }

		public AbstractItemModel SelectedValue
		{
			get { return this.selectedValue; }
			// SelectedData is cleared before the null check, so assigning null over null still
			// raises SelectedDataChanged. When called from OnSelectedNodeChanged, this runs inside
			// the node setter's repaint bracket, so RepaintBegin and RepaintEnd nest.
			set
			{
				this.SelectedData = Model.Data.Selection.Empty;

				if (this.selectedValue == null && value == null)
					return;

				// Runs while the old value is still stored, so the view's stream is closed before
				// the field points elsewhere.
				this.OnSelectedValueChanging();

				this.selectedValue = value;

				this.OnRepaintBegin();
				this.OnSelectedValueChanged();
				this.OnRepaintEnd();
			}
		}

		public PropertyCell SelectedProperty
		{
			get { return this.selectedProperty; }
			set
			{
				this.selectedProperty = value;
				this.OnSelectedPropertyChanged();
			}
		}

		/// <summary>
		/// Converts the control's range into a model Selection and assigns it through the property,
		/// so SelectedDataChanged fires.
		/// </summary>
		public void SelectionDataChanged(RennoVia.Controls.Selection selection)
		{
			Model.Data.Selection sel = new Model.Data.Selection(selection.Start, selection.End);
			SelectedData = sel;
		}

		public Model.Data.Selection SelectedData
		{
			get { return this.selection_; }
			// Raises SelectedDataChanged on every assignment, even when the value is unchanged.
			set
			{
				this.selection_ = value;
				this.OnSelectedDataChanged();
			}
		}

		public Bookmark SelectedBookmark
		{
			get { return this.selectedBookmark; }
			set
			{
				this.selectedBookmark = value;
				this.OnSelectedBookmarkChanged();
			}
		}

		public Attachment SelectedAttachment
		{
			get { return this.selectedAttachment; }
			set
			{
				this.selectedAttachment = value;
				this.OnSelectedAttachmentChanged();
			}
		}

		public string CurrentEncoding
		{
			get { return this.curEncoding; }
			set { this.curEncoding = value; }
		}

		private bool createDefaultCase;

		public bool CreateDefaultCase
		{
			get { return this.createDefaultCase; }
			set { this.createDefaultCase = value; }
		}

		private bool callSaveAs;

		public bool CallSaveAs
		{
			get { return callSaveAs; }
			set { callSaveAs = value; }
		}

		private bool showWelcome = true;

		public bool ShowWelcome
		{
			get { return this.showWelcome; }
			set { this.showWelcome = value; }
		}

		/// <summary>
		/// Only subscribes to model switches. The model's own events are not observed until the
		/// first switch calls HookToModel.
		/// </summary>
		public Manager()
		{
			Common.ModelPool.ModelSwitched += new ModelPool.ModelSwitchedEventHandler(Common_ModelSwitched);
		}

		private void Common_ModelSwitched(IStorageModel model)
		{
			this.HookToModel();
		}

		/// <summary>
		/// Each handler is removed before it is added, so repeated switches to the same model do
		/// not stack duplicate subscriptions. Removing a handler that is not attached has no effect
		/// on a C# event.
		/// </summary>
		private void HookToModel()
		{
			Common.Model.DatabaseClosing -= new IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosing);
			Common.Model.Components.Bookmarks.BookmarkDeleted -= new Model.Data.Components.BookmarksComponent.BookmarkEventHandler(View_BookmarkDeleted);
			Common.Model.NodeDeleting -= new IStorageModel.NodeDeletedEventHandler(Data_NodeDeleting);
			Common.Model.DatabaseClosing += new IStorageModel.DatabaseCloseEventHandler(Model_DatabaseClosing);
			Common.Model.Components.Bookmarks.BookmarkDeleted += new Model.Data.Components.BookmarksComponent.BookmarkEventHandler(View_BookmarkDeleted);
			Common.Model.NodeDeleting += new IStorageModel.NodeDeletedEventHandler(Data_NodeDeleting);
		}

		#region Events.

		#region Public events.

		public event System.EventHandler RepaintBegin;

		public event System.EventHandler RepaintEnd;

		public event MessageEventHandler StatusBarMessage;

		public event System.EventHandler SelectedProperyChanged;

		public event System.EventHandler SelectedNodeChanged;

		/// <summary>
		/// Handlers receive the negation of what OnSelectedNodeSetToNull is given.
		/// OnSelectedNodeChanged passes false, so subscribers see true.
		/// </summary>
		public delegate void SelectedNodeSetToNullEventHandler(bool value);

		public event SelectedNodeSetToNullEventHandler SelectedNodeSetToNull;
		
		public event System.EventHandler SelectedValueChanging;

		public event System.EventHandler SelectedValueChanged;

		public event System.EventHandler SelectedDataChanged;

		public event System.EventHandler SelectedBookmarkChanged;

		public event System.EventHandler SelectedAttachmentChanged;

		public event System.EventHandler SettingsChanged;

		public event System.EventHandler ActiveViewChanged;



		public event CheckChangedDelegate NodeCheckChanged;

		public event RowCheckChangedDelegate RowCheckChanged;

		public event GuiEventHandler GoTo;

		public event GuiEventHandler SelectAll;

		public event GuiEventHandler Copy;

		public event GuiEventHandler HideBookmarkButtons;

		public event GuiEventHandler FillSorter;
		

		public event ShowPropertiesHandler ShowProperties;

		public event ShowPropertiesHandlerAdditional ShowPropertiesEx;

		public event DockPanelTabChangedHandler DockPanelTabChanged;

		public event System.EventHandler FocusViewContainer;

		public delegate void DockPanelTabChangedHandler(int index);

		public event GridCellFocusCengedDelegate GridCellFocusChanged;

		#region OnEvents.

		private void OnSelectedPropertyChanged()
		{
			if (this.SelectedProperyChanged != null)
				this.SelectedProperyChanged(this, new System.EventArgs());
		}

		public void OnGridCellFocusChanged(int col, int row)
		{
			if (this.GridCellFocusChanged != null)
				this.GridCellFocusChanged(col, row);
		}

		public void OnRepaintBegin()
		{
			if (this.RepaintBegin != null)
				this.RepaintBegin(this, new System.EventArgs());
		}

		public void OnRepaintEnd()
		{
			if (this.RepaintEnd != null)
				this.RepaintEnd(this, new System.EventArgs());
		}

		public void OnGoTo()
		{
			if (this.GoTo != null)
				this.GoTo();
		}

		public void OnSelectAll()
		{
			if (this.SelectAll != null)
				this.SelectAll();
		}

		public void OnCopy()
		{
			if (this.Copy != null)
				this.Copy();
		}

		public void OnStatusBarMessage(string message)
		{
			if (this.StatusBarMessage != null)
				this.StatusBarMessage(message);
		}

		public void OnSelectedDataChanged()
		{
			if (this.SelectedDataChanged != null)
				this.SelectedDataChanged(this, new System.EventArgs());
		}

		public void OnHideBookmarksButtons()
		{
			if (this.HideBookmarkButtons != null)
				this.HideBookmarkButtons();
		}

		/// <summary>
		/// Raises SelectedNodeChanged with a null sender, then picks a value. Directory and
		/// Container give null; Table gives its first cell; any other meaning makes the node its
		/// own value. A null node raises SelectedNodeSetToNull instead and leaves SelectedValue
		/// untouched.
		/// </summary>
		private void OnSelectedNodeChanged()
		{
			if (this.SelectedNodeChanged != null)
				this.SelectedNodeChanged(null, EventArgs.Empty);

			// Setting SelectedValue.
			if (this.SelectedNode != null)
			{
				if (this.SelectedNode.Meaning == Meaning.Directory || this.SelectedNode.Meaning == Meaning.Container)
				{
					this.SelectedValue = null;
				}
				else if (this.SelectedNode.Meaning == Meaning.Table)
				{
					Table table = this.SelectedNode as Table;
					// The header must have columns and the table must have rows. The nested loops
					// stop at the first cell found, skipping rows that have no cells. If no row
					// has a cell, SelectedValue keeps its previous value.
					if (table.Header.SubItemsCount > 0 && table.SubItemsCount > 0)
					{
						bool fl = false;
						foreach (Row row in table)
						{
							foreach (Cell cell in row)
							{
								this.SelectedValue = cell;
								fl = true;
								break;
							}
							if (fl)
								break;
						}
					}
					else
					{
						this.SelectedValue = null;
						return;
					}
				}
				else
				{
					this.SelectedValue = this.SelectedNode;
					return;
				}
			}
			else
			{
				this.OnSelectedNodeSetToNull(false);
			}
		}

		public void OnSelectedNodeSetToNull(bool value)
		{
			if (SelectedNodeSetToNull != null)
				SelectedNodeSetToNull(!value);
		}

		/// <summary>
		/// The hex view is reloaded only when SelectedValueChanged has subscribers. It is reloaded
		/// before they run, so handlers see the new content loaded.
		/// </summary>
		private void OnSelectedValueChanged()
		{
			if (this.SelectedValueChanged != null)
			{
				if (this.SelectedValue != null && ModelUtils.IsBinaryType(this.SelectedValue.DataType))
				{
					this.UpdateHexTextViewManager();
				}
				this.SelectedValueChanged(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// As with the changed event, the stream is closed only when SelectedValueChanging has at
		/// least one subscriber.
		/// </summary>
		private void OnSelectedValueChanging()
		{
			if (this.SelectedValueChanging != null)
			{
				this.CloseStream();
				this.SelectedValueChanging(null, EventArgs.Empty);
			}
		}

		private void OnSelectedBookmarkChanged()
		{
			if (this.SelectedBookmarkChanged != null)
				this.SelectedBookmarkChanged(this, new System.EventArgs());
		}

		private void OnSelectedAttachmentChanged()
		{
			if (this.SelectedAttachmentChanged != null)
				this.SelectedAttachmentChanged(this, new System.EventArgs());
		}

		private void OnSettingsChanged()
		{
			if (this.SettingsChanged != null)
				this.SettingsChanged(null, EventArgs.Empty);
		}

		private void OnActiveViewChanged()
		{
			if (this.ActiveViewChanged != null)
				this.ActiveViewChanged(null, EventArgs.Empty);
		}

		/// <summary>
		/// The model is marked dirty before any handler runs, even when there are no subscribers.
		/// OnNodeCheckChanged and OnFillSorter do the same.
		/// </summary>
		private void OnRowCheckChanged(TreeItem node)
		{
			Common.Model.IsDirty = true;
			if (this.RowCheckChanged != null)
				this.RowCheckChanged(node);
		}

    private void OnNodeCheckChanged()
    {
      Common.Model.IsDirty = true;

      if (this.NodeCheckChanged != null)
        this.NodeCheckChanged();
    }

    public void OnFillSorter()
    {
      Common.Model.IsDirty = true;
      if (this.FillSorter != null)
        this.FillSorter();
    }

		public void OnShowProperties(Table val)
		{
			if (this.ShowProperties != null)
				this.ShowProperties(val);
		}

		public void OnShowProperties(Properties val)
		{
			if (this.ShowPropertiesEx != null)
				this.ShowPropertiesEx(val);
		}

		public void OnDockPanelTabChanged(int index)
		{
			if (this.DockPanelTabChanged != null)
				this.DockPanelTabChanged(index);
		}

		public void ModelNodeCheckChanged()
		{
			OnNodeCheckChanged();
		}

		public void ModelRowCheckChanged(TreeItem node)
		{
			OnRowCheckChanged(node);
		}

		public void AcceptEncodingsChanges()
		{
			OnSettingsChanged();
		}

		/// <summary>
		/// Produces one EncodingItem per input string, pairing the raw name with the EncodingName
		/// reported by SessionsWrapper.Encoding. Order and duplicates are kept.
		/// </summary>
		public EncodingItem[] ConvertEncodings(string[] encodings)
		{
			ArrayList list = new ArrayList();
			SessionsWrapper.Encoding enc;
			foreach (string encStr in encodings)
			{
				enc = new SessionsWrapper.Encoding(encStr);
				list.Add(new EncodingItem(encStr, enc.EncodingName));
			}
			return (EncodingItem[])list.ToArray(typeof(EncodingItem));
		}

		/// <summary>
		/// Only Binary and Cell values can be shown. Any other value with a binary data type throws
		/// NotImplementedException.
		/// </summary>
		private void UpdateHexTextViewManager()
		{
			if (this.SelectedValue is Binary)
			{
				Binary val = this.SelectedValue as Binary;
				this.binaryStream = new BinaryStream(val.ToStream());
			}
			else if (this.SelectedValue is Cell)
			{
				Cell cell = this.SelectedValue as Cell;
				this.binaryStream = new BinaryStream(cell.ToStream());
			}
			else throw new NotImplementedException();

			// The settings list is copied, so adding the current encoding does not change
			// Common.Settings.
			ArrayList encodings = new ArrayList(Common.Settings.EncodingsNames);
			string enc = this.GetFullEncodingName(this.curEncoding);
			if (!encodings.Contains(enc))
				encodings.Add(enc);
			Common.HexTextViewManager.TextView.Encodings = ConvertEncodings((string[])encodings.ToArray(typeof(string)));
			Common.HexTextViewManager.LoadStream(this.binaryStream, this.curEncoding, "en");
		}

		private void CloseStream()
		{
			CrossThreadOperation.Invoke(GUIFactory.MainForm, new CrossThreadOperation.Func(Common.HexTextViewManager.CloseStream));
		}

		/// <summary>
		/// Reverse lookup. It returns the first resource encoding whose display name equals encStr.
		/// If none matches, encStr comes back unchanged.
		/// </summary>
		private string GetFullEncodingName(string encStr)
		{
			SessionsWrapper.Encoding testEnc;
			string encs = "";
			foreach (string earth_enc in Common.ResourceManager.GetEncodings())
			{
				testEnc = new SessionsWrapper.Encoding(earth_enc);
				if (encStr == testEnc.EncodingName)
				{
					encs = earth_enc;
					break;
				}
			}
			if (encs == String.Empty)
				return encStr;
			else
				return encs;
		}

		/// <summary>
		/// Clears the bookmark, then the node, then the value. A null node does not reset
		/// SelectedValue in OnSelectedNodeChanged, so the value must be cleared explicitly.
		/// </summary>
		private void Clear()
		{
			this.SelectedBookmark = null;
			this.SelectedNode = null;
			this.SelectedValue = null;
		}

		#endregion

		public void OnFocusViewContainer(object sender, EventArgs e)
		{
			if (FocusViewContainer != null)
				FocusViewContainer(sender, e);
		}

		public event System.EventHandler MainFormDone;

		public void OnMainFormDone(object sender, EventArgs e)
		{
			if (this.MainFormDone != null)
				this.MainFormDone(sender, e);
		}


		/// <summary>
		/// Runs only when CreateDefaultCase is set. The finally block clears that flag whether
		/// creation succeeds or throws, so each request is handled once.
		/// </summary>
		public void OnCreateDefaultCase()
		{
			try
			{
				if (!this.createDefaultCase)
					return;

				if (!Directory.Exists(Common.Options.Cases.Path))
					Directory.CreateDirectory(Common.Options.Cases.Path);

				string path = string.Empty;
				int i = 1;
				// Finds the first free name Case1, Case2 and so on, with the service's extension.
				// For example, if Case1 and Case2 exist, the third pass builds Case3 and the loop
				// ends. Once i passes 100, the path falls back to Case1 even though it exists.
				do
				{
					path = string.Format("{0}{1}{2}{3}{4}",
						Common.Options.Cases.Path,
						Path.DirectorySeparatorChar,
						"Case",
						i.ToString(),
						Common.ResourceManager.ServiceToExtension(Common.Service));
					if (i > 100)
					{
						path = string.Format("{0}{1}{2}{3}{4}",
							Common.Options.Cases.Path,
							Path.DirectorySeparatorChar,
							"Case",
							(1).ToString(),
							Common.ResourceManager.ServiceToExtension(Common.Service));
						break;
					}
					i++;
				}
				while (File.Exists(path));


				// When Model.New reports failure, a ModelException is raised. On success, the case
				// is marked unsaved and CallSaveAs is set.
				if (!Common.Model.New(path))
					throw new ModelException("Error creating case.");

				//Выводим имя нового файла
				Common.CaseInfoManager.ChangeSavedState(false);
				Common.Manager.CallSaveAs = true;
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				Common.Manager.CreateDefaultCase = false;
			}
		}

		public void ExportSelectedNode()
		{
			if (Common.Manager.SelectedNode == null)
				return;
			
			// Only tables and values (a binary node is its own value) can be exported. Other node kinds return silently.
			if (Common.Manager.SelectedNode.Meaning != Meaning.Table && Common.Manager.SelectedNode.Meaning != Meaning.Value && Common.Manager.SelectedNode.Meaning != Meaning.Binary)
				return;

			// Tables go to ExportGrid with an empty name, so the dialog offers the node's text.
			// Value and Binary nodes export only when SelectedValue is a Binary; any other value
			// throws.
			if (Common.Manager.SelectedNode.Meaning == Meaning.Table)
			{
				ExportGrid(Common.Manager.SelectedNode as Table, "");
			}
			else if (Common.Manager.SelectedValue is Binary)
			{
				Stream stream = Stream.Null;
				try
				{
					stream = ((Binary)Common.Manager.SelectedValue).ToStream();
					ExportData(stream, Common.Manager.SelectedValue.DataType, "");

				}
				finally
				{
					// The stream is closed only if ToStream replaced Stream.Null, so a throwing
					// ToStream leaves nothing to close.
					if (stream != Stream.Null)
						stream.Close();
				}
			}
			else throw new NotImplementedException();

		}

		/// <summary>
		/// A null grid returns silently. With no fileName, the default name comes from the selected
		/// node rather than the grid and is passed through CorrectFileName. Cancelling the dialog
		/// does nothing, and export errors are shown in a message box rather than rethrown.
		/// </summary>
		public void ExportGrid(Table grid, string fileName)
		{
			if (grid == null)
				return;

			string text = string.IsNullOrEmpty(fileName) ? Common.Manager.SelectedNode.ToString() : fileName;
			text = DSUtils.CorrectFileName(text);
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.FileName = text;
			dialog.Filter = string.Format(Common.ResourceManager.GetString("Application.OpenSaveDialog.Filter.Custom"), "Tab Separated", "csv");
			dialog.Title = Common.ResourceManager.GetString("Application.ExportToFile");
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				try
				{
					WizardExportManager.ExportGrid(grid, Path.GetDirectoryName(dialog.FileName), Path.GetFileName(dialog.FileName));
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, Common.ResourceManager.GetString("Application.Name.Full"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		/// <summary>
		/// Same dialog and error handling as the Table overload, for report tables.
		/// </summary>
		public void ExportGrid(ReportTableNode grid, string fileName)
		{
			if (grid == null)
				return;

			string text = string.IsNullOrEmpty(fileName) ? Common.Manager.SelectedNode.ToString() : fileName;
			text = DSUtils.CorrectFileName(text);
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.FileName = text;
			dialog.Filter = string.Format(Common.ResourceManager.GetString("Application.OpenSaveDialog.Filter.Custom"), "Tab Separated", "csv");
			dialog.Title = Common.ResourceManager.GetString("Application.ExportToFile");
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				try
				{
					WizardExportManager.ExportGrid(grid, Path.GetDirectoryName(dialog.FileName), Path.GetFileName(dialog.FileName));
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, Common.ResourceManager.GetString("Application.Name.Full"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		public void ExportData(System.IO.Stream stream, DataType dataType, string fileName)
		{
			if (stream == null)
				return;

			// An extension in a supplied fileName is stripped, so the data type's extension can be
			// applied below.
			string text = string.IsNullOrEmpty(fileName) ? Common.Manager.SelectedNode.ToString() : Path.GetFileNameWithoutExtension(fileName);
			text = DSUtils.CorrectFileName(text);

			// An extension is added only when the name has none. Images use the format of the
			// first DataImage item; Rtf, Text and Binary use rtf, txt and bin. For example, a Text
			// node named Notes becomes Notes.txt, while a node named a.b keeps its name because it
			// already has the extension b.
			if (dataType.Equals(DataType.Image)
				&& Path.GetExtension(text).Length == 0)
			{
				DataImage image = new DataImage(stream);
				string ext = image.Items[0].ImageFormat.ToString();
				text += "." + ext.ToLower();
			}
			if (dataType.Equals(DataType.Rtf)
				&& Path.GetExtension(text).Length == 0)
			{
				string ext = "rtf";
				text += "." + ext.ToLower();
			}
			if (dataType.Equals(DataType.Text)
				&& Path.GetExtension(text).Length == 0)
			{
				string ext = "txt";
				text += "." + ext.ToLower();
			}
			if (dataType.Equals(DataType.Binary)
				&& Path.GetExtension(text).Length == 0)
			{
				string ext = "bin";
				text += "." + ext.ToLower();
			}
			text = DSUtils.CorrectFileName(text);
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.FileName = text;
			dialog.Filter = Common.ResourceManager.GetString("Application.OpenSaveDialog.Filter.All");
			dialog.Title = Common.ResourceManager.GetString("Application.ExportToFile");
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				try
				{
					WizardExportManager.ExportValue(stream, Path.GetDirectoryName(dialog.FileName), Path.GetFileName(dialog.FileName));
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, Common.ResourceManager.GetString("Application.Name.Full"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}

		}

		#endregion

		#region Private event handlers.

		/// <summary>
		/// When the database closes, the selected bookmark, node and value are all reset.
		/// </summary>
		private void Model_DatabaseClosing()
		{
			this.Clear();
		}

		private void View_BookmarkDeleted(Bookmark bookmark)
		{
			// Clears the selected bookmark only if the deleted one is the current selection,
			// compared with ==.
			if (this.SelectedBookmark == bookmark)
				this.SelectedBookmark = null;
		}

		/// <summary>
		/// Acts only when the deleted node is the current selection. A child of the root clears the
		/// selection, and an only child selects its parent. Otherwise the selection moves to the
		/// previous sibling, or to the next sibling when the deleted node comes first. A node
		/// without a parent just clears the selection, with no panel change.
		/// </summary>
		private void Data_NodeDeleting(TreeItem node)
		{
			if (this.SelectedNode == node)
			{
				if (node.Parent != null)
				{
					if (SelectedNode == null)
						return;

					// Если контейнер корневой, то установим в null в противном случае ошибка
					if (((node.Parent as TreeItem) == Common.Model.Root))
					{
						SelectedNode = null;
						GUIFactory.MainForm.ChangeSelectedPanel();
						return;
					}

					// Если удаленный объект последний в списке, устанавливаем родителя
					if (node.Parent.SubItemsCount == 1)
					{
						this.SelectedNode = node.Parent as TreeItem;
						GUIFactory.MainForm.ChangeSelectedPanel();
						return;
					}

					TreeItem beforeNode = null;
					bool ret = false;

					// Trace with siblings A, B, C. Deleting B: when the loop reaches B, beforeNode
					// is A, so A is selected. Deleting A: the first pass sets ret, and the second
					// pass selects B.
					foreach (TreeItem item in (node.Parent as TreeItem))
					{
						if (beforeNode != null && node == item)
						{
							SelectedNode = beforeNode;
							GUIFactory.MainForm.ChangeSelectedPanel();
							return;
						}
						if (ret)
						{
							SelectedNode = item;
							GUIFactory.MainForm.ChangeSelectedPanel();
							return;
						}
						if (beforeNode == null && node == item)
							ret = true;

						beforeNode = item;
					}

					// Устанавливаем в текущий контейнер
					SelectedNode = node.Parent as TreeItem;
					GUIFactory.MainForm.ChangeSelectedPanel();
					return;
				}
				else
				{
					this.SelectedNode = null;
				}
			}
		}
		public delegate void MainFormLoadHandler();
		public event MainFormLoadHandler MainFormLoad;
		public void OnMainFormLoad()
		{
			if (this.MainFormLoad != null)
				this.MainFormLoad();
		}

		/// <summary>
		/// Carries the failure message to subscribers of LoaderInitFail.
		/// </summary>
		public delegate void LoaderInitFailEventHandler(string message);
		public event LoaderInitFailEventHandler LoaderInitFail;
		public void OnLoaderInitFail(string message)
		{
			if (this.LoaderInitFail != null)
				this.LoaderInitFail(message);
		}

		#endregion

		#endregion
	}
}
