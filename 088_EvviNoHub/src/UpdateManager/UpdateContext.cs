/*
 * Defines the error kinds, stages and statuses used to record an update run's progress.
 */
namespace EvviNo.Hub.UpdateManager
{
    public enum UpdateError
    {
        /// <summary>
        /// None is listed first, so it is value zero and the enum's default.
        /// </summary>
        None,
        DeferUpdate,
        Unknown,
        NoUpdateAvailable,
        PreconditionFailure,
        Setup,
        NetworkUnavilable,
        DownloadError,
        InvalidVersion,
        InvalidSignature,
        Execution,
        Shutdown,
        UpdateRetrievalError
    }

    public enum UpdateState
    {
        None,
        Initializing,
        Staging,
        Executing,
        Completing
    }

    public enum UpdateStatus
    {
        Unstarted,
        Started,
        Retrying,
        Completed,
        Failed
    }
}
