using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace DalvoVel
{
    /// <summary>
    /// A file opened and written through kernel32. The file must already exist: the constructor
    /// and Open use OPEN_EXISTING, so opening it for write never empties it.
    /// </summary>
    public class WinApiFile
    {
        public enum DesiredAccess : uint
        {
            GENERIC_READ = 0x80000000,
            GENERIC_WRITE = 0x40000000
        }

        private const uint OPEN_EXISTING = 3;
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        private readonly string path;
        private IntPtr handle = IntPtr.Zero;

        /// <summary>
        /// Keeps the path and opens the file with the given access.
        /// </summary>
        public WinApiFile(string path, DesiredAccess access)
        {
            this.path = path;
            Open(access);
        }

        /// <summary>
        /// Opens the same file again, for example for write after Close. Throws when it cannot.
        /// </summary>
        public void Open(DesiredAccess access)
        {
            handle = CreateFile(path, (uint)access, 0, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
            if (handle == INVALID_HANDLE_VALUE)
            {
                handle = IntPtr.Zero;
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// Writes the first count bytes of data at the current position. Throws when it cannot.
        /// </summary>
        public void Write(byte[] data, uint count)
        {
            uint written;
            if (!WriteFile(handle, data, count, out written, IntPtr.Zero))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// Closes the handle; closing again does nothing.
        /// </summary>
        public void Close()
        {
            if (handle != IntPtr.Zero)
            {
                CloseHandle(handle);
                handle = IntPtr.Zero;
            }
        }
    }
}
