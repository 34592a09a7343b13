using System;

namespace Model.Services
{
	/// <summary>
	/// Checks whether a case file of an older version can and must be brought to the current
	/// version, and does it in place.
	/// </summary>
	public abstract class Updater
	{
		public abstract bool CanUpdate(string path);
		public abstract bool NeedToUpdate(string path);
		public abstract void Run(string path);
		public abstract int LatestDBVersion { get; }
	}
}
