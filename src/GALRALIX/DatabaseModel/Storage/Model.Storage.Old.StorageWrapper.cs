/*
 * Wraps a compound storage, a root with named sub-storages and streams, and keeps a list of the
 * elements it creates, opens or enumerates. Streams created or opened here are recorded together
 * with their open stream, so CloseStorage can close them before it closes the storage.
 * Whole-stream reads and writes go through Cryptor. The current cipher service is backed up,
 * replaced for the call, and then restored, so other users of Cryptor keep their service. The
 * storage field is set by subclasses or by code that opens or creates the file.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using Foundation;
using Foundation.Diagnostics;

using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Disk;
using GALRALIX.DatabaseModel.Storage;
using Utils;

namespace GALRALIX.DatabaseModel.Storage
{
	 
	public abstract class IBaseStorageWrapper
	{
		#region Public constants
		/// <summary>
		/// Standard OLE storage mode flags passed to the storage open and create calls.
		/// STGM_SHARE_EXCLUSIVE also serves as the block size in SaveToStream.
		/// </summary>
		public const int	STGM_SHARE_EXCLUSIVE	= 0x00000010;
		public const int	STGM_READWRITE					= 0x00000002;
		public const int	STGM_DIRECT_SWMR				= 0x00400000;
		public const int	STGM_SHARE_DENY_WRITE		= 0x00000020;
		public const int	STGM_SHARE_DENY_NONE		= 0x00000040;

		protected const int	STGM_CREATE							= 0x00001000;
		protected const int	STGM_READ							= 0x00000000;
		protected const int	STGM_PRIORITY							= 0x00040000;
		#endregion

		private const int	STGC_DEFAULT 						= 0;
		private const int	STGC_CONSOLIDATE 					= 8;
		private const int	STREAM_SEEK_SET						= 0;
		private const int	STATFLAG_NONAME 					= 1;

		#region Protected data members
		protected IStorage				storage = null;
		#endregion

		#region Private data members
		private FileObjects		foCollection = null;
		private STATSTG			sTATSTG;
		#endregion

		public IBaseStorageWrapper()
		{
			foCollection = new FileObjects();
		}
		
		/// <summary>
		/// Rebuilds the element list from scratch, fetching one entry at a time until Next returns
		/// none. Only storage and stream entries are kept.
		/// </summary>
		public void EnumIStorageObject()
		{
			Tracer.WriteLine("EnumIStorageObject");
			
			foCollection.Clear();
			int fetched;
			
			IEnumSTATSTG stat = storage.EnumElements();
						
			stat.Reset();
			
			fetched = 1;
			while (fetched != 0)
			{
				stat.Next(1, out sTATSTG, out fetched);
				
				if (fetched == 0)
					break;

				FileObject	fo = new FileObject();
								
				fo.FileType = (FileType) sTATSTG.type;
				fo.FileName = sTATSTG.pwcsName.ToString();
				
				switch (fo.FileType) {
					case FileType.Storage:
					case FileType.Stream:
					foCollection.Add(fo);
					break;
					default:
					break;
				}
			}
			
			stat.Close();
		}

		#region storage wrapper methods
		public IStorage CreateSubStorage(string name)
		{
			Tracer.Indent();
			Tracer.WriteLine("CreateSubStorage " + name, "IStorageWrapper");
			
			IStorage subStorage = storage.CreateStorage(name, STGM_CREATE | STGM_READWRITE | STGM_SHARE_EXCLUSIVE);

			FileObject	fo = new FileObject();
			fo.FileName = name;
			fo.FileType = FileType.Storage;
			foCollection.Add(fo);

			Tracer.Unindent();
			
			return subStorage;
		}
		
		/// <summary>
		/// Unlike CreateSubStorage, this does not add the opened sub-storage to the element list.
		/// </summary>
		public IStorage OpenSubStorage(string name)
		{
			Tracer.Indent();
			Tracer.WriteLine("OpenSubStorage " + name, "IStorageWrapper");
			
			IStorage subStorage = storage.OpenStorage(name, STGM_READWRITE | STGM_SHARE_EXCLUSIVE);

			Tracer.Unindent();
			
			return subStorage;
		}
		
		private System.IO.Stream CreateStream(string name)
		{
			System.IO.Stream stream = storage.CreateStream(name, STGM_CREATE | STGM_READWRITE | STGM_SHARE_EXCLUSIVE);

			FileObject	fo = new FileObject();
			fo.FileName = name;
			fo.FileType = FileType.Stream;
			fo.FileStream = stream;
			foCollection.Add(fo);

			return stream;
		}
		
		/// <summary>
		/// Reuses the list entry with the same name when one exists, so reopening a stream replaces
		/// its recorded stream instead of adding a second entry.
		/// </summary>
		private System.IO.Stream OpenStream(string name)
		{
			System.IO.Stream stream = (System.IO.Stream)storage.OpenStream(name, STGM_READWRITE | STGM_SHARE_EXCLUSIVE);

			FileObject	fo = foCollection.Item(name);
			if (fo != null)
			{
				fo.FileStream = stream;
			}
			else
			{
				FileObject	fo1 = new FileObject();
				fo1.FileName = name;
				fo1.FileType = FileType.Stream;
				fo1.FileStream = stream;
				foCollection.Add(fo1);
			}

			return stream;
		}
		
		/// <summary>
		/// Close failures are shown in a message box and not rethrown, so the caller carries on.
		/// </summary>
		private void CloseStream(Stream stream)
		{
			try
			{
				stream.Close();
			}
			catch (Exception e)
			{
				SystemClass.ShowMessageBox(e.Message, "error closing stream");
			}
		}
		
		/// <summary>
		/// The DS_ services decrypt on the fly over the open stream. Any other service decrypts the
		/// whole stream into memory at once.
		/// </summary>
		public System.IO.Stream GetReadStream(string name)
		{
			if (Common.Service == global::Model.Data.ServiceEnum.DS_Decrypted ||
			    Common.Service == global::Model.Data.ServiceEnum.DS_EncryptedV1 || Common.Service == global::Model.Data.ServiceEnum.DS_EncryptedV2)
				return new ReadCryptoStream(OpenStream(name));

			return new System.IO.MemoryStream(LoadFromStream(name, Common.Service));
		}
		
		/// <summary>
		/// Any failure to create the stream or its wrapper is traced and reported as BadStorage
		/// with the stream name.
		/// </summary>
		public System.IO.Stream GetWriteStream(string name)
		{
			try
			{
				Stream stream = new WriteCryptoStream(CreateStream(name));
				return stream;
			}
			catch (Exception e)
			{
				Tracer.WriteLine(e.Message);
				throw new BadStorage("DatabaseModel.BadStorage.UnableToCreate", name);
			}
		}
		
		public byte[] LoadFromStream(string name, global::Model.Data.ServiceEnum service)
		{
			byte[] data = null;
			Stream stream = OpenStream(name);

			stream.Seek(0, SeekOrigin.Begin);

			// The whole stream is read in one call. The output buffer has the same length, so
			// decrypted data must not be longer than the stored bytes.
			data = new byte[stream.Length];
			stream.Read(data, 0, (int)stream.Length);
			
			// Create bufer
			byte[]	buf = new byte[data.Length];
			
			// store cipher service and set raw cipher service
			Cryptor.BackUpService();
			GCHandle	handle = new GCHandle();
			int size;
			try
			{
				Cryptor.SetService(service, string.Empty);

				// The buffer is pinned so Cryptor can write through a raw address. The finally
				// block frees the pin and restores the cipher service, and on failure the stream
				// is closed before the exception is rethrown.
				handle = GCHandle.Alloc(buf, GCHandleType.Pinned);
				
				// Descrypt bufer
				size = Cryptor.DecryptData(data, handle.AddrOfPinnedObject());
			}
			catch
			{
				CloseStream(stream);
				throw;
			}
			finally
			{
				if (handle.IsAllocated)
					handle.Free();
				
				// restore cipher service
				Cryptor.RestoreService();
			}
			
			// Create output bufer
			byte[]	res = new byte[size];
			
			// Copy
			Array.Copy(buf, res, size);
			
			CloseStream(stream);
			
			return res;
		}

		public void SaveToStream(string name, byte[] data)
		{
			try
			{
				Stream stream = this.CreateStream(name);

				stream.Seek(0, SeekOrigin.Begin);

				int bufsize = data.Length;

				// The buffer is the input size rounded up to a multiple of 16 bytes, with a whole
				// extra block when the size is already aligned. For example, 20 bytes give 32 and
				// 32 bytes give 48. EncryptedV2 adds four more bytes.
				if (bufsize % IBaseStorageWrapper.STGM_SHARE_EXCLUSIVE != 0)
				{
					bufsize = ((bufsize / IBaseStorageWrapper.STGM_SHARE_EXCLUSIVE) + 1)
					          * IBaseStorageWrapper.STGM_SHARE_EXCLUSIVE;
				}
				else
				{
					bufsize += IBaseStorageWrapper.STGM_SHARE_EXCLUSIVE;
				}
				if (Common.Service == global::Model.Data.ServiceEnum.EncryptedV2)
					bufsize += sizeof(uint);
				
				byte[]	buf = new byte[bufsize];

				// encrypt data
				Cryptor.BackUpService();
				Cryptor.SetService(Common.Service, string.Empty);
				
				GCHandle	handle = GCHandle.Alloc(buf, GCHandleType.Pinned);
				
				// Encrypt bufer
				int size = Cryptor.EncryptData(data, handle.AddrOfPinnedObject());
				
				handle.Free();
				
				Cryptor.RestoreService();
				
				// Only the size that Cryptor reports is written, not the whole padded buffer.
				stream.SetLength(size);
				stream.Write(buf, 0, size);

				CloseStream(stream);
			}
			catch (Exception e)
			{
				// Any failure, including one during encryption, is traced and becomes BadStorage
				// with the stream name.
				Tracer.WriteLine(e.Message);
				throw new BadStorage("DatabaseModel.BadStorage.LostConnection", name);
			}
		}

		/// <summary>
		/// Does nothing when no storage is open. Otherwise it closes the tracked streams first and
		/// then the storage; errors are only traced.
		/// </summary>
		public void CloseStorage()
		{
			Tracer.WriteLine("CloseStorage");
			
			if (storage == null)
				return;
				
			try {
				
				foreach (FileObject fo in foCollection) {
					if (fo.FileStream != null) {
						fo.FileStream.Close();
						fo.FileStream = null;
					}
				}
				
				foCollection.Clear();

				storage.Close();
				
				storage = null;

				GC.Collect();

			} catch (Exception e)
			{
				Tracer.WriteLine(e.Message);
			}
		}
		
		/// <summary>
		/// The list entry is removed before the element is destroyed, and nothing happens when no
		/// storage is open.
		/// </summary>
		public void Delete(string name)
		{
			Tracer.Indent();
			Tracer.WriteLine("Delete", "IStorageWrapper");
			
			if (storage != null)
			{
				// Remove from file FileObjectsCollection
				FileObjectsCollection.Remove(name);
				
				// Delete
				storage.DestroyElement(name);
			}

			Tracer.Unindent();
		}
		#endregion
		
		#region Properties
		public IStorage Storage {
			get {
				return storage;
			}
		}
				
		public FileObjects FileObjectsCollection {
			get {
				return foCollection;
			}
		}
		#endregion
	}

}
