using System;

namespace SessionsWrapper
{
	/// <summary>
	/// A text encoding named the way the settings and the Encodings.txt resource name it: a
	/// .NET encoding name ("ASCII", "UTF-8", "windows-1251") or a code page number. EncodingName
	/// is the name shown to the user; an unknown name is shown as it is.
	/// </summary>
	public class Encoding
	{
		private readonly string name_;
		private readonly System.Text.Encoding encoding_;

		public Encoding(string name)
		{
			name_ = name;
			try
			{
				int codePage;
				if (int.TryParse(name, out codePage))
				{
					encoding_ = System.Text.Encoding.GetEncoding(codePage);
				}
				else
				{
					encoding_ = System.Text.Encoding.GetEncoding(name);
				}
			}
			catch (ArgumentException)
			{
				encoding_ = null;
			}
			catch (NotSupportedException)
			{
				encoding_ = null;
			}
		}

		public string Name
		{
			get { return name_; }
		}

		public string EncodingName
		{
			get { return encoding_ != null ? encoding_.EncodingName : name_; }
		}

		/// <summary>
		/// The .NET encoding, or null for a name that is not known.
		/// </summary>
		public System.Text.Encoding TextEncoding
		{
			get { return encoding_; }
		}
	}
}
