/*
 * Converts download-related execution-plan events into a DownloadState: before-download gives
 * Downloading, after-download Succeeded, and download-failed Failed; any other event yields
 * DownloadState's default value.
 */
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.SfdAgent.Hub
{
    public static class ExecutionPlanEventIdExtensions
    {
        public static DownloadState ToDownloadState(this ExecutionPlanEventId eventId)
        {
            switch (eventId)
            {
                case ExecutionPlanEventId.BeforeDownload:
                    return DownloadState.Downloading;
                case ExecutionPlanEventId.AfterDownload:
                    return DownloadState.Succeeded;
                case ExecutionPlanEventId.DownloadFailed:
                    return DownloadState.Failed;
                default:
                    return default; // the message's default, Downloading
            }
        }
    }
}
