using System;
using System.Runtime.InteropServices;

namespace GALRALIX.DatabaseModel.Storage.Ole2.Windows
{
	/// <summary>
	/// A storage of an ole32 compound file behind the platform-neutral IStorage.
	/// </summary>
	public class Storage : GALRALIX.DatabaseModel.Storage.IStorage
	{
		private IStorage storage_;

		public Storage(IStorage storage)
		{
			storage_ = storage;
		}

		public System.IO.Stream CreateStream(string name, uint grfMode)
		{
			IStream stream;
			storage_.CreateStream(name, grfMode, 0, 0, out stream);
			return new Stream(stream);
		}

		public System.IO.Stream OpenStream(string name, uint grfMode)
		{
			IStream stream;
			storage_.OpenStream(name, IntPtr.Zero, grfMode, 0, out stream);
			return new Stream(stream);
		}

		public GALRALIX.DatabaseModel.Storage.IStorage CreateStorage(string name, uint grfMode)
		{
			IStorage storage;
			storage_.CreateStorage(name, grfMode, 0, 0, out storage);
			return new Storage(storage);
		}

		public GALRALIX.DatabaseModel.Storage.IStorage OpenStorage(string name, uint grfMode)
		{
			IStorage storage;
			storage_.OpenStorage(name, null, grfMode, IntPtr.Zero, 0, out storage);
			return new Storage(storage);
		}

		public void DestroyElement(string name)
		{
			storage_.DestroyElement(name);
		}

		public GALRALIX.DatabaseModel.Storage.IEnumSTATSTG EnumElements()
		{
			IEnumSTATSTGCom enumerator;
			storage_.EnumElements(0, IntPtr.Zero, 0, out enumerator);
			return new EnumSTATSTG(enumerator);
		}

		public STATSTG Stat(uint grfStatFlag)
		{
			STATSTG stat;
			storage_.Stat(out stat, grfStatFlag);
			return stat;
		}

		public void Close()
		{
			if (storage_ != null)
			{
				storage_.Commit(0);
				Marshal.ReleaseComObject(storage_);
				storage_ = null;
			}
		}
	}

	/// <summary>
	/// Walks the elements of an ole32 storage.
	/// </summary>
	public class EnumSTATSTG : GALRALIX.DatabaseModel.Storage.IEnumSTATSTG
	{
		private IEnumSTATSTGCom enum_;

		public EnumSTATSTG(IEnumSTATSTGCom enumerator)
		{
			enum_ = enumerator;
		}

		public void Next(uint celt, out STATSTG rgelt, out int pceltFetched)
		{
			uint fetched;
			enum_.Next(celt, out rgelt, out fetched);
			pceltFetched = (int)fetched;
		}

		public void Reset()
		{
			enum_.Reset();
		}

		public void Close()
		{
			if (enum_ != null)
			{
				Marshal.ReleaseComObject(enum_);
				enum_ = null;
			}
		}
	}
}
