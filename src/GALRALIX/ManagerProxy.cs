/*
 * Lazily creates one shared instance that relays two parameterless notifications, main form show
 * and start form closed, from callers of the On methods to subscribed handlers.
 */
using System.Runtime.CompilerServices;
namespace GALRALIX
{
	public class ManagerProxy
	{
		public event MainFormShowHandler MainFormShow;
		public delegate void MainFormShowHandler();
		public void OnMainFormShow()
		{
			// The null check skips the call when nothing has subscribed, since invoking a null
			// delegate would throw.
			if (this.MainFormShow != null)
			{
				this.MainFormShow();
			}
		}
		private static ManagerProxy instance;
		public static ManagerProxy Instance
		{
			get
			{
				if (ManagerProxy.instance == null)
				{
					ManagerProxy.instance = new ManagerProxy();
				}
				return ManagerProxy.instance;
			}
		}
		public event StartFormClosedHandler StartFormClosed;
		public delegate void StartFormClosedHandler();

		public void OnStartFormClosed()
		{
			if (this.StartFormClosed != null)
			{
				this.StartFormClosed();
			}
		}
	}
}
