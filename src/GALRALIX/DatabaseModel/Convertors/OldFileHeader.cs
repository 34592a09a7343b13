/*
 * Reads the fixed file header that precedes the entity records; which blocks are present depends
 * on the header tag and version. In order it reads the 4-character tag, the version, a 280-byte
 * Palm-only block, a 16-byte time, two more 16-byte times when the version equals 10, and then the
 * tag-specific blocks. The last field is a 4-byte count. For a Palm version-10 file this is 1193
 * bytes. The buffers are preallocated in the constructor, and any block that is not read stays
 * zero-filled.
 */
using System.IO;

namespace GALRALIX.DatabaseModel.Convertors
{
	public class OldFileHeader
	{
		public const int FILE_VERSION = 10;

		public string head = "";
		public uint version;
		public byte[] pilotUser;
		public byte[] sysTime;
		public byte[] deviceTime;
		public byte[] deviceTimeStamp;
		public byte[] ci1;
		public byte[] ci2;
		public byte[] ci3;
		public string deviceName = "";
		public uint count;

		public OldFileHeader()
		{
			pilotUser = new byte[280];
			sysTime = new byte[16];
			deviceTime = new byte[16];
			deviceTimeStamp = new byte[16];
			ci1 = new byte[284];
			ci2 = new byte[284];
			ci3 = new byte[284];
		}

		public void readFromStream( Stream stream, bool crypted )
		{
			byte[] h = new byte[5];
			byte[] v = new byte[4];
			byte[] c = new byte[4];

			stream.Read( h, 0, 5 );
			this.head = MyConvert.convertBytesToString( h );
			// The tag is stored in 5 bytes; dropping the fifth character leaves the 4-character
			// tag that the header constants are compared against.
			this.head = this.head.Remove( 4, 1 );

			stream.Read( v, 0, 4 );
			this.version = MyConvert.convertBytesToInt32( v );

			if ( this.head == GALRALIX.DatabaseModel.Convertors.MyConvert.PALM_HEADER )
			{
				stream.Read( pilotUser, 0, 280 );
			}
			stream.Read( sysTime, 0, 16 );
			// Only version 10 carries the two extra 16-byte time blocks; any other version skips
			// them.
			if ( this.version == FILE_VERSION )
			{
				stream.Read( deviceTime, 0, 16 );
				stream.Read( deviceTimeStamp, 0, 16 );
			}
			if ( this.head == GALRALIX.DatabaseModel.Convertors.MyConvert.PALM_HEADER )
			{
				stream.Read( ci1, 0, 284 );
				stream.Read( ci2, 0, 284 );
				stream.Read( ci3, 0, 284 );
			}
			// WinCE files above version 5 store a 16-bit length followed by that many name bytes,
			// then two 284-byte blocks; e.g. an 8-character name takes 2 + 8 + 568 bytes.
			if ( this.head == GALRALIX.DatabaseModel.Convertors.MyConvert.WINCE_HEADER && this.version > 5 )
			{
				int len = MyConvert.readInt16( stream );
				deviceName = MyConvert.readString( stream, len );

				stream.Read( ci1, 0, 284 );
				stream.Read( ci2, 0, 284 );
			}
			// Little-endian, decoded by convertBytesToInt32.
			stream.Read( c, 0, 4 );
			this.count = MyConvert.convertBytesToInt32( c );
		}
	}
}
