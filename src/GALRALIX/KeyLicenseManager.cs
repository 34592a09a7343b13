using System;
using GALRALIX.PluginManager;

namespace GALRALIX
{
	/// <summary>
	/// Holds the latest licence info, which the loader's trial handlers replace on each report.
	/// </summary>
	public class KeyLicenseManager
	{
        private KeyLicenseInfo keyLicenseInfo_;

		/// <summary>
		/// Until the loader reports a trial state the copy counts as unregistered: no name, no
		/// company, no key, no trial days or runs, and an invalid key.
		/// </summary>
		public KeyLicenseManager()
		{
			this.keyLicenseInfo_ = new KeyLicenseInfo(GALRALIX.Logic.NLib.HardwareId(), 0, 0, String.Empty, String.Empty, String.Empty, false, LicenseStatus.InvalidKey);
		}


			/// <summary>
			/// Replaced by the loader's trial handlers on each trial state event.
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
