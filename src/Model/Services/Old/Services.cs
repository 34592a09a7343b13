using System;
using Model.Data.Storage.Old;

namespace Model.Services.Old
{
	/// <summary>
	/// Services of an old-format case. The old format has no table signs and needs no update
	/// step; it is opened read-only as it is.
	/// </summary>
	public class Services : Model.Services.Services
	{
		private StorageModel model_ = null;
		private OldHashManager hashManager_ = new OldHashManager();
		private OldUpdater updater_ = new OldUpdater();

		public void SetModel(StorageModel model)
		{
			model_ = model;
		}

		public override Model.Services.HashManager HashManager
		{
			get { return hashManager_; }
		}

		public override Model.Services.Updater Updater
		{
			get { return updater_; }
		}

		/// <summary>
		/// Old cases carry no table signs: nothing is kept and validation always passes.
		/// </summary>
		public class OldHashManager : Model.Services.HashManager
		{
			public override void SetDigitalSignGrid(int tableID, string digitalSign)
			{
			}

			public override bool ValidateDatabase()
			{
				return true;
			}
		}

		/// <summary>
		/// Old cases are read as they are; they are never updated in place.
		/// </summary>
		public class OldUpdater : Model.Services.Updater
		{
			public override bool CanUpdate(string path)
			{
				return true;
			}

			public override bool NeedToUpdate(string path)
			{
				return false;
			}

			public override void Run(string path)
			{
			}

			public override int LatestDBVersion
			{
				get { return 0; }
			}
		}
	}
}
