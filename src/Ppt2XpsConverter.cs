// The PowerPoint-to-XPS converter ppt2xps.dll is a native DLL that is not part of this repository.
using System.Runtime.InteropServices;

namespace DalvoVel
{
    /// <summary>
    /// Imports of the native PowerPoint-to-XPS converter.
    /// </summary>
    public static class Ppt2XpsConverter
    {
        /// <summary>
        /// Prints the presentation strFileName to an .xps of the same name beside it. The caller
        /// passes 1 as bWait and opens that .xps right after the call returns.
        /// </summary>
        [DllImport("ppt2xps.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void PrintFileAsXps([MarshalAs(UnmanagedType.LPWStr)] string strFileName, int bWait, int nFileNameLength);
    }
}
