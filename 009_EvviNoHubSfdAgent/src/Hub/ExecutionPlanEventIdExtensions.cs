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
                case ExecutionPlanEventId.DownloadAppContentStarted:
                    return DownloadState.Started;
                case ExecutionPlanEventId.DownloadAppContentComplete:
                    return DownloadState.Complete;
                case ExecutionPlanEventId.DownloadAppContentError:
                    return DownloadState.Error;
                default:
                    return DownloadState.Unknown;
            }
        }
    }
}
