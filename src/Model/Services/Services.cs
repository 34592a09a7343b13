using System;

namespace Model.Services
{
	/// <summary>
	/// Services of one storage model: the operations runner, the hash manager and the updater
	/// of old case files.
	/// </summary>
	public abstract class Services
	{
		protected OperationsManager operationsManager_ = new OperationsManager();

		public OperationsManager OperationsManager
		{
			get { return operationsManager_; }
		}

		public abstract HashManager HashManager { get; }

		public abstract Updater Updater { get; }
	}
}
