/*
 * Exposes a managed System.IO.Stream to a native stream object created by BinaryStream.dll. The
 * constructor fills a CallBacks struct with delegates to the private Read, Seek, Pos, Length and
 * Bool methods and passes it to ctor_BinaryStream. The returned handle is kept in nativeStream_,
 * and native reads and seeks run against csStream_. Dispose frees the native object under a lock,
 * and the finalizer calls it as a fallback.
 */
using SessionsWrapper;
using System;
using System.Runtime.InteropServices;

namespace GALRALIX
{
	/// <summary>
	/// Description of BinaryStream.
	/// </summary>
	public class BinaryStream : IStream, IDisposable, ICloneable
	{
        private System.IntPtr nativeStream_;
        private System.IO.Stream csStream_;
        /// <summary>
        /// Kept as a field so the delegates given to native code stay referenced for as long as
        /// this object lives; if they were collected, the native side would hold dead function
        /// pointers.
        /// </summary>
        private CallBacks cBs_;
        
        
        [DllImport("BinaryStream.dll")]
        static extern System.IntPtr ctor_BinaryStream(CallBacks cBs);
        
        [DllImport("BinaryStream.dll")]
        static extern void dtor_BinaryStream(System.IntPtr stream);
       
        
        
        public  BinaryStream(System.IO.Stream stream)
        {
            csStream_ = stream;
            
            cBs_.readHandler = new CallBacks.ReadEventHandler(Read);
            cBs_.seekHandler = new CallBacks.SeekEventHandler(Seek);
            cBs_.posHandler  = new CallBacks.PosEventHandler(Pos);
            cBs_.lengthHandler = new CallBacks.LengthEventHandler(Length);
            cBs_.boolHandler = new CallBacks.BoolEventHandler(Bool);
            
            nativeStream_ = ctor_BinaryStream(cBs_);
            
        }
        
        
        public System.IntPtr NativeStream
        {
            get { return nativeStream_;}
        }
        
        public System.IO.Stream CsStream
        {
            get { return csStream_;}
        }
        
        public struct CallBacks
        {
            public delegate int ReadEventHandler(IntPtr buffer, int size, ref int readed);
            public delegate int SeekEventHandler(int from, long offset);
            public delegate long PosEventHandler();
            public delegate long LengthEventHandler();
            public delegate bool BoolEventHandler();
            
            public ReadEventHandler readHandler;
            public SeekEventHandler seekHandler;
            public PosEventHandler  posHandler;
            public LengthEventHandler lengthHandler;
            public BoolEventHandler boolHandler;
            
        }
        
        /// <summary>
        /// Reads up to size bytes from csStream_ into a temporary array and copies it to the native
        /// buffer. The count goes back both through readed and as the return value.
        /// </summary>
        private int Read(IntPtr buffer, int size, ref int readed)
        {
            byte[] byteBuffer = new byte[size];
            readed = csStream_.Read(byteBuffer , 0 , size);
            if (0 != size)      // чтобы не положить CLR
            {
                Marshal.Copy(byteBuffer,0,buffer,size);
            }
            return readed;
        }
        
        /// <summary>
        /// Maps the native origin code to SeekOrigin: 0 is Begin, 1 is Current and 2 is End, and
        /// any other value throws. For example, from 2 with offset -4 moves to four bytes before
        /// the end, and the new position is returned narrowed to int.
        /// </summary>
        private int Seek(int from, long offset)
        {
            if (0 == from)
            {
                return (int)csStream_.Seek(offset, System.IO.SeekOrigin.Begin);
            }
            else if (1 == from)
            {
                return (int)csStream_.Seek(offset, System.IO.SeekOrigin.Current);
            }
            else if (2 == from)
            {
                return (int)csStream_.Seek(offset, System.IO.SeekOrigin.End);   
            }
            else
            {
                throw new System.Exception("[ERROR]: Illegal parameter from in Seek function.");
            }
        }
        
        private long Pos()
        {
            return csStream_.Position;
        }
        
        private long Length()
        {
            return csStream_.Length;
        }
        
        /// <summary>
        /// True while data remains, so position 10 of length 10 gives false.
        /// </summary>
        private bool Bool()
        {
            return (Pos() < Length());
        }

        
        public void Dispose()
        {

            // Zeroing the handle after dtor_BinaryStream means a second call, such as the
            // finalizer after an explicit Dispose, skips the native release. The managed stream is
            // only dropped, not closed.
            lock(this)
            {
                if (nativeStream_ != System.IntPtr.Zero)
                {
                    dtor_BinaryStream(nativeStream_);
                    nativeStream_ = System.IntPtr.Zero;
                }
                
                if (csStream_ != null)
                {
                    csStream_ = null;
                }
            }
        }
        
        ~BinaryStream()
        {
            Dispose();
        }
        
        #region ICloneable Members
        public Object Clone()
        {
            // The clone registers its own native object over the same csStream_, so both share one
            // stream position.
            return new BinaryStream(csStream_);
         
        }
        #endregion
	}
	 
}
