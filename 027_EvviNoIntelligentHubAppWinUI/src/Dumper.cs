/*
 * Writes a full-memory minidump of the running process into a given directory, after deleting
 * every existing .dmp file in that directory. CollectDump builds a timestamped file name, opens
 * the file, and passes its handle to the Dbghelp MiniDumpWriteDump call along with the current
 * process handle and id from kernel32. If the native call reports failure, a Win32Exception
 * carrying the last Win32 error code is thrown. The file stream is disposed either way by its
 * using declaration.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace EvviNo.IntelligentHub.App.WinUI
{
    internal class Dumper
    {
        /// <summary>
        /// Passed as the dump type so the dump includes all readable memory of the process, which
        /// makes the file large.
        /// </summary>
        private static readonly int MiniDumpWithFullMemory = 0x00000002;

        /// <summary>
        /// SetLastError = true is needed so Marshal.GetLastWin32Error returns the error code set by
        /// this call, not by a later one.
        /// </summary>
        [DllImport("Dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(
            SafeProcessHandle hProcess,
            uint processId,
            SafeFileHandle hFile,
            int dumpType,
            IntPtr exceptionParam,
            IntPtr userStreamParam,
            IntPtr callbackParam);

        [DllImport("kernel32.dll")]
        private static extern SafeProcessHandle GetCurrentProcess();

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentProcessId();

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        public static void CollectDump(string path, string fileName)
        {
            // The name is fileName, a hyphen, then the UTC time with dots between fields down to
            // milliseconds, then ".dmp".
            var dumpPath = Path.Combine(path, fileName + "-" + DateTime.UtcNow.ToString("yyyy.MM.dd.HH.mm.ss.fff") + ".dmp");
            // Every .dmp file in the directory is removed, whatever its prefix, so a successful
            // call leaves exactly one dump there.
            foreach (var file in Directory.GetFiles(path, "*.dmp"))
            {
                File.Delete(file);
            }

            // FileMode.Create makes a new file or truncates an existing one.
            using var fs = new FileStream(dumpPath, FileMode.Create);
            var currentProcess = GetCurrentProcess();
            var currentProcessId = GetCurrentProcessId();
            // The exception, user stream and callback parameters are passed as null pointers, so
            // the dump carries no exception record.
            var dumpWriteDumpResult = MiniDumpWriteDump(
                currentProcess,
                currentProcessId,
                fs.SafeFileHandle,
                MiniDumpWithFullMemory,
                IntPtr.Zero,
                IntPtr.Zero,
                IntPtr.Zero);
            // On failure the error values are read and a Win32Exception is thrown.
            if (!dumpWriteDumpResult)
            {
                var lastWin32Error = Marshal.GetLastWin32Error();
                var lastPInvokeError = Marshal.GetLastPInvokeError();
                var winHrForLastWin32Error = Marshal.GetHRForLastWin32Error();
                var lastSystemError = Marshal.GetLastSystemError();
                throw new System.ComponentModel.Win32Exception(lastWin32Error);
            }
#pragma warning disable CA1835
            fs.Flush();
#pragma warning restore
            fs.Close();
        }
    }
}
