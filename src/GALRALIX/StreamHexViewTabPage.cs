using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Model.Data;
using Model.Data.Storage;
using Model.Data.Utils;
using RennoVia.Controls;
using GALRALIX.Search;
using Selection = Model.Data.Selection;


namespace GALRALIX
{
    /// <summary>
    /// Закладка, представляющая hex-представление модели cell или binary.
    /// </summary>
    public class StreamHexViewTabPage : TabViewPage
    {
        /// <summary>
        /// Рисовальщик hex-представления модели.
        /// </summary>
        private StreamHexView streamHexView = new StreamHexView();
        /// <summary>
        /// Пункт контекстного меню "Добавить закладку".
        /// </summary>
        private MenuItem menuItemAddBookmark;
        /// <summary>
        /// Пункт контекстного меню "Найти далее".
        /// </summary>
        private MenuItem menuItemSearchNext;
        /// <summary>
        /// Пункт контекстного меню "Найти ранее".
        /// </summary>
        private MenuItem menuItemSearchPrev;
        /// <summary>
        /// Были ли произведены результаты поиска.
        /// </summary>
        private bool searchResDisplayed;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public StreamHexViewTabPage()
        {
            // Menu items must exist before InitResources sets their texts, and Init attaches the
            // view after both.
            InitializeComponent();

            InitResources();
            Init();
        }

        /// <summary>
        /// Инициализирует пункты контекстного меню hex-представления.
        /// </summary>
        private void InitializeComponent()
        {
            // add a new menu items
            menuItemAddBookmark = new MenuItem();
            // always in beginning
            menuItemAddBookmark.Index = -1;
            menuItemAddBookmark.Text = "Add Bookmark...";
            menuItemAddBookmark.Click += new EventHandler(menuItemAddBookmark_Click);
            streamHexView.ContextMenu.MenuItems.Add(menuItemAddBookmark);

            // add a new menu items
            menuItemSearchNext = new MenuItem();
            menuItemSearchNext.Text = Common.ResourceManager.GetString("TabPage.Menu.FindNext.Text");
            // Subscribe to event
            menuItemSearchNext.Click += new System.EventHandler(this.menuItemSearchNext_Click);
            // Add shortcut to menu item
            menuItemSearchNext.Shortcut = Shortcut.F7;
            // Add the points to the menu.
            streamHexView.ContextMenu.MenuItems.Add(menuItemSearchNext);


            // add a new menu items
            menuItemSearchPrev = new MenuItem();
            menuItemSearchPrev.Text = Common.ResourceManager.GetString("TabPage.Menu.FindPrev.Text");
            // Subscribe to event
            menuItemSearchPrev.Click += new System.EventHandler(this.menuItemSearchPrev_Click);
            // Add shortcut to menu item
            menuItemSearchPrev.Shortcut = Shortcut.F8;
            // Add the points to the menu.
            streamHexView.ContextMenu.MenuItems.Add(menuItemSearchPrev);

            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            ClientSize = new System.Drawing.Size(292, 273);
            Name = "StreamHexViewTabPage";
            DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
        }

        /// <summary>
        /// Инициализирует строки с ресурсами.
        /// </summary>
        private void InitResources()
        {
            menuItemSearchPrev.Text = Common.ResourceManager.GetString("TabPage.Menu.FindPrev.Text");
            menuItemSearchNext.Text = Common.ResourceManager.GetString("TabPage.Menu.FindNext.Text");
            menuItemAddBookmark.Text = Common.ResourceManager.GetString("TabPage.Menu.AddBookmark.Text");
            // Indices 0, 1 and 3 address the view's built-in menu items, so these assignments
            // depend on the order in which StreamHexView creates them.
            streamHexView.ContextMenu.MenuItems[0].Text = Common.ResourceManager.GetString("TabPage.Menu.CopyText.Text");
            streamHexView.ContextMenu.MenuItems[1].Text = Common.ResourceManager.GetString("TabPage.Menu.CopyHex.Text");
            streamHexView.ContextMenu.MenuItems[3].Text = Common.ResourceManager.GetString("TabPage.Menu.SelectAll.Text");
            Icon = Common.ResourceManager.GetIcon("DockablePanels.hex.ico");
        }

        /// <summary>
        /// Инициализирует закладку, добавляет на нее hex-представление, а также подписывает на события.
        /// </summary>
        private void Init()
        {
            streamHexView.Dock = DockStyle.Fill;
            Controls.Add(streamHexView);
            streamHexView.ContextMenu.Popup += new System.EventHandler(ContextMenu_Popup);

            Common.SearchManager.FoundInBinaryHex += new GALRALIX.Search.SearchManager.FoundInBinaryHexEventHandler(SearchManager_FoundInBinaryHex);
            Common.SearchManager.FoundInBinaryText += new GALRALIX.Search.SearchManager.FoundInBinaryTextEventHandler(SearchManager_FoundInBinaryText);
            Common.SearchManager.HideSearchResultsChanged += new GALRALIX.Search.SearchManager.HideSearchResultsChangedEventHandler(SearchManager_HideSearchResults);
        }

