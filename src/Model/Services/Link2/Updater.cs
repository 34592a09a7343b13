using System;
using Model.Data.Storage.Link2;
using Model.Data.Storage.Link2.DBTemplate;

namespace Model.Services.Link2
{
	/// <summary>
	/// Version check of workspace files. There is one workspace version so far, so nothing ever
	/// needs updating.
	/// </summary>
	public class Updater : Model.Services.Updater
	{
		public override bool CanUpdate(string path)
		{
			int version = StorageModel.ReadVersion(path);
			return version > 0 && version <= LatestDBVersion;
		}

		public override bool NeedToUpdate(string path)
		{
			return StorageModel.ReadVersion(path) < LatestDBVersion;
		}

		public override void Run(string path)
		{
		}

		public override int LatestDBVersion
		{
			get { return Template.Version; }
		}
	}
}
