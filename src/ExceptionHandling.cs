/*
 * Writes a full-memory minidump of the current process to a file beside the entry assembly when
 * the unhandled-exception handler runs, through the Dbghelp and kernel32 calls declared here.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;

namespace DalvoVel
{
    public static class ExceptionHandling
    {
        [DllImport("Dbghelp.dll")]
        private static extern bool MiniDumpWriteDump(
        IntPtr hProcess,
        uint ProcessId,
        IntPtr hFile,
        int DumpType,
        ref MINIDUMP_EXCEPTION_INFORMATION ExceptionParam,
        IntPtr UserStreamParam,
        IntPtr CallbackParam);

    [DllImport("kernel32.dll")]
    private static extern IntPtr GetCurrentProcess();

    [DllImport("kernel32.dll")]
    private static extern uint GetCurrentProcessId();

    [DllImport("kernel32.dll")]
    private static extern uint GetCurrentThreadId();

        /// <summary>
        /// Sequential layout with Pack = 4 keeps field offsets as MiniDumpWriteDump reads them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct MINIDUMP_EXCEPTION_INFORMATION
        {
            public uint ThreadId;
            public IntPtr ExceptionPointers;
            public int ClientPointers;
        }

        /// <summary>
        /// MINIDUMP_TYPE value 2 includes all accessible process memory, so dumps can be as large
        /// as the process.
        /// </summary>
        private static readonly int MiniDumpWithFullMemory = 2;

        public static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            string filename = Assembly.GetEntryAssembly().Location;
            // Name is the assembly path plus _dd.MM.yyyy.HH.mm.ss.dmp; FileMode.Create overwrites
            // a dump from the same second.
            string pFilePath = filename + "_" + DateTime.Now.ToString("dd.MM.yyyy.HH.mm.ss") + ".dmp";

            FileStream FileStream = new FileStream(
                pFilePath,
                FileMode.Create);

            MINIDUMP_EXCEPTION_INFORMATION _MINIDUMP_EXCEPTION_INFORMATION = new MINIDUMP_EXCEPTION_INFORMATION();
            // ClientPointers = 1 marks ExceptionPointers as an address inside the dumped process,
            // which holds because the process dumps itself.
            _MINIDUMP_EXCEPTION_INFORMATION.ClientPointers = 1;
            _MINIDUMP_EXCEPTION_INFORMATION.ExceptionPointers = Marshal.GetExceptionPointers();
            _MINIDUMP_EXCEPTION_INFORMATION.ThreadId = GetCurrentThreadId();

            MiniDumpWriteDump(
                GetCurrentProcess(),
                GetCurrentProcessId(),
                FileStream.SafeFileHandle.DangerousGetHandle(),
                MiniDumpWithFullMemory,
                ref _MINIDUMP_EXCEPTION_INFORMATION,
                IntPtr.Zero,
                IntPtr.Zero);

            FileStream.Close();
        }
    }
}
