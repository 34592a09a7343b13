using System;

namespace Model.Algorithms
{
	/// <summary>
	/// Base of the tree algorithms: Started, Finished and Aborted events.
	/// </summary>
	public abstract class Algorithm
	{
		public delegate void AlgorithmEventHandler();

		public event AlgorithmEventHandler Started;
		public event AlgorithmEventHandler Finished;
		public event AlgorithmEventHandler Aborted;

		public virtual void Abort()
		{
			OnAborted();
		}

		protected void OnStarted()
		{
			if (Started != null)
			{
				Started();
			}
		}

		protected void OnFinished()
		{
			if (Finished != null)
			{
				Finished();
			}
		}

		protected void OnAborted()
		{
			if (Aborted != null)
			{
				Aborted();
			}
		}
	}
}
