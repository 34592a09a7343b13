/*
 * Base class for dockable pages that follow the selection manager. It subscribes to manager events
 * when constructed and hides itself when the selected node becomes null. It keeps a custom hidden
 * flag that survives Hide. Both Show overloads show the page only when it is hidden, and otherwise
 * just refresh it. Repopulate, ReDraw and the value handlers do nothing here and are left for
 * subclasses.
 */
using Model.Algorithms;
using Model.Data;
using Model.Data.Storage;
using System;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Common = GALRALIX.Common;

namespace GALRALIX
{
    public class TabViewPage : DockContent, IView, IContainerItem
    {
        public delegate void MenuStatusChangedHandler(bool status);
        public event MenuStatusChangedHandler MenuStatusChanged;

        protected void OnMenuStatusChanged(bool status)
        {
            if (MenuStatusChanged != null)
            {
                MenuStatusChanged(status);
            }
        }
        #region Initialization

        public TabViewPage()
        {
            InitializeComponent();
            // HookToManager is virtual, so a subclass override runs here, before the subclass's
            // own constructor body.
            HookToManager();
        }

        #endregion

        #region IView Members

        private object tag;
        public object Value
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// Separate from DockContent.IsHidden; only the IsCustomHidden setter changes it, and Hide
        /// restores it.
        /// </summary>
        private bool isCustomHidden_ = false;

        public bool IsCustomHidden
        {
            get
            {
                return isCustomHidden_;
            }
            set 
            {
                isCustomHidden_ = value;
            }
        }

        public virtual void Repopulate()
        {
        }

        public virtual void ReDraw()
        {
        }

        public new void Show()
        {
            // A visible page is not shown again, so it keeps its current dock position and is only
            // repainted.
            if (IsHidden)
            {
                base.Show();
            }
            else 
            {
                Refresh();
            }
        }

        /// <summary>
        /// Hides DockContent.IsActivated: the docking library marks the active pane from a Windows
        /// focus hook that Mono lacks, so a page that holds the focus counts as active too.
        /// </summary>
        public new bool IsActivated
        {
            get { return base.IsActivated || ContainsFocus; }
        }

        public new void Show(DockPanel dockPanel, DockState dockState)
        {
            if (IsHidden)
            {
                base.Show(dockPanel, dockState);
            }
            else
            {
                Refresh();
            }
        }

        protected virtual void HookToManager()
        {
            Common.Manager.SelectedNodeChanged += Manager_SelectedNodeChanged;
            Common.Manager.SelectedValueChanged += Manager_SelectedValueChanged;
            Common.Manager.SelectedValueChanging += Manager_SelectedValueChanging;
        }

        /// <summary>
        /// While hooked, the manager's events hold delegates to this page, so pages should be
        /// unhooked when they are done.
        /// </summary>
        protected virtual void UnhookFromManager()
        {
            Common.Manager.SelectedNodeChanged -= Manager_SelectedNodeChanged;
            Common.Manager.SelectedValueChanged -= Manager_SelectedValueChanged;
            Common.Manager.SelectedValueChanging -= Manager_SelectedValueChanging;
        }

        #endregion

        #region Event Handlers

        protected virtual void Manager_SelectedNodeChanged(object sender, EventArgs args)
        {
            CrossThreadOperation.Invoke(this, () =>
            {
                if (Common.Manager.SelectedNode == null)
                {
                    // A null selection disables the menu, reports true to the manager, then hides
                    // the page. A non-null selection only reports false, and nothing here shows
                    // the page again.
                    OnMenuStatusChanged(false);
                    Common.Manager.OnSelectedNodeSetToNull(true);
                    Hide();
                }
                else
                {
                    Common.Manager.OnSelectedNodeSetToNull(false);
                }
            });
        }

        public new void Hide()
        {
            CrossThreadOperation.Invoke(this, () =>
            {
                // The flag is saved and restored around base.Hide, so hiding never changes
                // IsCustomHidden.
                bool realHidden = isCustomHidden_;
                base.Hide();
                isCustomHidden_ = realHidden;
            });
        }

        protected virtual void Manager_SelectedValueChanged(object sender, EventArgs e)
        {
        }

        protected virtual void Manager_SelectedValueChanging(object sender, EventArgs e)
        {
        }
        #endregion

        #region Component Designer generated code

        // ---=== Required methods ===---

        private void InitializeComponent()
        {
            AllowEndUserDocking = true;
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            ClientSize = new System.Drawing.Size(292, 273);
            HideOnClose = true;
            Name = "TabViewPage";
        }
        #endregion
    }
}
