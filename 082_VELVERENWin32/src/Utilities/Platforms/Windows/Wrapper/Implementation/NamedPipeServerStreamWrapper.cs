using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation
{
    /// <summary>
    /// <see cref="INamedPipeServerStream"/> over a <see cref="NamedPipeServerStream"/>.
    /// </summary>
    public class NamedPipeServerStreamWrapper : INamedPipeServerStream
    {
        public NamedPipeServerStreamWrapper(NamedPipeServerStream serverStream)
        {
            ServerStream = serverStream;
        }

        public NamedPipeServerStream ServerStream { get; }

        public Task WaitForConnectionAsync(CancellationToken cancellationToken)
        {
            return ServerStream.WaitForConnectionAsync(cancellationToken);
        }

        /// <summary>
        /// Process id of the connected client, 0 when Windows cannot tell it.
        /// </summary>
        public uint GetNamedPipeClientProcessId()
        {
            return GetNamedPipeClientProcessId(ServerStream.SafePipeHandle, out var processId) ? processId : 0;
        }

        public void Close()
        {
            ServerStream.Close();
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetNamedPipeClientProcessId(SafePipeHandle pipe, out uint clientProcessId);
    }
}
