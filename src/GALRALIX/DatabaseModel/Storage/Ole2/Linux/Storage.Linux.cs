/*
 * Implements IStorage by passing a native storage handle to the static Import.Storage functions.
 * Each create or open call wraps the child handle it gets back in a new Storage or Stream, and
 * enumeration results are wrapped in EnumSTATSTG.
 */
using System;
using System.Runtime.InteropServices;
using GALRALIX.DatabaseModel.Storage.Ole2.Linux.Import;

namespace GALRALIX.DatabaseModel.Storage.Ole2.Linux
{
	public class Storage:IStorage
	{
		private IntPtr storage = IntPtr.Zero;

		/// <summary>
		/// Every member forwards this handle, so it has to stay usable until Close.
		/// </summary>
		public Storage( IntPtr storage )
		{
			this.storage = storage;
		}

		#region IStorage Members

		public System.IO.Stream CreateStream(string name, uint grfMode)
		{
			IntPtr stream = Import.Storage.CreateStream( this.storage, name, grfMode );
			return new Stream( stream );
		}

		public System.IO.Stream OpenStream(string name, uint grfMode)
		{
			IntPtr stream = Import.Storage.OpenStream( this.storage, name, grfMode );
			return new Stream( stream );
		}

		public IStorage CreateStorage(string name, uint grfMode)
		{
			IntPtr storage = Import.Storage.CreateStorage( this.storage, name, grfMode );
			return new Storage( storage );
		}

		public IStorage OpenStorage(string name, uint grfMode)
		{
			IntPtr storage = Import.Storage.OpenStorage( this.storage, name, grfMode );
			return new Storage( storage );
		}

		public void DestroyElement(string name)
		{
			Import.Storage.DestroyElement( this.storage, name );
		}
		
		public IEnumSTATSTG EnumElements()
		{
			return new EnumSTATSTG( Import.Storage.EnumElements( this.storage ) );
		}

		public STATSTG Stat(uint grfStatFlag)
		{
			// grfStatFlag is not passed on; the native call takes only the handle.
			return Import.Storage.Stat( this.storage ).STATSTG;
		}

		public void Close()
		{
			Import.Storage.Close( this.storage );
		}

		#endregion
	}
}
