using System;
using Model.Data.Storage.Firebird;

namespace Model.Services.Firebird
{
	/// <summary>
	/// Version check of case files. A file can be opened when it is a case database of this
	/// or an earlier version; there is one version so far, so nothing ever needs updating.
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
			get { return Schema.Version; }
		}
	}
}
