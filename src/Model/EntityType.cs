namespace Model
{
	/// <summary>
	/// Kind of data a plug-in feature acquires, as the bits of Feature.Type
	/// (PluginManager.Feature.FeatureType): None is FT_UNDEFINED, Contacts is FT_CONTACTS, and
	/// ContactsEx is the bit a plug-in sets for an extended contacts feature.
	/// </summary>
	public enum EntityType
	{
		None = -1,
		Contacts = 1,
		ContactsEx = (1 << 10)
	}
}
