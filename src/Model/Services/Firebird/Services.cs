using System;
using Model.Data.Storage.Firebird;

namespace Model.Services.Firebird
{
	/// <summary>
	/// Services of a case of the main storage.
	/// </summary>
	public class Services : Model.Services.Services
	{
		private StorageModel model_ = null;
		private HashManager hashManager_ = new HashManager();
		private Updater updater_ = new Updater();

		public void SetModel(StorageModel model)
		{
			model_ = model;
			hashManager_.SetModel(model);
		}

		public override Model.Services.HashManager HashManager
		{
			get { return hashManager_; }
		}

		public override Model.Services.Updater Updater
		{
			get { return updater_; }
		}
	}
}
