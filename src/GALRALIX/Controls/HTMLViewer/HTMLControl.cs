/*
 * Hosts a native HTML window from the wxHTML library inside this user control. The constructor has
 * the library create it as a child of the control's window, SetHTML passes markup to it, and the
 * Resize handler keeps it sized to the client area. If creation throws, both handles stay zero and
 * the other methods do nothing.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;

namespace GALRALIX.Controls.HTMLViewer
{
    public partial class HTMLControl : UserControl
    {
        #region Native Declarations
        [DllImport("wxHTML", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern IntPtr CreateHTMLWindow(IntPtr instance, IntPtr parentWindow, ref IntPtr htmlWnd);

        [DllImport("wxHTML", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void HTMLWindow_SetHTML(IntPtr htmlWindow, [MarshalAs(UnmanagedType.LPWStr)]string html);

        [DllImport("user32.dll")]
        private static extern int MoveWindow(IntPtr handle, Int32 x, Int32 y, Int32 width, Int32 height, Int32 repaint);
        #endregion

        /// <summary>
        /// Return value of CreateHTMLWindow, used by SetHTML.
        /// </summary>
        private IntPtr htmlWindow = IntPtr.Zero;
        /// <summary>
        /// Filled through the ref argument; this is the window that MoveWindow resizes.
        /// </summary>
        private IntPtr htmlWnd = IntPtr.Zero;

        public HTMLControl()
        {
            InitializeComponent();

            try
            {
                System.Reflection.Module oMod = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0];
                // Reading this.Handle creates the control's own window if needed, so it can serve
                // as the parent.
                htmlWindow = CreateHTMLWindow(System.Runtime.InteropServices.Marshal.GetHINSTANCE(oMod), this.Handle, ref htmlWnd);
            }
            catch (Exception x)
            {
                Trace.WriteLine(x);
                htmlWindow = IntPtr.Zero;
                htmlWnd = IntPtr.Zero;
            }
        }

        public void SetHTML(string html)
        {
            try
            {
                if (htmlWindow != IntPtr.Zero)
                {
                    HTMLWindow_SetHTML(htmlWindow, html);
                }
            }
            catch (Exception)
            {
            }
        }

        private void HTMLControl_Resize(object sender, EventArgs e)
        {
            try
            {
                if (htmlWnd != IntPtr.Zero)
                {
                    if (ClientSize.Width > 0 && ClientSize.Height > 0)
                    {
                        // The last argument 1 asks Windows to repaint the window after moving it.
                        MoveWindow(htmlWnd, 0, 0, ClientSize.Width, ClientSize.Height, 1);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
