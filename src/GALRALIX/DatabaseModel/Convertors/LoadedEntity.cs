/*
 * Parses one fixed-layout entity record from a stream and loads that entity's contents from a
 * structured storage. GetInstance must read the fields in exactly the order they are stored, since
 * every read advances the stream. It splits the stored full name into path and name and derives a
 * location label from the header tag. LoadData later finds the storage stream named by streamName,
 * reads from streamOffset-style positions and closes the stream again.
 */
using System;
using System.IO;
using GALRALIX.DatabaseModel.Storage;

namespace GALRALIX.DatabaseModel.Convertors
{
	public class LoadedEntity : DeviceEntity
	{
		/// <summary>
		/// Returned by the Data override in place of the base _data.
		/// </summary>
		protected byte[] _binary;
		#region public
		public string fileWord;
		public uint more;
		public ushort flags;
		public ushort miscFlags;
		public uint creator;
		public uint modNum;
		public string hash;
		public string streamName;
		public string identifier;
		public uint streamOffset;
		public short card;
		public int locationType;
		public int dwType;
		public bool needToRead;
		#endregion

		public override byte[] Data
		{
			get { return _binary; }
		}

		private LoadedEntity()
		{
		}

		/// <summary>
		/// Scans the wrapper's file objects for the first one whose FileName equals streamName,
		/// opens that stream, seeks to position, reads, then closes it and clears the reference. If
		/// no object matches, an empty array is returned.
		/// </summary>
		public byte[] LoadData( IWrapper istorageWrapper, uint size, uint position, bool isFull )
		{
			byte[] result = null;
			for ( int x = 0; x < istorageWrapper.FileObjectsCollection.Count; x++ )
			{
				string objectName = this.streamName;
				if ( istorageWrapper.FileObjectsCollection[ x ].FileName == objectName )
				{
					istorageWrapper.FileObjectsCollection[ x ].FileStream =
						istorageWrapper.Storage.OpenStream( istorageWrapper.FileObjectsCollection[ x ].FileName, 18u );
					istorageWrapper.FileObjectsCollection[ x ].FileStream.Position = position;
					// With isFull the request is the whole stream length, even though reading
					// starts at position, so the read may return fewer bytes than requested.
					uint temp = isFull ? (uint)istorageWrapper.FileObjectsCollection[ x ].FileStream.Length : size;
					// _size is overwritten with the number of bytes actually read, or 0 if the
					// read threw.
					_size = MyConvert.readByteStream( istorageWrapper.FileObjectsCollection[ x ], temp, out result );

					istorageWrapper.FileObjectsCollection[ x ].FileStream.Close();
					istorageWrapper.FileObjectsCollection[ x ].FileStream = null;
					break;
				}
			}
			if ( result == null )
			{
				result = new byte[0];
			}
			return result;
		}

		public static DeviceEntityType GetType( int iType )
		{
			return null;
		}

