using System.IO.Pipes;

namespace VELVEREN.Win32.BaselineGPO.Helper;

/// <summary>
/// Holds the server end of an anonymous pipe; the caller hands its client handle to a child
/// process and disposes the stream.
/// </summary>
public class AnonymousPipeServerStreamWrapper
{
    public AnonymousPipeServerStreamWrapper(PipeDirection direction, HandleInheritability inheritability, int bufferSize, PipeSecurity pipeSecurity)
    {
        ServerStream = new AnonymousPipeServerStream(direction, inheritability, bufferSize, pipeSecurity);
    }

    public AnonymousPipeServerStream ServerStream { get; }
}
