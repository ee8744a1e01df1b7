using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Security;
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
        /// Process id of the connected client, 0 when it cannot be told.
        /// </summary>
        public uint GetNamedPipeClientProcessId()
        {
            return (uint)PipeAuthentication.GetClientProcessId(ServerStream.SafePipeHandle);
        }

        public void Close()
        {
            ServerStream.Close();
        }
    }
}
