namespace Model.Data
{
	/// <summary>
	/// Icon of a tree item. A value is the index of the icon in the tree's image list
	/// (Phone, Phonebook, SMS, CallsHistory, Calendar, Binary, Image, Tone, Java, Profile, Folder,
	/// Todo, GPRS, Wap, Locked, Phone x3, Logos, FolderDelete, BinaryDelete, Memos, Textbook);
	/// None (-1) means no icon.
	/// </summary>
	public enum IconType
	{
		None = -1,
		NotDefined = None,
		Phone = 0,
		All = Phone,
		PhoneBookContainer = 1,
		Communication = 2,
		CallsHistory = 3,
		Calendar = 4,
		Binary = 5,
		Image = 6,
		Gallery = Image,
		Tone = 7,
		Java = 8,
		Profile = 9,
		Folder = 10,
		FileSystem = Folder,
		Todo = 11,
		GPRS = 12,
		Wap = 13,
		Locked = 14,
		Logos = 18,
		FolderDelete = 19,
		EmptyDir = FolderDelete,
		BinaryDelete = 20,
		Memos = 21,
		Textbook = 22,
		Grid = Textbook,
		MicrosoftExcel = Textbook,
		TableEmpty = Textbook,
		Results = Textbook,
	}
}
