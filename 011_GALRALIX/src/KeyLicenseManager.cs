using GALRALIX.PluginManager;

namespace GALRALIX
{
	/// <summary>
	/// Holds the latest licence info, which the loader's trial handlers replace on each report.
	/// </summary>
	public class KeyLicenseManager
	{
        private KeyLicenseInfo keyLicenseInfo_;

		public KeyLicenseManager()
		{
		}


			/// <summary>
			/// Stays null until a trial state event has been received.
			/// </summary>
			public KeyLicenseInfo KeyLicenseInfo
			{
				set 
				{ 
					this.keyLicenseInfo_ = value;
				}
				get 
				{ 
					return this.keyLicenseInfo_; 
				}
			}
	}
}
