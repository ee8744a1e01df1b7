using System.IO.Pipes;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation
{
    /// <summary>
    /// Creates the server ends of the agent's named pipes (both directions).
    /// </summary>
    public class NamedPipeServerStreamFactory : INamedPipeServerStreamFactory
    {
        public INamedPipeServerStream CreatePipeServerStream(string pipeName, int maxNumberOfServerInstances, PipeTransmissionMode transmissionMode, PipeOptions options, int inbuffersize, int outbuffersize, PipeSecurity pipeSecurity)
        {
            return new NamedPipeServerStreamWrapper(new NamedPipeServerStream(pipeName, PipeDirection.InOut, maxNumberOfServerInstances, transmissionMode, options, inbuffersize, outbuffersize, pipeSecurity));
        }
    }
}