		/// <summary>
		/// The reads consume 117 bytes plus the name field. With the PALM_HEADER tag the name is 34
		/// bytes, giving 151 bytes per record; otherwise it is 260 bytes, giving 377. All integers
		/// are little-endian.
		/// </summary>
		public static LoadedEntity GetInstance( Stream stream, string head, bool crypted )
		{
			LoadedEntity loadedEntity = new LoadedEntity();

			// 1
			loadedEntity.fileWord = MyConvert.readString( stream, 5 );

			// 2
			loadedEntity.more = MyConvert.readInt32( stream );

			// 3
			loadedEntity.flags = MyConvert.readInt16( stream );

			// 4
			loadedEntity.miscFlags = MyConvert.readInt16( stream );

			// 5
			int type = (int)MyConvert.readInt32( stream );
			loadedEntity.dwType = type;

			// 6
			loadedEntity.creator = MyConvert.readInt32( stream );

			// 7
			loadedEntity._version = new Version( MyConvert.readInt16( stream ), 0 );

			// 8
			loadedEntity.modNum = MyConvert.readInt32( stream );

			// 9
			loadedEntity._create = MyConvert.convertIntToDateTime( MyConvert.readInt32( stream ) );

			// 10
			loadedEntity._modify = MyConvert.convertIntToDateTime( MyConvert.readInt32( stream ) );

			// 11
			uint lastBackup = MyConvert.readInt32( stream );
			// The NO_BACKUP sentinel maps to the "no date" value DateTime(0) instead of being
			// converted.
			loadedEntity._backup = lastBackup == GALRALIX.DatabaseModel.Convertors.MyConvert.NO_BACKUP ?
				new DateTime( 0 ) : MyConvert.convertIntToDateTime( lastBackup );

			// 12
			loadedEntity._index = MyConvert.readInt16( stream );

			// 13
			int nameLen = GALRALIX.DatabaseModel.Convertors.MyConvert.MAX_NAME_LENGTH;
			// The name field width depends on the file's header tag, so head must be the tag read
			// from the file header.
			if ( head == GALRALIX.DatabaseModel.Convertors.MyConvert.PALM_HEADER )
			{
				nameLen = GALRALIX.DatabaseModel.Convertors.MyConvert.PALM_HEADER_LENGTH;
			}
			string name = MyConvert.CleanString( MyConvert.readStringLocale( stream, nameLen ) );
			string path = "";
			// Everything up to and including the last backslash becomes the path, e.g.
			// "\Windows\foo.exe" gives path "\Windows\" and name "foo.exe". A name with no
			// backslash leaves the path empty.
			int idx = name.LastIndexOf( '\\' );
			if ( idx != -1 )
			{
				path = name.Substring( 0, idx + 1 );
				name = name.Substring( idx + 1, name.Length - idx - 1 );
			}
			loadedEntity._name = name;
			loadedEntity._path = path;

			// 14
			loadedEntity.card = (short)MyConvert.readInt16( stream );

			// 15
			loadedEntity.locationType = (int)MyConvert.readInt32( stream );
			// The field is 40 characters wide, but ConvertHashStringToBytes uses only its first 32
			// hex characters.
			loadedEntity.hash = MyConvert.readString( stream, 40 );
			loadedEntity.identifier = MyConvert.CleanString( MyConvert.readString( stream, 12 ) );
			loadedEntity._size = (int)MyConvert.readInt32( stream );
			loadedEntity.streamName = MyConvert.CleanString( MyConvert.readString( stream, 10 ) );
			loadedEntity.streamOffset = MyConvert.readInt32( stream );

			loadedEntity._locs = LoadedEntity.GetFileLocation( loadedEntity.locationType, loadedEntity.more, loadedEntity.dwType, head );
			// For WinCE records, an identifier starting with "Fail" marks the entity as not to be
			// read; for every other header it is always read.
			loadedEntity.needToRead =
				head == GALRALIX.DatabaseModel.Convertors.MyConvert.WINCE_HEADER ? !loadedEntity.identifier.StartsWith( "Fail" ) : true;
			loadedEntity._desc = "";
			loadedEntity._hash = GALRALIX.DatabaseModel.Convertors.MyConvert.ConvertHashStringToBytes( loadedEntity.hash );
			return loadedEntity;
		}

		/// <summary>
		/// Defaults to "RAM". For WinCE the tests run in order: the in-ROM bit of dwType or the
		/// ROM-module bit of locationType gives "ROM", then bit MASK_RAM of more gives "Card", then
		/// bit 2 gives "Database". Other non-Palm headers keep "RAM".
		/// </summary>
		public static string GetFileLocation( int locationType, uint more, int dwType, string head )
		{
			string result = "RAM";
			if ( head == GALRALIX.DatabaseModel.Convertors.MyConvert.WINCE_HEADER )
			{
				if ( ( ( dwType & GALRALIX.DatabaseModel.Convertors.MyConvert.FILE_ATTRIBUTE_INROM ) != 0 ) ||
					( ( locationType & GALRALIX.DatabaseModel.Convertors.MyConvert.FILE_ATTRIBUTE_ROMMODULE ) != 0 ) )
				{
					result = "ROM";
				}
				else if ( ( more & GALRALIX.DatabaseModel.Convertors.MyConvert.MASK_RAM ) != 0 )
				{
					result = "Card";
				}
				else if ( ( more & 2 ) != 0 )
				{
					result = "Database";
				}
				else if ( dwType != 0 )
				{
					result = "RAM";
				}
			}
			// For both Palm tags only the parity of locationType matters, e.g. 4 gives "ROM" and 3
			// gives "RAM".
			if ( head == GALRALIX.DatabaseModel.Convertors.MyConvert.PALM_HEADER || head == GALRALIX.DatabaseModel.Convertors.MyConvert.PALM_DEMO_HEADER )
			{
				if ( locationType % 2 == 0 )
				{
					result = "ROM";
				}
				else
				{
					result = "RAM";
				}
			}
			return result;
		}
	}
}