        /// <summary>
        /// Hex-представление открытого файла.
        /// </summary>
        public StreamHexView StreamHexView
        {
            get
            {
                return streamHexView;
            }
        }

        /// <summary>
        /// Подписка на события модели.
        /// </summary>
        private void HookToModel()
        {
            Common.Model.DatabaseClosing += Model_DatabaseClosing;
        }

        /// <summary>
        /// Снятие подписок на события модели.
        /// </summary>
        private void UnhookFromModel()
        {
            Common.Model.DatabaseClosing -= Model_DatabaseClosing;
        }

        /// <summary>
        /// Событие закрытия модели файла.
        /// </summary>
        private void Model_DatabaseClosing()
        {
            // The closing event may arrive off the UI thread, so all control changes are
            // marshalled to the main form.
            CrossThreadOperation.Invoke(Manager.GUIFactory.MainForm, () =>
            {
                OnMenuStatusChanged(false);

                if (streamHexView.Reader != null)
                {
                    // The reader is swapped for an empty one rather than set to null, because
                    // ContextMenu_Popup reads Reader.Length.
                    streamHexView.Reader = new SessionsWrapper.ConstEncoding(Stream.Null);
                }

                Hide();
            });
        }

        /// <summary>
        /// Событие добавления закладки.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void menuItemAddBookmark_Click(object sender, EventArgs args)
        {
            // only if text selected
            if (!Common.Manager.SelectedData.IsEmpty)
            {
                // Clearing the current bookmark makes the dialog create a new one from the
                // selection instead of editing an existing one.
                Common.BookmarkManager.Bookmark = null;

                // invoke bookmarks' dialog - pass 'this'
                Common.BookmarkManager.OnShowBookmarkDialog(this);
            }
        }

        #region Search related methods

        /// <summary>
        /// Пункт меню поиска следующего результата.
        /// </summary>
        private void menuItemSearchNext_Click(object sender, EventArgs e)
        {
            // Next and Previous only navigate after a search has delivered results for this tab.
            if (searchResDisplayed)
            {
                streamHexView.Direction = SearchDirection.Next;
                streamHexView.SearchNext();
            }
        }

        /// <summary>
        /// Поиск предыдущего результата.
        /// </summary>
        private void menuItemSearchPrev_Click(object sender, EventArgs e)
        {
            if (searchResDisplayed)
            {
                streamHexView.Direction = SearchDirection.Previous;
                streamHexView.SearchNext();
            }
        }

        #endregion

        /// <summary>
        /// Открытие контекстного меню.
        /// </summary>
        private void ContextMenu_Popup(object sender, EventArgs e)
        {
            bool enableItems = true;

            // With no data every item is disabled, including the bookmark and search items
            // adjusted below.
            if (streamHexView.Reader.Length == 0)
            {
                enableItems = false;
            }

            foreach (MenuItem item in streamHexView.ContextMenu.MenuItems)
            {
                item.Enabled = enableItems;
            }

            // A first selected byte of -1 means nothing is selected, so actions that need a
            // selection are turned off.
            if (streamHexView.FirstSelectedByte == -1)
            {
                menuItemAddBookmark.Enabled = false;
                streamHexView.ContextMenu.MenuItems[1].Enabled = false;
                streamHexView.ContextMenu.MenuItems[2].Enabled = false;
            }

            if (searchResDisplayed)
            {
                menuItemSearchNext.Enabled = true;
                menuItemSearchPrev.Enabled = true;
            }
            else
            {
                menuItemSearchNext.Enabled = false;
                menuItemSearchPrev.Enabled = false;
            }

            // unable to change binary data
            if (Common.Model.ReadOnlyMode)
            {
                menuItemAddBookmark.Enabled = false;
            }
        }

        #region Search events handlers

        /// <summary>
        /// Отрисовка результатов поиска по списку байтов во вьювере.
        /// </summary>
        /// <param name="locations">Список найденных байт.</param>
        /// <param name="length">Длина паттерна.</param>
        private void SearchManager_FoundInBinaryHex(HexLocation[] locations, int length)
        {
            // The search manager may raise its events from a worker thread; the lock serialises
            // the handlers and Invoke moves the work to the UI thread.
            lock (this)
            {
                CrossThreadOperation.Invoke(this, () => 
                {                         
                    searchResDisplayed = true;

                    streamHexView.ShowSearchResults();
                    streamHexView.ApplyHexSearchResults(locations, length);
                });
            }
        }

