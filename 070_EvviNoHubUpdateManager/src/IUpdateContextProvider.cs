using VELVEREN.Win32.Interop.Interfaces;
using Microsoft.Extensions.Logging;
using System;

namespace EvviNo.Hub.UpdateManager
{
  /// <summary>
  /// Holds the saved progress of one version upgrade, so attempts, state and errors outlive a
  /// restart and can be reported.
  /// </summary>
  public interface IUpdateContextProvider
  {
    ILogger Logger { get; }
    bool IsImageScenario { get; set; }

    /// <summary>
    /// Version of the Hub (upgrade) we're attempting to update to
    /// </summary>
    string UpdateVersion { get; set; }

    /// <summary>
    /// The number of update attempts for this version upgrade so far
    /// </summary>
    Int32 UpdateAttempts { get; set; }

    /// <summary>
    /// Error kind from the latest attempt, paired with the free-text description below.
    /// </summary>
    UpdateError ErrorType { get; set; }
    string ErrorDescription { get; set; }
    /// <summary>
    /// Download timestamps let retries be spaced out instead of repeated at once.
    /// </summary>
    DateTimeOffset LastDownloadAttempt { get; set; }
    DateTimeOffset NextDownloadAttempt { get; set; }

    /// <summary>
    /// The version (or stage) last reported via the Hub Provider REST endpoint.
    /// </summary>
    string LastReportedHubVersion { get; set; }
    /// <summary>
    /// Overall status spans the whole upgrade, while state status covers only the current state.
    /// </summary>
    UpdateState State { get; set; }
    UpdateStatus OverallStatus { get; set; }
    UpdateStatus StateStatus { get; set; }

    void SetState(UpdateState state);
    void SetState(UpdateState state, UpdateStatus status);
    /// <summary>
    /// The flag chooses whether the snapshot used by LoadLast is updated as the context is cleared.
    /// </summary>
    void ClearContext(bool updateLastContext);
    UpdateContext Load();
    /// <summary>
    /// Returns the snapshot written by SaveToLast rather than the working context.
    /// </summary>
    UpdateContext LoadLast();
    void Save(UpdateContext updateContext);
    void SaveToLast();
  }
}
