using System;
using Model.Data.Storage.Link2;

namespace Model.Services.Link2
{
	/// <summary>
	/// Services of a Link2 workspace: the operations runner and the updater; a workspace has no
	/// hashed data, so there is no hash manager.
	/// </summary>
	public class Services : Model.Services.Services
	{
		private StorageModel model_ = null;
		private Updater updater_ = new Updater();

		public void SetModel(StorageModel model)
		{
			model_ = model;
		}

		public override Model.Services.HashManager HashManager
		{
			get { return null; }
		}

		public override Model.Services.Updater Updater
		{
			get { return updater_; }
		}
	}
}
