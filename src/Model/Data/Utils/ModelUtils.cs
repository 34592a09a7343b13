using System;
using System.Text;

namespace Model.Data.Utils
{
	/// <summary>
	/// Helpers over the case model used by the views.
	/// </summary>
	public static class ModelUtils
	{
		/// <summary>
		/// True for data shown as raw bytes (binary, image, stream) rather than as text or numbers.
		/// </summary>
		public static bool IsBinaryType(DataType type)
		{
			switch (type)
			{
				case DataType.Binary:
				case DataType.BinaryDelete:
				case DataType.Image:
				case DataType.Hex:
				case DataType.StreamReference:
				case DataType.StartStreamSignature:
				case DataType.Unknown:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Text of UTF-16 bytes up to the first zero character.
		/// </summary>
		public static string ConvertToUnicode(byte[] data)
		{
			if (data == null)
			{
				return string.Empty;
			}
			string text = Encoding.Unicode.GetString(data, 0, data.Length - data.Length % 2);
			int end = text.IndexOf('\0');
			return end >= 0 ? text.Substring(0, end) : text;
		}

		/// <summary>
		/// Only a binary item has content an outside program can open.
		/// </summary>
		public static bool CanOpenData(TreeItem node)
		{
			return node is Binary;
		}

		/// <summary>
		/// Binaries and tables can be exported to a file.
		/// </summary>
		public static bool CanExportData(TreeItem node)
		{
			return node != null && (node is Binary || node is Table);
		}
	}
}
