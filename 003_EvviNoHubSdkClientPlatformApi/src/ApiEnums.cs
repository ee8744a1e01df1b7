#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace EvviNo.Hub.Sdk.ClientPlatform.Api {
#region Enums
/// <summary>
/// Cache Action Types
/// </summary>
  public enum CacheActionType {
    [pbr::OriginalName("CACHE_ACTION_TYPE_NONE")] None = 0,
    [pbr::OriginalName("CACHE_ACTION_TYPE_CONFIGURE")] Configure = 1,
    [pbr::OriginalName("CACHE_ACTION_TYPE_GET")] Get = 2,
    [pbr::OriginalName("CACHE_ACTION_TYPE_SET")] Set = 3,
    [pbr::OriginalName("CACHE_ACTION_TYPE_DELETE")] Delete = 4,
    [pbr::OriginalName("CACHE_ACTION_TYPE_HASH")] Hash = 5,
    [pbr::OriginalName("CACHE_ACTION_TYPE_EXISTS")] Exists = 6,
  }

  /// <summary>
  /// Cache Event Types
  /// </summary>
  public enum CacheEventType {
    [pbr::OriginalName("CACHE_EVENT_TYPE_NONE")] None = 0,
    [pbr::OriginalName("CACHE_EVENT_TYPE_CHANGED")] Changed = 1,
  }

  /// <summary>
  /// Client Settings Status
  /// </summary>
  public enum ClientSettingsStatus {
    [pbr::OriginalName("CLIENT_SETTINGS_STATUS_NONE")] None = 0,
    [pbr::OriginalName("CLIENT_SETTINGS_STATUS_SUCCESS")] Success = 1,
    [pbr::OriginalName("CLIENT_SETTINGS_STATUS_PENDING")] Pending = 2,
    [pbr::OriginalName("CLIENT_SETTINGS_STATUS_ERROR")] Error = 3,
    /// <summary>
    /// Error status code when the client action was not successful as the settings
    /// </summary>
    [pbr::OriginalName("CLIENT_SETTINGS_STATUS_ERROR_REJECTED")] ErrorRejected = 4,
  }

  /// <summary>
  /// Host connection state
  /// </summary>
  public enum HostConnectionState {
    [pbr::OriginalName("HOST_CONNECTION_STATE_NONE")] None = 0,
    /// <summary>
    /// The following values indicate the host is in a state to process requests
    /// </summary>
    [pbr::OriginalName("HOST_CONNECTION_STATE_CONNECTED")] Connected = 1,
    /// <summary>
    /// An error occurred that was not handled
    /// </summary>
    [pbr::OriginalName("HOST_CONNECTION_STATE_ERROR")] Error = 2,
    /// <summary>
    /// The following values indicate the error handling state,
    /// the Error code should also be set to indicate the reason for the error
    /// The Connection Closed would mean a communication error with the host
    /// </summary>
    [pbr::OriginalName("HOST_CONNECTION_STATE_ERROR_CONNECTION_CLOSED")] ErrorConnectionClosed = 3,
    /// <summary>
    /// The Host Not Reachable is not specific to communication errors with the host
    /// </summary>
    [pbr::OriginalName("HOST_CONNECTION_STATE_ERROR_HOST_NOT_REACHABLE")] ErrorHostNotReachable = 4,
    /// <summary>
    /// The Host Rejected Connection is an error that can occur when the pending flag is used so the client can decide if it wants to accept specific connection pending approval.
    /// </summary>
    [pbr::OriginalName("HOST_CONNECTION_STATE_ERROR_HOST_REJECTED_CONNECTION")] ErrorHostRejectedConnection = 5,
    [pbr::OriginalName("HOST_CONNECTION_STATE_ERROR_PENDING_SETTINGS")] ErrorPendingSettings = 6,
    [pbr::OriginalName("HOST_CONNECTION_STATE_ERROR_HOST_NOT_VALID")] ErrorHostNotValid = 7,
  }

  /// <summary>
  /// ClientPlatform protocol identifiers
  /// </summary>
  public enum IpcProtocol {
    [pbr::OriginalName("IPC_PROTOCOL_GRPC")] Grpc = 0,
    [pbr::OriginalName("IPC_PROTOCOL_APP_SERVICES")] AppServices = 1,
    [pbr::OriginalName("IPC_PROTOCOL_NAMED_PIPES")] NamedPipes = 2,
  }

#endregion
}
#pragma warning restore 1591, 0612
#endregion Designer generated code
