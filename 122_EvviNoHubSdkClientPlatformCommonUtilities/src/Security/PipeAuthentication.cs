using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.SafeHandles;

namespace EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Security
{
    /// <summary>
    /// Finds out which program is at the other end of a named pipe.
    /// </summary>
    public class PipeAuthentication
    {
        private const int SolSocket = 1;
        private const int SoPeerCred = 17;

        /// <summary>
        /// Full path of the executable of the process connected to the pipe; empty when it cannot be told.
        /// A program run by a runtime host (mono, dotnet) is named by the assembly the host runs.
        /// </summary>
        public string GetClientExecutablePath(SafePipeHandle pipeHandle)
        {
            try
            {
                if (pipeHandle == null || pipeHandle.IsInvalid || pipeHandle.IsClosed)
                    return string.Empty;

                var processId = GetClientProcessId(pipeHandle);
                if (processId <= 0)
                    return string.Empty;

                return GetExecutablePath(processId);
            }
            catch (Exception ex)
            {
                Utils.Logger?.LogWarning(ex, "{currentMethod} | Client executable not found.", Utils.GetCurrentMethod());
                return string.Empty;
            }
        }

        /// <summary>
        /// Id of the process at the other end of a pipe; 0 when it cannot be told.
        /// </summary>
        public static int GetClientProcessId(SafePipeHandle pipeHandle) =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? GetWindowsClientProcessId(pipeHandle) : GetUnixClientProcessId(pipeHandle);

        /// <summary>
        /// Full path of the executable of a process; off Windows, of the assembly a runtime host (mono, dotnet) runs.
        /// </summary>
        public static string GetExecutablePath(int processId) =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                ? Process.GetProcessById(processId).MainModule?.FileName ?? string.Empty
                : GetUnixExecutablePath(processId);

        private static int GetWindowsClientProcessId(SafePipeHandle pipeHandle) =>
            GetNamedPipeClientProcessId(pipeHandle, out var processId) ? (int)processId : 0;

        private static int GetUnixClientProcessId(SafePipeHandle pipeHandle)
        {
            // struct ucred { pid_t pid; uid_t uid; gid_t gid; }
            var credentials = new int[3];
            var length = credentials.Length * sizeof(int);
            return getsockopt(pipeHandle.DangerousGetHandle().ToInt32(), SolSocket, SoPeerCred, credentials, ref length) == 0 ? credentials[0] : 0;
        }

        private static string GetUnixExecutablePath(int processId)
        {
            var executable = ReadLink($"/proc/{processId}/exe");
            var name = Path.GetFileName(executable);
            if (!name.StartsWith("mono", StringComparison.Ordinal) && name != "dotnet")
                return executable;

            var arguments = File.ReadAllText($"/proc/{processId}/cmdline").Split('\0');
            // mono-service.exe is itself a host: the service is the assembly it runs.
            var assembly = arguments.Skip(1).FirstOrDefault(a => (a.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) || a.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                && !Path.GetFileName(a).Equals("mono-service.exe", StringComparison.OrdinalIgnoreCase));
            return assembly == null ? executable : Path.GetFullPath(Path.Combine(ReadLink($"/proc/{processId}/cwd"), assembly));
        }

        private static string ReadLink(string path)
        {
            var buffer = new byte[4096];
            var length = readlink(path, buffer, buffer.Length);
            return length > 0 ? Encoding.UTF8.GetString(buffer, 0, length) : string.Empty;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetNamedPipeClientProcessId(SafePipeHandle pipe, out uint clientProcessId);

        [DllImport("libc", SetLastError = true)]
        private static extern int getsockopt(int socket, int level, int optionName, int[] optionValue, ref int optionLength);

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);
    }
}
