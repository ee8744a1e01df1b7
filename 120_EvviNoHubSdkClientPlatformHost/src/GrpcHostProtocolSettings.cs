using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host
{
  /// <summary>
  /// Holds settings to the GRPC implementation of the host interface
  /// </summary>
  public class GrpcHostProtocolSettings : IHostProtocol
  {
    /// <summary>
    /// Gets the protocol type
    /// </summary>
    public IpcProtocol ProtocolType => IpcProtocol.GRPC;

    /// <summary>
    /// Gets or sets the host address for the GRPC protocol, only used in conjuction with the IpcProtocol.GRPC protocol
    /// </summary>
    public string HostAddress { get; set; }

    /// <summary>
    /// Gets or sets the host port for the GRPC protocol, only used in conjuction with the IpcProtocol.GRPC protocol
    /// </summary>
    public string HostPort { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating if logging and runtime output should be included on the console stream
    /// </summary>
    public bool EnableLogging { get; set; }
  }
}
