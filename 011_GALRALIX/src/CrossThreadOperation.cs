using System.Windows.Forms;

namespace GALRALIX
{
	/// <summary>
	/// Runs a piece of code on the thread that owns a control. Called from the control's own
	/// thread (or before its handle exists) the code runs at once; from any other thread the call
	/// waits until the owner thread has run it.
	/// </summary>
	public static class CrossThreadOperation
	{
		public delegate void Func();

		public delegate void FuncWithArgs(object[] args);

		public static void Invoke(Control control, Func func)
		{
			if (control != null && control.InvokeRequired)
			{
				control.Invoke(func);
			}
			else
			{
				func();
			}
		}

		/// <summary>
		/// The arguments are handed over as they are at the time of the call, as an array or (next
		/// overload) as one value. No params array here: with one, a parameterless anonymous
		/// method passed with two arguments would fit both this and the Func overload.
		/// </summary>
		public static void Invoke(Control control, FuncWithArgs func, object[] args)
		{
			if (control != null && control.InvokeRequired)
			{
				control.Invoke(func, new object[] { args });
			}
			else
			{
				func(args);
			}
		}

		public static void Invoke(Control control, FuncWithArgs func, object arg)
		{
			Invoke(control, func, new object[] { arg });
		}
	}
}
