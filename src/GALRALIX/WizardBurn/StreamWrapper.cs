/*
 * Wraps a COM IStream opened over a file so it can be passed on as an IStream. The constructor
 * opens the stream through SHCreateStreamOnFile into impl_, and each IStream member forwards its
 * arguments unchanged to impl_. Dispose releases impl_ and sets it to null, after which every
 * forwarded call throws NullReferenceException.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace GALRALIX.WizardBurn
{
    /// <summary>
    /// Description of StreamWrapper.
    /// </summary>
    public class StreamWrapper : IStream, IDisposable
    {
        /// <summary>
        /// STGM mode bits from the COM storage API, combined by OR. STGM_READ is zero, so passing
        /// only STGM_SHARE_DENY_WRITE opens the file for reading and lets others read it but not
        /// write it.
        /// </summary>
        const uint   STGM_DELETEONRELEASE   = 0x04000000;
        const uint   STGM_SHARE_DENY_WRITE  = 0x00000020;
        const uint   STGM_SHARE_DENY_NONE   = 0x00000040;
        const uint   STGM_READ              = 0x00000000;
        
        /// <summary>
        /// shlwapi's SHCreateStreamOnFileW, joined to the IMAPI2 stand-in's stream over the file. A file
        /// that can't be opened throws (e.g. FileNotFoundException) instead of returning a failure.
        /// </summary>
        static void SHCreateStreamOnFile(string fileName, uint mode, ref IStream stream) { stream = IMAPI2.Interop.StreamOnFile.Create(fileName, mode); }
        
        #region private data
        IStream impl_;
        #endregion
        
        #region constructors & destructor
        public StreamWrapper(string path)
        {
            // A null impl_ after the call is also turned into FileNotFoundException, so callers
            // see a single exception type for a file that was not opened.
            SHCreateStreamOnFile(path, STGM_SHARE_DENY_WRITE, ref impl_);
            if (null == impl_) throw new System.IO.FileNotFoundException();
        }
		#endregion
        
        #region Member of IDisposable
        public void Dispose()
        {
            // A COM runtime wrapper is released through ReleaseComObject, and any other
            // implementation must be IDisposable or the cast throws InvalidCastException. Setting
            // impl_ to null makes repeated Dispose calls do nothing.
            if (null != impl_)
            {
                if (Marshal.IsComObject(impl_)) Marshal.ReleaseComObject(impl_);
                else ((IDisposable)impl_).Dispose();
                impl_ = null;
            }
        }
		#endregion
        
        #region Members of IStream
        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {   
            if (null != impl_) impl_.Read(pv, cb, pcbRead);
            else throw new NullReferenceException();
        }
        
        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            if (null != impl_) impl_.Write(pv, cb, pcbWritten);
            else throw new NullReferenceException();
        }

        /// <summary>
        /// dwOrigin takes the COM STREAM_SEEK values: 0 counts from the start, 1 from the current
        /// position and 2 from the end.
        /// </summary>
        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            if (null != impl_) impl_.Seek(dlibMove, dwOrigin, plibNewPosition);
            else throw new NullReferenceException();
        }

        public void SetSize(long libNewSize)
        {
            if (null != impl_) impl_.SetSize(libNewSize);
            else throw new NullReferenceException();
        }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            if (null != impl_) impl_.CopyTo(pstm, cb, pcbRead, pcbWritten);
            else throw new NullReferenceException();
        }

        public void Commit(int grfCommitFlags)
        {
            if (null != impl_) impl_.Commit(grfCommitFlags);
            else throw new NullReferenceException();
        }

        public void Revert()
        {
            if (null != impl_) impl_.Revert();
            else throw new NullReferenceException();
        }
        
        public void LockRegion(long libOffset, long cb, int dwLockType)
        {
            if (null != impl_) impl_.LockRegion(libOffset, cb, dwLockType);
            else throw new NullReferenceException();
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            if (null != impl_) impl_.UnlockRegion(libOffset, cb, dwLockType);
            else throw new NullReferenceException();
        }

        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            if (null != impl_) impl_.Stat(out pstatstg, grfStatFlag);
            else throw new NullReferenceException();
        }

        /// <summary>
        /// The clone comes from impl_ itself and is not wrapped in a StreamWrapper.
        /// </summary>
        public void Clone(out IStream ppstm)
        {
            if (null != impl_) impl_.Clone(out ppstm);
            else throw new NullReferenceException();
        }
        #endregion
    }
}
