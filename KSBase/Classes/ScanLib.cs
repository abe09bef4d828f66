/*
 * Declares kernel32 LoadLibrary and GetProcAddress for loading a native DLL and finding an export
 * by name, passed as ANSI.
 */
using System;
using System.Runtime.InteropServices;


namespace VALSANO.Web.SmartBudget.Classes
{
    internal static class ScanLib
    {
        [DllImport("kernel32", EntryPoint = "LoadLibrary")]
        internal static extern IntPtr LoadLibrary(string lpLibFileName);

        [DllImport("kernel32", CharSet = CharSet.Ansi, EntryPoint = "GetProcAddress")]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);
    }
}
