using System;
using System.IO;
using GALRALIX;

namespace GALRALIX.Tests
{
	/// <summary>
	/// Sets the program up the way its start does (Common: the model pool, the manager, the
	/// configuration, settings, string tables, loader and managers), once for all tests.
	/// </summary>
	public static class Program
	{
		private static readonly object lock_ = new object();
		private static bool initialized_;

		public static void Start()
		{
			lock (lock_)
			{
				if (!initialized_)
				{
					Common.Init();
					initialized_ = true;
				}
			}
		}

		public static string TempPath(string name)
		{
			string folder = Path.Combine(Path.GetTempPath(), "galralix-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, name);
		}
	}
}
