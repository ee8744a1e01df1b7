using Microsoft.Extensions.Logging;
using System;

namespace EvviNo.Hub.UpdateManager
{
    /// <summary>
    /// Defines a contract which provides changes and fetches info related to update properties stored on Update Context
    /// </summary>
    public interface IUpdateContextProvider
    {
        /// <summary>
        /// Logger instance for logging
        /// </summary>
        ILogger Logger { get; }

        /// <summary>
        /// Property to specify if current update is a image sceanrio
        /// </summary>
        bool IsImageScenario { get; set; }

        /// <summary>
        /// Specifies the version that will be updated to
        /// </summary>
        string UpdateVersion { get; set; }

        /// <summary>
        /// The number of attempts to retry.
        /// </summary>
        int UpdateAttempts { get; set; }

        /// <summary>
        /// Type of the error that happened
        /// </summary>
        UpdateError ErrorType { get; set; }

        /// <summary>
        /// Description of the error that happened
        /// </summary>
        string ErrorDescription { get; set; }

        /// <summary>
        /// Properties related to retry logic
        /// </summary>
        DateTimeOffset LastDownloadAttempt { get; set; }

        /// <summary>
        /// Specifies the next attempt time for retry
        /// </summary>
        DateTimeOffset NextDownloadAttempt { get; set; }

        /// <summary>
        /// Last reported version to Hub Service
        /// </summary>
        string LastReportedHubVersion { get; set; }

        /// <summary>
        /// Update State between the values defined by <see cref="UpdateState"/>
        /// </summary>
        UpdateState State { get; set; }

        /// <summary>
        /// Specifies the overall status of the update
        /// </summary>
        UpdateStatus OverallStatus { get; set; }

        /// <summary>
        /// Specifies the status for the update state, example Executing, Failed, Updated, Completed etc.
        /// </summary>
        UpdateStatus StateStatus { get; set; }

        /// <summary>
        /// Sets the Update context state to given state
        /// </summary>
        void SetState(UpdateState state);

        /// <summary>
        /// Sets the Update context status to given state and status
        /// </summary>
        /// <param name="state"></param>
        /// <param name="status"></param>
        void SetState(UpdateState state, UpdateStatus status);

        /// <summary>
        /// Resets Update context to default
        /// </summary>
        void ClearContext(bool updateLastContext);

        /// <summary>
        /// Reads Update Context file
        /// </summary>
        UpdateContext Load();

        /// <summary>
        /// Reads the last update context
        /// </summary>
        UpdateContext LoadLast();

        /// <summary>
        /// Writes values stored in updateContext to file 
        /// </summary>
        void Save(UpdateContext updateContext);

        /// <summary>
        /// Stores status of current update context to status of last update context
        /// </summary>
        void SaveToLast();
    }
}