        /// <summary>
        /// Отрисовка результатов поиска по тексту во вьювере.
        /// </summary>
        /// <param name="locations">Список найденных текстов.</param>
        private void SearchManager_FoundInBinaryText(Location[] locations)
        {
            lock (this)
            {
                CrossThreadOperation.Invoke(this, () =>
                {
                    searchResDisplayed = true;

                    // make a conversion 
                    Common.HexTextViewManager.CovertFromUnicodeCharsToBytes(locations);

                    streamHexView.ShowSearchResults();
                    streamHexView.ApplyBooleanSearchResults(locations);                    
                });
            }
        }

        /// <summary>
        /// Сбрасывание результатов поиска.
        /// </summary>
        private void SearchManager_HideSearchResults()
        {
            lock (this)
            {
                CrossThreadOperation.Invoke(this, () =>
                {
                    searchResDisplayed = false;

                    streamHexView.ResetSearchResults();                    
                });
            }
        }

        #endregion

        #region Manager events hadlers

        /// <summary>
        /// Событие перехода по адресу.
        /// </summary>
        private void Manager_GoTo()
        {
            try
            {
                if (IsActivated)
                {
                    streamHexView.GoTo();
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Событие выделения всех байт.
        /// </summary>
        private void Manager_SelectAll()
        {
            try
            {
                if (IsActivated && streamHexView.Length > 0)
                {
                    // The selection is inclusive: for 16 bytes it runs from 0 to 15.
                    Selection selection = new Selection(0, streamHexView.Length - 1);

                    // Selecting all when everything is already selected clears the selection
                    // instead, acting as a toggle.
                    if (streamHexView.FirstSelectedByte == selection.Start && streamHexView.LastSelectedByte == selection.End)
                    {
                        selection = Selection.Empty;
                    }

                    Common.Manager.SelectedData = selection;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Событие копирования данных в буфер обмена.
        /// </summary>
        private void Manager_Copy()
        {
            try
            {
                if (IsActivated)
                {
                    streamHexView.CopyToClipboard();
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Перерисовка данных в hex-вьювере.
        /// </summary>
        public override void Repopulate()
        {
            CrossThreadOperation.Invoke(this, () =>
            {
                streamHexView.HighlightBackColor = Common.Options.SearchColor;
                streamHexView.RefreshView();
            });
        }

        /// <summary>
        /// Обновление hex-вьювера, если произошло обновление выбранного узла в дереве файлов.
        /// </summary>
        public override void ReDraw()
        {
            CrossThreadOperation.Invoke(this, () =>
            {
                // The tab is shown only for binary data types; any other selection hides it and
                // disables its menu entry.
                if (Common.Manager.SelectedValue != null && ModelUtils.IsBinaryType(Common.Manager.SelectedValue.DataType))
                {
                    OnMenuStatusChanged(true);

                    // A tab the user hid explicitly stays hidden but is still repopulated.
                    if (!IsCustomHidden)
                    {
                        Show();
                    }

                    Repopulate();
                }
                else
                {
                    OnMenuStatusChanged(false);
                    Hide();
                }
            });
        }

        #endregion

        /// <summary>
        /// Подписка на события менеджера.
        /// </summary>
        protected override void HookToManager()
        {
            // ModelSwitched is subscribed here and removed in UnhookFromManager; each switch
            // renews the DatabaseClosing subscription through HookToModel.
            Common.ModelPool.ModelSwitched += new ModelPool.ModelSwitchedEventHandler(Common_ModelSwitched);
            Common.Manager.GoTo += new GuiEventHandler(Manager_GoTo);
            Common.Manager.SelectAll += new GuiEventHandler(Manager_SelectAll);
            Common.Manager.Copy += new GuiEventHandler(Manager_Copy);
            Common.Manager.SelectedValueChanging += new EventHandler(Manager_SelectedValueChanging);
            
            base.HookToManager();
        }
        /// <summary>
        /// Подписка на события модели, если произошло переключение на данную модель.
        /// </summary>
        /// <param name="model">Активная модель.</param>
        private void Common_ModelSwitched(IStorageModel model)
        {
            UnhookFromModel();
            HookToModel();
        }

        /// <summary>
        /// Снятие подписок.
        /// </summary>
        protected override void UnhookFromManager()
        {
            UnhookFromModel();            
            Common.ModelPool.ModelSwitched -= new ModelPool.ModelSwitchedEventHandler(Common_ModelSwitched);
            
            Common.Manager.GoTo -= new GuiEventHandler(Manager_GoTo);
            Common.Manager.SelectAll -= new GuiEventHandler(Manager_SelectAll);
            Common.Manager.Copy -= new GuiEventHandler(Manager_Copy);
            Common.Manager.SelectedValueChanging -= new EventHandler(Manager_SelectedValueChanging);

            base.UnhookFromManager();
        }

        protected override void Manager_SelectedValueChanged(object sender, EventArgs e)
        {
            // Search results belong to the previous value, so navigation is disabled before
            // redrawing.
            searchResDisplayed = false;

            ReDraw();
        }
    }
}
