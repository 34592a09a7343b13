/*
 * Supplies the low-level decoding used by the record and header readers: little-endian integers,
 * fixed-width byte strings, date conversions and hex hash strings. The read helpers pull a fixed
 * number of bytes from a Stream or a FileObject's stream and pass them to the matching byte
 * converter. The static constructor fixes the epoch, the tick factor and an encoding taken from
 * the current culture's ANSI code page. Locale-decoded strings and local-time dates therefore
 * depend on the machine running the code.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using GALRALIX.DatabaseModel.Storage;

namespace GALRALIX.DatabaseModel.Convertors
{
	public class MyConvert
	{
		public const string PALM_HEADER = "PDAS";
		public const string WINCE_HEADER = "PDAW";
		public const string BLACKBERRY_HEADER = "PDAB";
		public const string PALM_DEMO_HEADER = "PDPD";

		public const int MAX_NAME_LENGTH = 260; // (char)
		public const int PALM_HEADER_LENGTH = 34;
		public const uint NO_BACKUP = 0x83D8FE00;
		public const uint TIME_DIST = 978296400; // seconds

		public const int FILE_ATTRIBUTE_INROM = 0x00000040;
		public const int FILE_ATTRIBUTE_ROMSTATICREF = 0x00001000;
		public const int FILE_ATTRIBUTE_ROMMODULE = 0x00002000;

		public const int MASK_RAM = 1;
		public const int MASK_DATABASE = 1;

		/// <summary>
		/// The encoding is chosen once per process from the current culture's ANSI code page, so
		/// readStringLocale output varies with the machine's regional settings.
		/// </summary>
		static MyConvert()
		{
			datetTime1970 = new DateTime( 1970, 1, 1, 0, 0, 0, 0 );
			timeConversionFactor = 10000000;

			int ansi = CultureInfo.CurrentCulture.TextInfo.ANSICodePage;
			encoding = Encoding.GetEncoding( ansi );
		}

		public static readonly DateTime datetTime1970;
		public static long timeConversionFactor;
		private static Encoding encoding;

		/// <summary>
		/// Maps each byte to the char with the same code (0 to 255), with no code-page decoding.
		/// </summary>
		public static string convertBytesToString( byte[] value )
		{
			string result = "";
			for(int x = 0; x < value.Length; x++ )
			{
				result += (char)value[x];
			}
			return result;
		}

		public static string convertBytesToStringLocale( byte[] value )
		{
			return encoding.GetString( value, 0, value.Length );
		}

		/// <summary>
		/// Keeps bytes 33 to 127 and replaces every other byte, including space, with '.'.
		/// </summary>
		public static string convertBytesToStringAsc( byte[] value )
		{
			string result = "";
			for ( int x = 0; x < value.Length; x++ )
			{
				result += (char)( value[x] > 32 && value[x] <= 127 ? value[x] : 46 /*'.'*/ );
			}
			return result;
		}

		public static string convertDateIntToString( uint iD )
		{
			// Reads the value as seconds since 1970 in local time, as convertIntToDateTime does.
			DateTime dat = convertIntToDateTime( iD );
			return dat.ToString();
		}

		/// <summary>
		/// The arrays are equal only when lengths and every byte match; a null argument throws on
		/// the Length access.
		/// </summary>
		public static bool isEqualBytes( byte[] dataA, byte[] dataB )
		{
			if ( dataA.Length != dataB.Length )
			{
				return false;
			}
			for ( int i = 0; i < dataA.Length; i++ )
			{
				if ( dataA[i] != dataB[i] )
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Little-endian: {0x01, 0x02, 0x00, 0x00} gives 1 + 2*256 = 513.
		/// </summary>
		public static uint convertBytesToInt32( byte[] b )
		{
			uint result = (uint)( b[0] +
				b[1] * 256 +
				b[2] * 256 * 256 +
				b[3] * 256 * 256 * 256 );
			return result;
		}

		/// <summary>
		/// Inverse of convertBytesToInt32: 513 gives {0x01, 0x02, 0x00, 0x00}.
		/// </summary>
		public static byte[] convertInt32ToBytes( uint i )
		{
			byte[] result = new byte[4];
			result[3] = (byte)( ( i & 0xFF000000 ) >> 24 );
			result[2] = (byte)( ( i & 0x00FF0000 ) >> 16 );
			result[1] = (byte)( ( i & 0x0000FF00 ) >> 8 );
			result[0] = (byte)( ( i & 0x000000FF ) );
			return result;
		}

		public static ushort convertBytesToInt16( byte[] b )
		{
			ushort result = (ushort)( b[0] + b[1] * 256 );
			return result;
		}

		/// <summary>
		/// Treats the value as seconds after 1970-01-01 (60 gives 600,000,000 ticks, i.e. 00:01:00)
		/// and then shifts the result into the local time zone.
		/// </summary>
		public static DateTime convertIntToDateTime( uint dosTime )
		{
			DateTime begin = new DateTime( datetTime1970.Ticks + dosTime * timeConversionFactor );
			begin = System.TimeZone.CurrentTimeZone.ToLocalTime( begin );
			return begin;
		}

		private static ushort Convert2bToInt16( byte b0, byte b1 )
		{
			// Combines two bytes low-first, e.g. (0xD0, 0x07) gives 0x07D0 = 2000.
			ushort number = (ushort)( ( ( b1 << 8 ) | b0 ) & 0xffff );
			return number;
		}

		/// <summary>
		/// y M d H m s l
		/// y = dosTime[0],dosTime[1]
		/// M = dosTime[2],dosTime[3]
		/// d = dosTime[6],dosTime[7]
		/// H = dosTime[8],dosTime[9]
		/// m = dosTime[10],dosTime[11]
		/// s = dosTime[12],dosTime[13]
		/// l = dosTime[14],dosTime[15]
		/// </summary>
		public static DateTime convertBytesToDateTime( byte[] dosTime )
		{
			// A 4-byte input is read as epoch seconds; a 16-byte input is read as 16-bit fields.
			// Any other length gives MinValue.
			if ( dosTime.Length == 4 )
			{
				return convertIntToDateTime( convertBytesToInt32( dosTime ) );
			}
			else if ( dosTime.Length == 16 )
			{
				// If any of the first four 16-bit fields, including the pair at bytes 4 and 5 that
				// is otherwise skipped, is zero, the date is treated as absent.
				for ( int i = 0; i < 4; i++ )
				{
					if ( dosTime[i * 2] == 0 && dosTime[i * 2 + 1] == 0 )
					{
						return DateTime.MinValue;
					}
				}

				int y = Convert2bToInt16( dosTime[0], dosTime[1] );
				int M = Convert2bToInt16( dosTime[2], dosTime[3] );
				int d = Convert2bToInt16( dosTime[6], dosTime[7] );
				int H = Convert2bToInt16( dosTime[8], dosTime[9] );
				int m = Convert2bToInt16( dosTime[10], dosTime[11] );
				int s = Convert2bToInt16( dosTime[12], dosTime[13] );
				int l = Convert2bToInt16( dosTime[14], dosTime[15] );
				// Out-of-range fields, such as month 13, make the DateTime constructor throw
				// ArgumentOutOfRangeException.
				DateTime date = new DateTime( y, M, d, H, m, s, l );

				return date;
			}
			return DateTime.MinValue;
		}

		/// <summary>
		/// Bytes that a short read leaves unfilled stay zero, so a truncated stream yields a
		/// smaller value instead of an error.
		/// </summary>
		public static ushort readInt16( FileObject md )
		{
			byte[] b = new byte[2];
			md.FileStream.Read( b, 0, b.Length );
			return MyConvert.convertBytesToInt16( b );
		}

		public static ushort readInt16( Stream stream )
		{
			byte[] b = new byte[2];
			stream.Read( b, 0, 2 );
			return MyConvert.convertBytesToInt16( b );
		}

		public static uint readInt32( FileObject md )
		{
			byte[] b = new byte[4];
			md.FileStream.Read( b, 0, b.Length );
			return MyConvert.convertBytesToInt32( b );
		}

		public static uint readInt32( Stream stream )
		{
			byte[] b = new byte[4];
			stream.Read( b, 0, b.Length );
			return MyConvert.convertBytesToInt32( b );
		}

		public static string readString( FileObject md, int len )
		{
			byte[] b = new byte[len];
			md.FileStream.Read( b, 0, len );
			return MyConvert.convertBytesToString( b );
		}

		public static string readString( Stream stream, int length )
		{
			byte[] b = new byte[length];
			stream.Read( b, 0, length );
			return MyConvert.convertBytesToString( b );
		}

		public static string readStringLocale( FileObject md, int len )
		{
			byte[] b = new byte[len];
			md.FileStream.Read( b, 0, len );
			return MyConvert.convertBytesToStringLocale( b );
		}

		public static string readStringLocale( Stream stream, int length )
		{
			byte[] b = new byte[length];
			stream.Read( b, 0, length );
			return MyConvert.convertBytesToStringLocale( b );
		}

		/// <summary>
		/// Any exception during the read is swallowed and reported as 0 bytes read, while the out
		/// buffer stays allocated at the full size with zeros.
		/// </summary>
		public static int readByteStream( FileObject md, uint size, out byte[] b )
		{
			b = new byte[size];
			try
			{
				return md.FileStream.Read( b, 0, (int)size );
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// Unlike the FileObject overload, read errors propagate to the caller.
		/// </summary>
		public static int readByteStream( Stream stream, uint size, out byte[] buffer )
		{
			buffer = new byte[size];
			return stream.Read( buffer, 0, (int)size );
		}

		/// <summary>
		/// Cuts at the first NUL character. A NUL at index 0 gives "", a string with no NUL is
		/// returned unchanged, and null becomes "".
		/// </summary>
		public static string CleanString( string str )
		{
			if ( str == null )
			{
				str = "";
			}
			int index = str.IndexOf( '\0' );
			if ( index > 0 )
			{
				str = str.Substring( 0, index );
			}
			if ( index == 0 )
			{
				str = "";
			}
			return str;
		}

		/// <summary>
		/// Parses the first 32 characters as 16 hex byte pairs, e.g. "0AFF..." gives 0x0A, 0xFF. If
		/// any pair fails, or the string is null or too short, all 16 bytes are set to zero.
		/// </summary>
		public static byte[] ConvertHashStringToBytes( string hash )
		{
			byte[] result = new byte[16];
			string b = string.Empty;
			try
			{
				for ( int x = 0; x < 16; x++ )
				{
					b = hash.Substring( x * 2, 2 );
					result[x] = System.Convert.ToByte( b, 16 );
				}
			}
			catch
			{
				for ( int x = 0; x < result.Length; x++ )
				{
					result[x] = (byte)0x0;
				}
			}
			return result;
		}

		/// <summary>
		/// Writes each byte as two hex digits with a leading zero, then upper-cases them, e.g.
		/// {0x0A, 0xFF} gives "0AFF".
		/// </summary>
		public static string ConvertHashBytesToString( byte[] hash )
		{
			string result = string.Empty;
			string temp = string.Empty;
			for ( int x = 0; x < hash.Length; x++ )
			{
				temp = System.Convert.ToString( hash[x], 16 );
				if ( temp.Length == 1 )
				{
					temp = "0" + temp;
				}
				result += temp;
			}
			result = result.ToUpper();
			return result;
		}
	}
}
