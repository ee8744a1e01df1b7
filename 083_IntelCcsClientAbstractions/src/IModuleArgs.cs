/*
 * Per-run inputs handed to a module: target API, device, forcing flag, log level, properties and
 * token source.
 */
using System;

namespace Intel.Ccs.Client.Abstractions
{
  public interface IModuleArgs
  {
    Uri TargetApi { get; }
    string DeviceId { get; }
    bool IsForcedExecution { get; }
    LogLevel LogLevel { get; }
    IModuleExecutionProperties Properties { get; }
    IBearerToken BearerToken { get; }
  }
}
