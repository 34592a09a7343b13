using System;
using System.IO;

using Foundation.Diagnostics;

namespace GALRALIX.MapViewer
{
    /// <summary>
    /// Base class for all maps. Designed to wrap common attributes and functions of 
    /// different map types and versions
    /// </summary>
    public abstract class MapWrapper : IDisposable
    {
        #region Delegates

        /// <summary>
        /// Reports progress as a current value against a maximum.
        /// </summary>
        public delegate void ProgressCallback(long progressCurrent, long progressMaximum);

        #endregion

        #region Attributes

        /// <summary>
        /// Database indentifier. Assigned by the database.
        /// </summary>
        public int ID { get; set;  }

        /// <summary>
        /// Map name. What us used to diplay the map to the user
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Map path. Either path to the original map or path to the copy in the cache.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The root placemarks of the map
        /// </summary>
        public Placemark Root { get; set; }

        /// <summary>
        /// Data. Ideally we should get rid off this one. But so far it is more 
        /// efficient (and mostly easier) to use data actually got from file 
        /// rather then copying it.
        /// </summary>
        protected Stream Data { get; set; }

        #endregion

        #region Public methods

        public abstract bool Load(Stream stream, ProgressCallback callback);

        public abstract bool Parse(ProgressCallback callback);

        public abstract bool Rebase();

        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose map wrapper.
        /// </summary>
        /// <remarks>
        /// Implement Dispose() using Dispose(bool) as suggested in the CLR reference...
        /// </remarks>
        ~MapWrapper()
        {
            // The finalizer and Dispose() run the same cleanup, because Dispose(bool) never
            // branches on disposing.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // The object has already been cleaned up, so finalization is skipped.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose object.
        /// </summary>
        /// <param name="disposing">
        /// The method has been called directly or indirectly by a user's code 
        /// (true) or by the runtime from inside the finalizer (false).
        /// </param>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // close data
                if (Data != null)
                {
                    Data.Close();
                    Data.Dispose();
                    // Cleared so the stream is never closed twice.
                    Data = null;
                }
                // remove cache file
                if (Path != null)
                {
                    try
                    {
                        // File.Delete does not throw for a file that does not exist. Other
                        // failures are traced and swallowed so disposal never throws, even from
                        // the finalizer.
                        File.Delete(Path);
                    }
                    catch (Exception e)
                    {
                        Tracer.WriteLine(e, "Exception while deleting cache file.");
                    }
                    // Cleared whether or not the delete succeeded, so deletion is attempted only
                    // once.
                    Path = null;
                }

                // Set after cleanup. Later calls do nothing.
                disposed = true;
            }
        }

        private bool disposed = false;

        #endregion
    }
}
