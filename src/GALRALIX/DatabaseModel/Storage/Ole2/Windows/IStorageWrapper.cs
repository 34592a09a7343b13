/*
 * Opens or creates a compound file on Windows through the Ole32 storage functions and keeps the
 * root storage for the base wrapper's stream and sub-storage methods. Known HRESULT failures are
 * turned into exceptions with resource-style message keys, and any other failure code becomes a
 * wrong-format error.
 */
using System;

using Foundation;
using Foundation.Diagnostics;

using GALRALIX.DatabaseModel.Storage;

namespace GALRALIX.DatabaseModel.Storage.Ole2.Windows
{
	public class IStorageWrapper : IBaseStorageWrapper, IWrapper
	{
		#region Public constants
		public const uint	S_OK						= 0;
		public const uint	STG_E_ACCESSDENIED			= 0x80030005;
		public const uint	STG_E_LOCKVIOLATION			= 0x80030021;
		public const uint	STG_E_FILENOTFOUND			= 0x80030002;
		public const uint	STG_E_PATHNOTFOUND			= 0x80030003;
		public const uint	STG_E_TOOMANYOPENFILES		= 0x80030004;
		public const uint	STG_E_FILEALREADYEXISTS			= 0x80030050;
		#endregion

		public IStorageWrapper()
		{
		}

		/// <summary>
		/// Wraps a storage that is already open, so no file call is made.
		/// </summary>
		public IStorageWrapper(GALRALIX.DatabaseModel.Storage.IStorage storage)
		{
			this.storage = storage;
		}

		#region storage wrapper methods
		public /*virtual*/ void OpenStorage(string workPath)
		{
			Tracer.Indent();
			Tracer.WriteLine("OpenStorage" + workPath, "IStorageWrapper");

			IStorage	iSt = null;
			
			// Opens read-write with exclusive sharing, which keeps other openers out while this
			// storage is held.
			uint iRet = Ole32.StgOpenStorage(workPath,
			                                                    null,
			                                                    (uint)(IBaseStorageWrapper.STGM_READWRITE | IBaseStorageWrapper.STGM_SHARE_EXCLUSIVE),
			                                                    IntPtr.Zero,
			                                                    0,
			                                                    out iSt);
			
			// The wrapper is created before the result code is checked, so the storage field is
			// replaced whatever the result.
			storage = new Storage(iSt);

			switch (iRet) {
				case S_OK:
					// Flag 1 has the value of STATFLAG_NONAME in the base class, so the status is
					// requested without the element name.
					storage.Stat(1);
					break;
				case STG_E_FILENOTFOUND:
					throw new Exception("DatabaseModel.Storage.FileNotFound", workPath);
				case STG_E_PATHNOTFOUND:
					throw new Exception("DatabaseModel.Storage.PathNotFound", workPath);
				case STG_E_ACCESSDENIED:
				case STG_E_LOCKVIOLATION:
					throw new Exception("DatabaseModel.Storage.AccessDenied", workPath);
				case STG_E_FILEALREADYEXISTS:
					throw new Exception("DatabaseModel.Storage.FileExists", workPath);
				case STG_E_TOOMANYOPENFILES:
					throw new Exception("DatabaseModel.Storage.FileExists");
				default:
					throw new Exception("DatabaseModel.Storage.WrongFormat");
			}

			Tracer.Unindent();
		}
		
		public /*virtual*/ void CreateStorage(string workPath)
		{
			Tracer.Indent();
			Tracer.WriteLine("CreateStorage " + workPath, "IStorageWrapper");
			
			IStorage	iSt = null;
						
			// STGM_CREATE replaces any existing file at the path.
			uint iRet = Ole32.StgCreateDocfile(workPath,
			                                                    (uint)(IBaseStorageWrapper.STGM_READWRITE | IBaseStorageWrapper.STGM_SHARE_EXCLUSIVE | IBaseStorageWrapper.STGM_CREATE), 0,
			                                                    out iSt);

			switch (iRet) {
				case S_OK:
					break;
				case STG_E_PATHNOTFOUND:
					throw new Exception("DatabaseModel.Storage.PathNotFound", workPath);
				case STG_E_ACCESSDENIED:
				case STG_E_LOCKVIOLATION:
					throw new Exception("DatabaseModel.Storage.AccessDenied", workPath);
				default:
					throw new Exception("DatabaseModel.Storage.WrongFormat");
			}

			// Unlike OpenStorage, this wraps the storage only after a successful create.
			storage = new Storage(iSt);
			
			Tracer.Unindent();
		}
		#endregion
	}
}
