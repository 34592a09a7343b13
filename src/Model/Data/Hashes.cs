using System;
using System.Text;

namespace Model.Data
{
	/// <summary>
	/// MD5 and SHA1 of an item's data as hex text.
	/// </summary>
	public class Hashes
	{
		public const string nameMD5 = "MD5";
		public const string nameSHA1 = "SHA1";

		public static Hashes Empty
		{
			get { return new Hashes(); }
		}

		private string md5_ = string.Empty;
		private string sha1_ = string.Empty;

		public Hashes()
		{
		}

		public Hashes(string md5, string sha1)
		{
			md5_ = md5 == null ? string.Empty : md5;
			sha1_ = sha1 == null ? string.Empty : sha1;
		}

		public string MD5
		{
			get { return md5_; }
			set { md5_ = value; }
		}

		public string SHA1
		{
			get { return sha1_; }
			set { sha1_ = value; }
		}

		public bool IsEmpty
		{
			get { return string.IsNullOrEmpty(md5_) && string.IsNullOrEmpty(sha1_); }
		}

		/// <summary>
		/// Upper-case hex text of the bytes, two digits a byte, no separators.
		/// </summary>
		public static string BytesToString(byte[] bytes)
		{
			if (bytes == null)
			{
				return string.Empty;
			}
			StringBuilder sb = new StringBuilder(bytes.Length * 2);
			foreach (byte b in bytes)
			{
				sb.Append(b.ToString("X2"));
			}
			return sb.ToString();
		}
	}
}
