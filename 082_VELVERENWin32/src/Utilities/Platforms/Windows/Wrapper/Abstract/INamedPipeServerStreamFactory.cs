/*
 * Builds a wrapped named pipe server stream from the pipe name, instance limit, transmission mode,
 * options, buffer sizes and access security.
 */
using System.IO.Pipes;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract
{
    public interface INamedPipeServerStreamFactory
    {
        INamedPipeServerStream CreatePipeServerStream(string pipeName, int maxNumberOfServerInstances, PipeTransmissionMode transmissionMode, PipeOptions options, int inbuffersize, int outbuffersize, PipeSecurity pipeSecurity);
    }
}
