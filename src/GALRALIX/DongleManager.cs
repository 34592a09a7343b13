using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using GALRALIX.PluginManager;
using GALRALIX.GUI.MWF;
using Model.Services;

namespace GALRALIX
{
    /// <summary>
    /// Handles the loader's dongle requests. It shows a modal countdown form, updates it every
    /// second, and kills the process if the dongle is missing.
    /// </summary>
    public class DongleManager
    {
        #region Private members

        /// <summary>
        /// Thread that process timer
        /// </summary>
        private Thread threadTimer_;

        /// <summary>
        /// Dongle request waiting form
        /// </summary>
        private WaitingForm dongleRequestForm_;

        /// <summary>
        /// Timer value
        /// </summary>
        private int timerValue_;

        /// <summary>
        /// Timer
        /// </summary>
        private System.Threading.Timer waitDongleTimer_;

        /// <summary>
        /// Close event set when dongle is attached
        /// </summary>
        private ManualResetEvent closeEvent_ = new ManualResetEvent( false );
        #endregion

        /// <summary>
        /// Class constructor
        /// </summary>
        public DongleManager()
        {
        }

        #region Private methods

        /// <summary>
        /// Hooks events to loader
        /// </summary>
        private void Hook()
        {
            Common.Loader.RequestDongleWaitForm += new Loader.RequestDongleWaitFormEventHandler( Loader_RequestDongleWaitForm );
            Common.Loader.RequestDongleFail += new Loader.RequestDongleFailEventHandler( Loader_RequestDongleFail );
            Common.Loader.RequestDongleAttached += new Loader.RequestDongleAttachedEventHandler( Loader_RequestDongleAttached );
        }

        /// <summary>
        /// Unhooks events to loader
        /// </summary>
        private void Unhook()
        {
            Common.Loader.RequestDongleAttached -= new Loader.RequestDongleAttachedEventHandler( Loader_RequestDongleAttached );
            Common.Loader.RequestDongleFail -= new Loader.RequestDongleFailEventHandler( Loader_RequestDongleFail );
            Common.Loader.RequestDongleWaitForm -= new Loader.RequestDongleWaitFormEventHandler( Loader_RequestDongleWaitForm );
        }

        /// <summary>
        /// Thread cycle
        /// </summary>
        /// <param name="param"></param>
        private void DongleWait( object param )
        {
            // Sends the first message and then keeps the WaitingForm's operation running until the
            // dongle is attached or the request fails.
            Common.Model.Services.OperationsManager.OnSetMessage( "PDAConstructor.ctor.DongleWaiting", timerValue_ );
            closeEvent_.WaitOne();
        }

        /// <summary>
        /// Thread function
        /// </summary>
        private void ThreadFunction()
        {
            TimerCallback timerCallback = new TimerCallback( ProcessTimerEvent );
            // Fires at once and then every 1000 ms. Each tick lowers timerValue_ by one.
            waitDongleTimer_ = new System.Threading.Timer( timerCallback, null, 0, 1000 );

            dongleRequestForm_ = new WaitingForm();
            Common.Model.Services.OperationsManager.ThreadFunc = new OperationsManager.ParametrizedThreadStart( DongleWait );
            Common.Model.Services.OperationsManager.Parameter = null;
            // The form is shown through the main form's thread so it gets a valid window handle.
            // This background thread is blocked until the form closes.
            CrossThreadOperation.Invoke( Manager.GUIFactory.MainForm, new CrossThreadOperation.Func( ShowDialogInvoke ) );
        }

        /// <summary>
        /// Shows waitting dialog in main window thread to prevent non-handle error.
        /// </summary>
        private void ShowDialogInvoke()
        {
            dongleRequestForm_.ShowDialog( Manager.GUIFactory.MainForm );
        }
        #endregion

        /// <summary>
        /// Initializes plugin manager
        /// </summary>
        public void Initialize()
        {
            Hook();
        }

        #region Loader events

        /// <summary>
        /// Dongle search event
        /// </summary>
        /// <param name="timerValue">Dongle search timer</param>
        private void Loader_RequestDongleWaitForm( int timerValue )
        {
            closeEvent_.Reset();
            timerValue_ = timerValue;
            // A separate thread so that the loader's caller is not blocked by the modal countdown.
            threadTimer_ = new Thread( new ThreadStart( ThreadFunction ) );
            threadTimer_.Start();
        }

        /// <summary>
        /// Searching
        /// </summary>
        /// <param name="timerValue"></param>
        private void Loader_RequestDongleTick( int timerValue )
        {
            Common.Model.Services.OperationsManager.OnSetMessage( "PDAConstructor.ctor.DongleWaiting", timerValue );
        }

        /// <summary>
        /// On dongle connection fail we aborts threads
        /// </summary>
        private void Loader_RequestDongleFail()
        {
            closeEvent_.Set();
            timerValue_ = 0;
            Unhook();
            // A dongle failure ends the application at once. No clean-up runs after Unhook.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// On dongle attached we should abort thread
        /// </summary>
        private void Loader_RequestDongleAttached()
        {
            // The close event is set first so that DongleWait returns and the form can close. Then
            // the timer thread is aborted and the tick timer is stopped.
            closeEvent_.Set();
            threadTimer_.Abort();
            waitDongleTimer_.Dispose();
        }

        /// <summary>
        /// Ticks timer on dongle waiting form
        /// </summary>
        /// <param name="obj"></param>
        private void ProcessTimerEvent( Object obj )
        {
            timerValue_--;
            // The form turns red on the last second. For example, with a start value of 3, the
            // second tick takes it to 1.
            if ( timerValue_ == 1 )
            {
                dongleRequestForm_.BackColor = Color.Red;
            }
            // Once at zero or below, an extra zero message is sent before the current value. The
            // value can then go negative, so later ticks show negative numbers.
            if ( timerValue_ <= 0 )
            {
                Loader_RequestDongleTick( 0 );
            }
            Loader_RequestDongleTick( timerValue_ );
        }

        #endregion
    }
}
