namespace Utils
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;

	/// <summary>
	/// Hands a managed stream to native code (plug-ins, the archiver, the type detector) as a
	/// table of function pointers in unmanaged memory. NativeStream is the table's address; the
	/// native side calls each entry with that address first:
	///   int  Read(self, void* buffer, int size, int* read)         0 = ok
	///   int  Write(self, const void* buffer, int size, int* written) 0 = ok
	///   int  Seek(self, int64 offset, int origin, int64* position)  0 = ok; origin as SeekOrigin
	///   int64 GetLength(self)
	///   int  Close(self)                                           0 = ok
	/// The bytes written are hashed (MD5 and SHA1); Hashes holds the result once the native side
	/// has closed the stream.
	/// </summary>
	public class TransferStream : IDisposable
	{
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int ReadEventHandler(IntPtr self, IntPtr buffer, int size, IntPtr read);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int WriteEventHandler(IntPtr self, IntPtr buffer, int size, IntPtr written);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int SeekEventHandler(IntPtr self, long offset, int origin, IntPtr position);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate long GetLengthEventHandler(IntPtr self);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int CloseEventHandler(IntPtr self);

		[StructLayout(LayoutKind.Sequential)]
		private struct NativeTable
		{
			public IntPtr Read;
			public IntPtr Write;
			public IntPtr Seek;
			public IntPtr GetLength;
			public IntPtr Close;
		}

		public delegate void StreamClosedEventHandler();

		/// <summary>
		/// Raised when the native side closes the stream.
		/// </summary>
		public event StreamClosedEventHandler StreamClosed;

		private Stream stream_;
		private IntPtr nativeStream_ = IntPtr.Zero;
		private Foundation.DelegatesPool delegatesPool_ = new Foundation.DelegatesPool();
		private MD5 md5_ = MD5.Create();
		private SHA1 sha1_ = SHA1.Create();
		private Model.Data.Hashes hashes_ = Model.Data.Hashes.Empty;
		private bool closed_;

		public TransferStream(Stream stream)
		{
			stream_ = stream;

			NativeTable table = new NativeTable();
			table.Read = delegatesPool_.AddDelegate(new ReadEventHandler(OnRead));
			table.Write = delegatesPool_.AddDelegate(new WriteEventHandler(OnWrite));
			table.Seek = delegatesPool_.AddDelegate(new SeekEventHandler(OnSeek));
			table.GetLength = delegatesPool_.AddDelegate(new GetLengthEventHandler(OnGetLength));
			table.Close = delegatesPool_.AddDelegate(new CloseEventHandler(OnClose));

			nativeStream_ = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeTable)));
			Marshal.StructureToPtr(table, nativeStream_, false);
		}

		~TransferStream()
		{
			Dispose();
		}

		/// <summary>
		/// Address of the function table handed to native code.
		/// </summary>
		public IntPtr NativeStream
		{
			get { return nativeStream_; }
		}

		public Stream Stream
		{
			get { return stream_; }
		}

		public long Position
		{
			get { return stream_.Position; }
			set { stream_.Position = value; }
		}

		/// <summary>
		/// Hashes of the bytes written; empty until the stream is closed.
		/// </summary>
		public Model.Data.Hashes Hashes
		{
			get { return hashes_; }
		}

		private int OnRead(IntPtr self, IntPtr buffer, int size, IntPtr read)
		{
			try
			{
				byte[] bytes = new byte[size];
				int count = stream_.Read(bytes, 0, size);
				if (count > 0)
				{
					Marshal.Copy(bytes, 0, buffer, count);
				}
				if (read != IntPtr.Zero)
				{
					Marshal.WriteInt32(read, count);
				}
				return 0;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("<TransferStream.Read> [ERROR]: " + e.Message);
				return 1;
			}
		}

		private int OnWrite(IntPtr self, IntPtr buffer, int size, IntPtr written)
		{
			try
			{
				byte[] bytes = new byte[size];
				Marshal.Copy(buffer, bytes, 0, size);
				stream_.Write(bytes, 0, size);
				md5_.TransformBlock(bytes, 0, size, null, 0);
				sha1_.TransformBlock(bytes, 0, size, null, 0);
				if (written != IntPtr.Zero)
				{
					Marshal.WriteInt32(written, size);
				}
				return 0;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("<TransferStream.Write> [ERROR]: " + e.Message);
				return 1;
			}
		}

		private int OnSeek(IntPtr self, long offset, int origin, IntPtr position)
		{
			try
			{
				long result = stream_.Seek(offset, (SeekOrigin)origin);
				if (position != IntPtr.Zero)
				{
					Marshal.WriteInt64(position, result);
				}
				return 0;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("<TransferStream.Seek> [ERROR]: " + e.Message);
				return 1;
			}
		}

		private long OnGetLength(IntPtr self)
		{
			try
			{
				return stream_.Length;
			}
			catch (Exception)
			{
				return -1;
			}
		}

		private int OnClose(IntPtr self)
		{
			try
			{
				Close();
				return 0;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("<TransferStream.Close> [ERROR]: " + e.Message);
				return 1;
			}
		}

		/// <summary>
		/// Closes the managed stream, completes the hashes and raises StreamClosed; a second call
		/// does nothing.
		/// </summary>
		public void Close()
		{
			if (closed_)
			{
				return;
			}
			closed_ = true;
			stream_.Close();
			md5_.TransformFinalBlock(new byte[0], 0, 0);
			sha1_.TransformFinalBlock(new byte[0], 0, 0);
			hashes_ = new Model.Data.Hashes();
			hashes_.MD5 = Model.Data.Hashes.BytesToString(md5_.Hash);
			hashes_.SHA1 = Model.Data.Hashes.BytesToString(sha1_.Hash);
			if (StreamClosed != null)
			{
				StreamClosed();
			}
		}

		/// <summary>
		/// Frees the native table. The managed stream stays with its owner.
		/// </summary>
		public void Dispose()
		{
			if (nativeStream_ != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(nativeStream_);
				nativeStream_ = IntPtr.Zero;
			}
			GC.SuppressFinalize(this);
		}
	}
}
