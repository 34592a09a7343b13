namespace RennoVia.Controls
{
	/// <summary>
	/// An encoding offered by the text view: its key (the name or code page the encoding is made
	/// from) and the name shown to the user.
	/// </summary>
	public class EncodingItem
	{
		private readonly string key;
		private readonly string name;

		public EncodingItem(string key, string name)
		{
			this.key = key;
			this.name = name;
		}

		public string Key
		{
			get { return this.key; }
		}

		public string Name
		{
			get { return this.name; }
		}

		public override string ToString()
		{
			return this.name;
		}
	}
}
