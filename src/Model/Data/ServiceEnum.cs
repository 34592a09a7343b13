namespace Model.Data
{
	/// <summary>
	/// Edition of the program (and the data formats and ciphers tied to an edition).
	/// </summary>
	public enum ServiceEnum
	{
		None = 0,
		All,
		DeviceSeizure,
		DeviceSeizureLite,
		DSLite,
		DeviceSeizurePocket,
		SIMCardSeizure,
		mSIM_Card_Seizure,
		SimSeizure,
		SimAnalytics,
		CellSeizureSE,
		CellSeizureP,
		CellSeizureVersion2,
		SmartPhone,
		Device7,
		Zalvetor,
		Analyvist,
		StaticSolutions,
		Ericsson,
		GSM,
		QBE,
		Vega,
		Remote,
		RPC,
		Upgrade,
		Decryptor,
		Link2,
		PST,
		EDB,
		EDBX,
		Outlook,
		DS_Decrypted,
		DS_EncryptedV1,
		DS_EncryptedV2,
		EncryptedV2,
		Key2k,
	}
}
