namespace GALRALIX.PluginManager
{
	/// <summary>
	/// The licence data of this copy: hardware id, trial days and runs left, the registered
	/// name, company and activation key, and the licence state.
	/// </summary>
	public class KeyLicenseInfo
	{
		private string hardwareID_;
		private int days_;
		private int executes_;
		private string name_;
		private string company_;
		private string activationKey_;
		private bool isRegistered_;
		private LicenseStatus licenseStatus_;

		public KeyLicenseInfo(string hardwareID, int days, int executes, string name, string company, string activationKey, bool isRegistered, LicenseStatus licenseStatus)
		{
			hardwareID_ = hardwareID;
			days_ = days;
			executes_ = executes;
			name_ = name;
			company_ = company;
			activationKey_ = activationKey;
			isRegistered_ = isRegistered;
			licenseStatus_ = licenseStatus;
		}

		/// <summary>
		/// regInfo is the loader's SerialInfo value, which LicenseStatus shares.
		/// </summary>
		public KeyLicenseInfo(string hardwareID, int days, int executes, string name, string company, string activationKey, bool isRegistered, int regInfo)
			: this(hardwareID, days, executes, name, company, activationKey, isRegistered, (LicenseStatus)regInfo)
		{
		}

		public string HardwareID
		{
			get { return hardwareID_; }
		}

		public int Days
		{
			get { return days_; }
		}

		public int Executes
		{
			get { return executes_; }
		}

		public string Name
		{
			get { return name_; }
		}

		public string Company
		{
			get { return company_; }
		}

		public string ActivationKey
		{
			get { return activationKey_; }
		}

		public bool IsRegistered
		{
			get { return isRegistered_; }
		}

		public LicenseStatus LicenseStatus
		{
			get { return licenseStatus_; }
		}
	}
}
