/*
 * Provides pointer-offset and raw-read helpers for unmanaged buffers, plus an entity record that
 * holds one item's metadata and optional raw contents. Update(IntPtr) marshals a native DEI struct
 * from a buffer and hands it to the protected Update(DEI), which copies selected fields into the
 * protected members that the properties expose. UpdateData copies the raw bytes into _data. The
 * Hash getter derives an MD5 of those bytes only when no hash is held, so a subclass or caller
 * that sets _hash or Hash bypasses the computation.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace GALRALIX.DatabaseModel.Convertors
{
	public class DeviceEntity
	{
		#region Static
		/// <summary>
		/// The offset is added as a 64-bit integer, so the same arithmetic works for 32- and 64-bit
		/// pointers; the Type and object overloads advance by the marshalled (unmanaged) size.
		/// </summary>
		public static IntPtr ShiftIntPtr( IntPtr ptr, int size )
		{
			return new IntPtr( ptr.ToInt64() + size );
		}

		public static IntPtr ShiftIntPtr( IntPtr ptr, Type type )
		{
			return DeviceEntity.ShiftIntPtr( ptr, Marshal.SizeOf( type ) );
		}

		public static IntPtr ShiftIntPtr( IntPtr ptr, object structure )
		{
			return DeviceEntity.ShiftIntPtr( ptr, Marshal.SizeOf( structure ) );
		}

		public static void ReadValue( IntPtr buffer, ref int value )
		{
			value = Marshal.ReadInt32( buffer );
		}

		public static void ReadValue( IntPtr buffer, ref long value )
		{
			value = Marshal.ReadInt64( buffer );
		}

		/// <summary>
		/// Reads a 4-byte integer, so any non-zero value such as 1 or -1 gives true and only 0
		/// gives false.
		/// </summary>
		public static void ReadValue( IntPtr buffer, ref bool value )
		{
			int localValue = 0;
			DeviceEntity.ReadValue( buffer, ref localValue );
			value = localValue == 0 ? false : true;
		}

		/// <summary>
		/// Reads UTF-16 characters up to the first NUL terminator at the address.
		/// </summary>
		public static void ReadValue( IntPtr buffer, ref string value )
		{
			value = Marshal.PtrToStringUni( buffer );
		}

		public static void ReadValue( IntPtr buffer, ref IntPtr value )
		{
			value = Marshal.ReadIntPtr( buffer );
		}
		#endregion

		/// <summary>
		/// Sequential Unicode layout: each string field is marshalled as a pointer to a UTF-16
		/// string, and the preceding size ints are carried but not read by Update.
		/// </summary>
		[StructLayoutAttribute( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
		public struct DEI
		{
			public int nEntityType;
			public int nIndex;
			public int nSize;
			public int nRecords;

			public int nPathSize;
			public string szPath;

			public int nLocationSize;
			public string szLocation;

			public int nNameSize;
			public string szName;

			public int nCreateDate;
			public int nModifyDate;
			public int nBackupDate;

			/// <summary>
			/// The single byte is followed by padding so that nVersion starts on a four-byte
			/// boundary in the native layout.
			/// </summary>
			public byte nVersionFormat;
			public int nVersion;

			public int nDescriptionSize;
			public string szDescription;
		}

		#region Protected members
		protected internal int _index = 0;
		protected internal int _size = 0;
		protected internal int _records = 0;

		protected internal string _path = "";
		protected internal string _locs = "";
		protected internal string _name = "";

		protected internal DeviceEntityType _type;

		protected internal string _desc = "";
		/// <summary>
		/// A tick count of 0 (1 January of year 1) is the "no date" value used throughout.
		/// </summary>
		protected internal DateTime _create = new DateTime( 0 );
		protected internal DateTime _modify = new DateTime( 0 );
		protected internal DateTime _backup = new DateTime( 0 );
		protected internal Version _version;
		/// <summary>
		/// Starts as an empty array rather than null, which the Hash getter treats as an existing
		/// hash.
		/// </summary>
		protected internal byte[] _hash = new byte[0];
		protected internal byte[] _data;
		#endregion

		#region Constructors
		public DeviceEntity()
		{
		}
		#endregion

		#region Static functions
		public static DeviceEntity GetInstance( IntPtr buffer )
		{
			DeviceEntity entity = null;
			return entity;
		}
		#endregion

		/// <summary>
		/// Computes MD5 over _data only when no hash is held and data exists; otherwise it leaves
		/// _hash unchanged.
		/// </summary>
		protected virtual void CalculateHash()
		{
			if ( _hash != null )
			{
				return;
			}
			if ( _data == null )
			{
				return;
			}

			MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
			_hash = provider.ComputeHash( _data );
		}

		#region Public functions
		/// <summary>
		/// The buffer must hold a complete DEI layout; the copy is made by value before the fields
		/// are applied.
		/// </summary>
		public virtual void Update( IntPtr buffer )
		{
			DeviceEntity.DEI dei = (DeviceEntity.DEI)Marshal.PtrToStructure( buffer, typeof( DeviceEntity.DEI ) );
			this.Update( dei );
		}

		/// <summary>
		/// Null strings in the native struct keep the current values, so an update can carry
		/// partial text. nEntityType, nIndex and the version fields are not read here.
		/// </summary>
		protected virtual void Update( DeviceEntity.DEI dei )
		{
			if ( _size != dei.nSize )
			{
				_size = dei.nSize;
			}
			if ( _records != dei.nRecords )
			{
				_records = dei.nRecords;
			}
			if ( _path != dei.szPath && dei.szPath != null )
			{
				_path = dei.szPath;
			}
			if ( _locs != dei.szLocation && dei.szLocation != null )
			{
				_locs = dei.szLocation;
			}
			if ( _name != dei.szName && dei.szName != null )
			{
				_name = dei.szName;
			}
			// Dates are seconds after 1970-01-01 with no time-zone shift, e.g. nCreateDate 86400
			// gives 1970-01-02 00:00.
			_create = new DateTime( 1970, 1, 1, 0, 0, 0, 0 ).AddSeconds( dei.nCreateDate );
			_modify = new DateTime( 1970, 1, 1, 0, 0, 0, 0 ).AddSeconds( dei.nModifyDate );
			_backup = new DateTime( 1970, 1, 1, 0, 0, 0, 0 ).AddSeconds( dei.nBackupDate );
			_version = new Version( 1, 0, 0, 0 );

			if ( _desc != dei.szDescription && dei.szDescription != null )
			{
				_desc = dei.szDescription;
			}
		}

		/// <summary>
		/// update entity data
		/// </summary>
		public virtual void UpdateData( IntPtr data, int size )
		{
			// Allocates a fresh array of exactly size bytes; a size of 0 gives an empty array.
			_data = new byte[size];
			System.Runtime.InteropServices.Marshal.Copy( data, _data, 0, size );
		}
		#endregion

		#region Accessory
		public int Index
		{
			get { return _index; }
			set { _index = value; }
		}

		public int Size
		{
			get { return _size; }
			set { _size = value; }
		}

		public int RecordCount
		{
			get { return _records; }
			set { _records = value; }
		}

		public DeviceEntityType Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public string Path
		{
			get { return _path; }
			set { _path = value; }
		}

		/// <summary>
		/// ROM, RAM, etc
		/// </summary>
		public string Location
		{
			get { return _locs; }
			set { _locs = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string Description
		{
			get { return _desc; }
			set { _desc = value; }
		}

		public DateTime Created
		{
			get { return _create; }
			set { _create = value; }
		}

		public DateTime Modified
		{
			get { return _modify; }
			set { _modify = value; }
		}

		public DateTime Backup
		{
			get { return _backup; }
			set { _backup = value; }
		}

		public Version Version
		{
			get { return _version; }
			set { _version = value; }
		}

		/// <summary>
		/// The hash is computed lazily, and only when _hash is null.
		/// </summary>
		public byte[] Hash
		{
			get
			{
				if ( _hash == null )
				{
					this.CalculateHash();
				}
				return _hash;
			}
			set { _hash = value; }
		}

		public virtual byte[] Data
		{
			get { return _data; }
		}
		#endregion
	}
}
