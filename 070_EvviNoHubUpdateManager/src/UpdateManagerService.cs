using VELVEREN.Win32.AgentDataStore.Repositories.Interfaces;
using VELVEREN.Win32.Agent.Entity.Logging;
using EvviNo.Hub.UpdateManager.Bits;
using VELVEREN.Win32.Interop.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Text.Json;
using EvviNo.Hub.Common;
using VELVEREN.Win32.Utilities;

namespace EvviNo.Hub.UpdateManager
{
  public enum UpdateError
  {
    /// <summary>
    /// No error recorded for the current attempt.
    /// </summary>
    None,

    /// <summary>
    /// An update exists, but we've deferred the downloading until later
    /// </summary>
    DeferUpdate,

    /// <summary>
    /// An unknown error occurred
    /// </summary>
    Unknown,

    /// <summary>
    /// Determination of whether an update existed or not yet
    /// </summary>
    NoUpdateAvailable,

    /// <summary>
    /// Preconditions such as enough disk space for download/staging weren't satisfied
    /// </summary>
    PreconditionFailure,

    /// <summary>
    /// An error occurred during update setup
    /// </summary>
    Setup,

    /// <summary>
    /// Network connectivity issue occurred while attempting to check for or download updates
    /// </summary>
    NetworkUnavilable,

    /// <summary>
    /// Check whether the failure was sustained over several days/weeks
    /// </summary>
    DownloadError,

    /// <summary>
    /// Version string had invalid format, e.g. "xyz"
    /// </summary>
    InvalidVersion,

    /// <summary>
    /// Update wasn't signed by a trusted, internal origin
    /// </summary>
    InvalidSignature,

    /// <summary>
    /// Execution of the updater failed
    /// </summary>
    Execution,

    /// <summary>
    /// Device has been requested for reboot
    /// </summary>
    Shutdown,

    /// <summary>
    /// Fetching the upgrade details failed, as distinct from downloading the package itself.
    /// </summary>
    UpdateRetrievalError,
  }

  /// <summary>
  /// Steps of one upgrade: Initializing, then Staging, then Executing, then Completing; None is the
  /// resting state between upgrades.
  /// </summary>
  public enum UpdateState
  {
    /// <summary>
    /// No update currently running, resting state
    /// </summary>
    None,

    /// <summary>
    /// Updater is initializing: Checking for updates
    /// </summary>
    Initializing,

    /// <summary>
    /// Updater is staging: Downloading the update
    /// </summary>
    Staging,

    /// <summary>
    /// Updater is executing: Installing the update
    /// </summary>
    Executing,

    /// <summary>
    /// Updater is completing updates: Resting state, or to indicate success
    /// </summary>
    Completing,
  }

  /// <summary>
  /// Progress within a single state or across the whole upgrade, as tracked by the context.
  /// </summary>
  public enum UpdateStatus
  {
    Unstarted,
    Started,
    /// <summary>
    /// The step is being attempted again after an earlier try did not succeed.
    /// </summary>
    Retrying,
    Completed,
    Failed
  }
}
