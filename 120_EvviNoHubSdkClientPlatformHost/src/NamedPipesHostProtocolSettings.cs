using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.NamedPipes;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host
{
  /// <summary>
  /// Holds settings to the named pipes implementation of the host interface
  /// </summary>
  public class NamedPipesHostProtocolSettings : IHostProtocol
  {
    /// <summary>
    /// Gets the protocol type
    /// </summary>
    public IpcProtocol ProtocolType => IpcProtocol.NamedPipes;

    /// <summary>
    /// Gets or sets the name of the prefix for the named pipes where the ringMask is added to this prefix to
    /// form the actual pipe name.  By default, The hub SDK implementing routine is used automatically by the
    /// static HostManager with the CreatePipe event instead of this setting
    /// </summary>
    public string PipeName { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating if logging and runtime output should be included on the console stream
    /// </summary>
    public bool EnableLogging { get; set; }

    /// <summary>
    /// Event to invoke to create a ServerPipe when a client connection is accepted
    /// </summary>
    public event CreatePipeEvent OnCreatePipe;

    /// <summary>
    /// Invoke the CreatePipe event
    /// </summary>
    /// <returns>A new ServerPipe instance for the connection</returns>
    public ServerPipe CreatePipe()
    {
      // With no handler attached, null is returned and the caller has to deal with getting no
      // pipe. With several handlers attached, only the last handler's pipe is returned.
      if (null != OnCreatePipe)
        return OnCreatePipe(PipeName);
      return null;
    }
  }
}
