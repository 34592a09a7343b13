using System;
using System.Text;
using System.Runtime.InteropServices;
using Foundation.Diagnostics;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// Import plugin.
	/// </summary>
	public class ImportPlugin : IDisposable
	{
        /// <summary>
        /// Read OEM import information.
        /// </summary>
        /// <returns>Is read completed.</returns>
        [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int ImportExecute(IntPtr core, IntPtr session);

        /// <summary>
        /// Get OEM import filter.
        /// </summary>
        /// <param name="filter">Buffer for filter storing.</param>
        /// <returns>Filter length.</returns>
        [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int ImportGetFilter(IntPtr core,
        [MarshalAs(UnmanagedType.LPWStr)] StringBuilder filter);

        /// <summary>
        /// OEM import plugin initializier.
        /// </summary>
        /// <returns>Plugin initialization status.</returns>
        [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int ImportInitialize(IntPtr core, IntPtr session);

        /// <summary>
        /// OEM import plugin dinitializier.
        /// </summary>
        /// <returns>Plugin  status.</returns>
        [DllImport("ldr.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern private int ImportDeinitialize(IntPtr core, IntPtr session);

		/// <summary>
		/// Plugin core.
		/// </summary>
		private IntPtr core_ = System.IntPtr.Zero;

        /// <summary>
        /// Session core.
        /// </summary>
        private IntPtr sessionCore_ = System.IntPtr.Zero;

	    /// <summary>
		/// OEM import plugin constructor.
		/// </summary>
        internal ImportPlugin(IntPtr core, IntPtr sessionCore)
		{
            // The session core is stored with the plugin core, and every native call below passes
            // both.
            core_ = core;
            sessionCore_ = sessionCore;
		}

        /// <summary>
        /// ~Plugin destructor.
        /// </summary>
        ~ImportPlugin()
        {
            // Dispose here only drops the pointer, so finalization releases no native resources.
            Dispose();
        }

        /// <summary>
        /// Import.
        /// </summary>
        /// <returns>Plugin execution code.</returns>
        public int Import()
        {
            // The return code from the plugin is passed through unchanged.
            return ImportExecute(core_, sessionCore_);
        }

        /// <summary>
        /// Get import filter.
        /// </summary>
        /// <returns>Filter string.</returns>
        public string GetFilter()
        {
            // The plugin writes into a buffer with a capacity of 1024 characters. The returned
            // length is ignored, and the text runs to the first null character.
            StringBuilder buffer = new StringBuilder(1024);
            ImportGetFilter(core_, buffer);

            return buffer.ToString();
        }

        /// <summary>
        /// Initialize OEM import plugin execution.
        /// </summary>
        /// <returns>Plugin execution code.</returns>
        public int Initialize()
        {
			// Takes the same core pair as Import and Deinitialize.
			return ImportInitialize(core_, sessionCore_);
        }

        /// <summary>
        /// Deinitialize import execution.
        /// </summary>
        /// <returns>Plugin execution code.</returns>
        public int Deinitialize()
        {
            return ImportDeinitialize(core_, sessionCore_);
        }

        /// <summary>
        /// IDispose interface implementation.
        /// </summary>
        public void Dispose()
        {
            if (core_ != System.IntPtr.Zero)
            {
                // Only the reference is cleared; this class never frees the core. After Dispose,
                // further calls pass a zero core.
                core_ = IntPtr.Zero;
            }

            GC.SuppressFinalize(this);
        }
	}
}
