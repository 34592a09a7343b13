/*
 * Adapts a COM IStream to System.IO.Stream, with most operations locking the instance. Two
 * unmanaged cells are allocated in the constructor and freed in Dispose; they receive byte counts
 * from Read and Write and the new offset from Seek. Those results keep position_ current, and
 * Position returns it without a COM call. After Close releases the COM object, Length, Read,
 * Write, Seek and SetLength throw ObjectDisposedException.
 */
using System;
using System.Runtime.InteropServices;
using Model.Utils;

namespace GALRALIX.DatabaseModel.Storage.Ole2.Windows
{
	public class Stream:System.IO.Stream
	{
		private IntPtr pInt32_ = IntPtr.Zero;
		private IntPtr pInt64_ = IntPtr.Zero;
		private IStream stream_ = null;
		private STATSTG statstg_ = new STATSTG();
		private long position_ = 0;
		private bool isValidStream_ = true;

		public Stream( IStream stream)
		{
			lock(this)
			{
				this.pInt32_ = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(System.Int32)));
				this.pInt64_ = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(System.Int64)));
				this.stream_ = stream;
				this.stream_.Stat( out this.statstg_, 1 );
			}
		}

		/// <summary>
		/// All three capabilities follow whether the COM stream is still held, so they turn false
		/// after Close.
		/// </summary>
		public override bool CanRead 
		{
			get 
			{
				lock( this )
				{
					return (this.stream_ != null);
				}
			}
		}

		public override bool CanSeek 
		{
			get 
			{
				lock( this )
				{
					return (this.stream_ != null);
				}
			}
		}

		public override bool CanWrite 
		{
			get 
			{
				lock( this )
				{
					return (this.stream_ != null);
				}
			}
		}

		public override long Length 
		{
			get 
			{
				lock( this )
				{
					try
					{
						if ( this.stream_ == null )
							throw( new System.ObjectDisposedException(this.ToString()) );
						// Length queries Stat again on every call rather than using the cached
						// statstg_, so it reflects earlier writes and SetLength.
						this.stream_.Stat( out statstg_, 1 );
						return statstg_.cbSize;
					}
					catch ( Exception )
					{
						isValidStream_ = false;
						throw;
					}
				}
			}
		}

		public override long Position 
		{
			get 
			{
				// Returns the cached offset, which is updated after each Read, Write and Seek and
				// reset to 0 by Close.
				return this.position_;
			}

			set 
			{
				this.Seek( value, System.IO.SeekOrigin.Begin );
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			lock( this )
			{
				try
				{
					// Any failed operation clears isValidStream_. The next Write sets it back and
					// writes.
					if ( isValidStream_ == false ) 
					{
						isValidStream_ = true;
					}
					if ( this.stream_ == null )
						throw( new System.ObjectDisposedException(this.ToString()) );

					// The slice is copied into its own array because the COM Write takes a buffer
					// that starts at index 0.
					byte[] bytes = new byte[count];
					Array.Copy( buffer, offset, bytes, 0, count );
					try
					{
						this.stream_.Write( bytes, count, pInt32_ );
					}
					catch (Exception )
					{
						throw new StreamWriteException();
					}
					// The count of bytes written is read back from pInt32_, and position advances
					// by it before a short write is reported as an error. Example: with count 100
					// and 60 written, position moves by 60 and then the method throws.
					int actualBytesWritten = (int)Marshal.PtrToStructure( pInt32_, typeof( System.Int32 ) );
					this.position_ += actualBytesWritten;
					
					if ( actualBytesWritten != count )
						throw( new Exception( "Error write to stream" ) );
				}
				catch ( Exception )
				{
					isValidStream_ = false;
					throw;
				}

			}

		}
		
		public override int Read(byte[] buffer, int offset, int count )
		{
			lock( this )
			{

				try
				{
					if ( this.stream_ == null )
						throw( new System.ObjectDisposedException(this.ToString()) );
					byte[] bytes = new byte[count];
					int readedBytes = 0;
					// A temporary array is used because the COM Read fills from index 0; the real
					// count comes back through pInt32_.
					this.stream_.Read( bytes, count, pInt32_ );
					readedBytes = (int)Marshal.PtrToStructure( pInt32_, typeof( System.Int32 ) );
					this.position_ += readedBytes;
					Array.Copy( bytes, 0, buffer, offset, count );
					return readedBytes;
				}
				catch ( Exception )
				{
					isValidStream_ = false;
					throw;
				}

			}
		}

		public override long Seek(long offset,System.IO.SeekOrigin origin)
		{
			lock( this )
			{
				try
				{
					if ( this.stream_ == null )
						throw( new System.ObjectDisposedException(this.ToString()) );
					
					switch( origin )
					{
						case System.IO.SeekOrigin.Begin:
							stream_.Seek(offset, (int)STREAM_SEEK.STREAM_SEEK_SET, pInt64_);
							break;

						case System.IO.SeekOrigin.Current:
							stream_.Seek(offset, (int)STREAM_SEEK.STREAM_SEEK_CUR, pInt64_);
							break;

						case System.IO.SeekOrigin.End:
							stream_.Seek(offset, (int)STREAM_SEEK.STREAM_SEEK_END, pInt64_);
							break;
					}

					// The COM Seek writes the resulting absolute offset into pInt64_, which
					// becomes the new cached position whatever the origin.
					this.position_ = (long)Marshal.PtrToStructure( pInt64_, typeof(System.Int64) );
					return this.position_;
				}
				catch ( Exception )
				{
					isValidStream_ = false;
					throw;
				}
			}
		}

		public override void SetLength(long value)
		{
			lock( this )
			{
				try
				{

					if ( this.stream_ == null )
						throw( new System.ObjectDisposedException(this.ToString()) );
					// Calling Stat after SetSize refreshes the cached statstg_.
					this.stream_.SetSize( value );
					this.stream_.Stat( out this.statstg_, 1 );
				}
				catch ( Exception )
				{
					this.isValidStream_ = false;
					throw;
				}

			}
		}
		
		public override void Flush()
		{
		}

		public override void Close()
		{
			lock( this )
			{
				if ( this.stream_ != null )
				{
					Marshal.ReleaseComObject( this.stream_ );
					this.stream_ = null;
					this.position_ = 0;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			Marshal.FreeCoTaskMem( this.pInt32_ );
			Marshal.FreeCoTaskMem( this.pInt64_ );
			base.Dispose (disposing);
		}
	}

	public class StreamWriteException:ModelException
	{
		private const string F_MSG_= "DatabaseModel.Stream.WriteFailed";
		public StreamWriteException():base(F_MSG_,null)			{


		}
	}
}
