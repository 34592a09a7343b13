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
			control = Owner(control);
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
			control = Owner(control);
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

		/// <summary>
		/// The control whose window runs the call, as .NET picks it: the control itself or, while
		/// it has no handle yet, its nearest parent that has one; null when none has (the call
		/// then runs at once). Mono's InvokeRequired would otherwise ask for a window that does
		/// not exist yet, and its Invoke throw.
		/// </summary>
		private static Control Owner(Control control)
		{
			while (control != null && !control.IsHandleCreated)
			{
				control = control.Parent;
			}
			return control;
		}
	}
}
