using System;
using System.Runtime.InteropServices;
using GALRALIX.DatabaseModel.Storage.Ole2.Linux.Import;

namespace GALRALIX.DatabaseModel.Storage.Ole2.Linux
{
	/// <summary>
	/// Wraps a native storage handle. Each OpenStream or OpenStorage call wraps the new handle it
	/// returns.
	/// </summary>
	public class Storage:IStorage
	{
		private IntPtr storage = IntPtr.Zero;

		public Storage( IntPtr storage )
		{
			this.storage = storage;
		}

		#region IStorage Members

		public System.IO.Stream CreateStream(string name, uint grfMode)
		{
			return null;
		}

		public System.IO.Stream OpenStream(string name, uint grfMode)
		{
			IntPtr stream = Import.Storage.OpenStream( this.storage, name, grfMode );
			return new Stream( stream );
		}

		public IStorage CreateStorage(string name, uint grfMode)
		{
			return null;
		}

		public IStorage OpenStorage(string name, uint grfMode)
		{
			IntPtr storage = Import.Storage.OpenStorage( this.storage, name, grfMode );
			return new Storage( storage );
		}

		public void DestroyElement(string name)
		{
		}
		
		public IEnumSTATSTG EnumElements()
		{
			Import.Storage.EnumElements( this.storage );
			return new EnumSTATSTG(  );
		}

		public STATSTG Stat(uint grfStatFlag)
		{
			return new STATSTG();
		}

		/// <summary>
		/// Releases the native handle through Import.Storage. The object should not be used
		/// afterwards.
		/// </summary>
		public void Close()
		{
			Import.Storage.Close( this.storage );
		}

		#endregion
	}
}
