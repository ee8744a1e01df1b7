/*
 * Describes the state of one update run: the version, the attempt count, the error kind and text,
 * the download attempt times, and the current stage with its own status beside an overall status.
 * SetState moves the stage, and Save and Load store and restore an UpdateContext. A separate last
 * snapshot is handled by SaveToLast and LoadLast, and ClearContext takes a flag for it.
 */
using System;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.UpdateManager
{
    public interface IUpdateContextProvider
    {
        ILogger Logger { get; }

        bool IsImageScenario { get; set; }
        string UpdateVersion { get; set; }
        int UpdateAttempts { get; set; }
        UpdateError ErrorType { get; set; }
        string ErrorDescription { get; set; }
        DateTimeOffset LastDownloadAttempt { get; set; }
        DateTimeOffset NextDownloadAttempt { get; set; }
        string LastReportedHubVersion { get; set; }
        UpdateState State { get; set; }
        UpdateStatus OverallStatus { get; set; }
        UpdateStatus StateStatus { get; set; }

        void SetState(UpdateState state);

        void SetState(UpdateState state, UpdateStatus status);

        void ClearContext(bool updateLastContext);

        UpdateContext Load();

        UpdateContext LoadLast();

        void Save(UpdateContext updateContext);

        void SaveToLast();
    }
}
