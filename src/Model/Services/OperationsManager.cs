using System;
using System.Diagnostics;
using Model.Utils;

namespace Model.Services
{
	/// <summary>
	/// Runs one long model operation (open, save, close...) off the UI thread. The caller sets
	/// ThreadFunc and Parameter; the waiting form then calls Run on its worker thread, shows the
	/// messages raised through SetMessage and closes on Done. A ModelException thrown by the
	/// operation is reported through Error before Done.
	/// </summary>
	public class OperationsManager
	{
		public enum MessageLevel
		{
			Debug = 0,
			Info,
			Warning,
			Error,
		}

		public delegate void ParametrizedThreadStart(object parameter);
		public delegate void ErrorEventHandler(ModelException exception);
		public delegate void DoneEventHandler();
		public delegate void SetMessageEventHandler(string key, object param, MessageLevel level);
		public delegate void ProgressChangedEventHandler(int progress);

		public event ErrorEventHandler Error;
		public event DoneEventHandler Done;
		public event SetMessageEventHandler SetMessage;
		public event ProgressChangedEventHandler ProgressChanged;

		private ParametrizedThreadStart threadFunc_ = null;
		private object parameter_ = null;

		public ParametrizedThreadStart ThreadFunc
		{
			get { return threadFunc_; }
			set { threadFunc_ = value; }
		}

		public object Parameter
		{
			get { return parameter_; }
			set { parameter_ = value; }
		}

		/// <summary>
		/// Runs the queued operation once and clears it. A ModelException is reported through
		/// Error; any other exception is reported as a ModelException with its message as the
		/// parameter. Done is raised in every case.
		/// </summary>
		public void Run()
		{
			ParametrizedThreadStart func = threadFunc_;
			object parameter = parameter_;
			threadFunc_ = null;
			parameter_ = null;

			try
			{
				if (func != null)
				{
					func(parameter);
				}
			}
			catch (ModelException exception)
			{
				Trace.WriteLine(exception.Message + Environment.NewLine + exception.StackTrace, "OperationsManager");
				OnError(exception);
			}
			catch (Exception exception)
			{
				Trace.WriteLine(exception.Message + Environment.NewLine + exception.StackTrace, "OperationsManager");
				OnError(new ModelException("Model.Error.Operation", exception.Message, exception));
			}
			finally
			{
				OnDone();
			}
		}

		public bool HasOperation
		{
			get { return threadFunc_ != null; }
		}

		public void OnSetMessage(string key)
		{
			OnSetMessage(key, null, MessageLevel.Info);
		}

		public void OnSetMessage(string key, MessageLevel level)
		{
			OnSetMessage(key, null, level);
		}

		public void OnSetMessage(string key, object param)
		{
			OnSetMessage(key, param, MessageLevel.Info);
		}

		public void OnSetMessage(string key, object param, MessageLevel level)
		{
			if (SetMessage != null)
			{
				SetMessage(key, param, level);
			}
		}

		public void OnProgressChanged(int progress)
		{
			if (ProgressChanged != null)
			{
				ProgressChanged(progress);
			}
		}

		private int progressMaximum_ = 100;

		/// <summary>
		/// Sets what OnSetProgress counts up to (a file's size, a number of items).
		/// </summary>
		public void OnInitProgress(int maximum)
		{
			progressMaximum_ = maximum;
		}

		/// <summary>
		/// Reports progress as a count of OnInitProgress's maximum; raises ProgressChanged with
		/// the percentage.
		/// </summary>
		public void OnSetProgress(int value)
		{
			OnProgressChanged(progressMaximum_ <= 0 ? 0 : (int)(100L * value / progressMaximum_));
		}

		public void OnError(ModelException exception)
		{
			if (Error != null)
			{
				Error(exception);
			}
		}

		public void OnDone()
		{
			if (Done != null)
			{
				Done();
			}
		}
	}
}
