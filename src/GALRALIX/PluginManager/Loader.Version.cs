using System.Runtime.InteropServices;

namespace GALRALIX.PluginManager
{
	public partial class Loader
	{
		/// <summary>
		/// The program version as handed by value to the native loader: four 32-bit numbers.
		/// Nested, so that inside the loader it is the Version meant, while System.Version keeps
		/// its name everywhere else.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Version
		{
			public int Major;
			public int Minor;
			public int Build;
			public int Revision;

			public Version(System.Version version)
			{
				Major = version.Major;
				Minor = version.Minor;
				Build = version.Build;
				Revision = version.Revision;
			}
		}
	}
}
