namespace Ps2Interpreter
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Loads and unloads native libraries.
    /// </summary>
    internal static class LibraryManager
    {
        /// <summary>
        /// Loads a native library.
        /// </summary>
        /// <param name="libraryPath">The library path.</param>
        /// <returns>The library handle, IntPtr.Zero if it can't be loaded.</returns>
        public static IntPtr LibraryLoader(string libraryPath)
        {
            IntPtr handle;
            return NativeLibrary.TryLoad(libraryPath, out handle) ? handle : IntPtr.Zero;
        }

        /// <summary>
        /// Unloads a native library.
        /// </summary>
        /// <param name="handle">The library handle.</param>
        public static void LibraryUnLoader(IntPtr handle)
        {
            NativeLibrary.Free(handle);
        }
    }
}
