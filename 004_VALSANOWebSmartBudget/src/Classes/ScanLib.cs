using System;
using System.Runtime.InteropServices;


namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Imports from kernel32 for loading a native library and getting the address of one of its
    /// functions.
    /// </summary>
    internal static class ScanLib
    {
        [DllImport("kernel32", EntryPoint = "LoadLibrary")]
        internal static extern IntPtr LoadLibrary(string lpLibFileName);

        /// <summary>
        /// The return type is a 32-bit int, so the address only fits in a 32-bit process.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi, EntryPoint = "GetProcAddress")]
        internal static extern int GetProcAddress(IntPtr hModule, string lpProcName);
    }
}
