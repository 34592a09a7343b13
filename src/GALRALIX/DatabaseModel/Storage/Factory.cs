using System;

namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// Makes storage wrappers for the platform: ole32 on Windows, the managed compound file
	/// elsewhere.
	/// </summary>
	public class Factory
	{
		private static Factory instance_ = new Factory();

		private Factory()
		{
		}

		public static Factory Instance
		{
			get { return instance_; }
		}

		public static bool IsWindows
		{
			get
			{
				return Environment.OSVersion.Platform != PlatformID.Unix &&
				       Environment.OSVersion.Platform != PlatformID.MacOSX;
			}
		}

		/// <summary>
		/// A wrapper with no storage yet; OpenStorage or CreateStorage gives it one.
		/// </summary>
		public IWrapper CreateWrapper()
		{
			if (IsWindows)
				return new Ole2.Windows.IStorageWrapper();
			return new Ole2.Linux.StorageWrapper();
		}

		/// <summary>
		/// A wrapper over a storage that is already open, such as a sub-storage.
		/// </summary>
		public IWrapper CreateWrapper(IStorage storage)
		{
			return new Ole2.Windows.IStorageWrapper(storage);
		}
	}
}
