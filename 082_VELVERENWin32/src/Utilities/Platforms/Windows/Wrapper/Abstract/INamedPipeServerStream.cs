/*
 * Wraps a server-side named pipe: it exposes the underlying stream, waits for a client connection
 * with cancellation, reads the connected client's process id and closes the pipe.
 */
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract
{
    public interface INamedPipeServerStream
    {
        /// <summary>
        /// Holds the instance for <see cref="NamedPipeServerStream"/>
        /// </summary>
        NamedPipeServerStream ServerStream { get; }
        
        Task WaitForConnectionAsync(CancellationToken cancellationToken);
        
        uint GetNamedPipeClientProcessId();
        
        void Close();
    }
}
