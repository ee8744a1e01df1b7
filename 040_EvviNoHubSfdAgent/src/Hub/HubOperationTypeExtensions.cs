using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.SfdAgent.Hub
{
    public static class HubOperationTypeExtensions
    {
        /// <summary>
        /// Any operation type without a matching HubApi action maps to None instead of throwing.
        /// </summary>
        public static OperationType ToHubApiAction(this Deployment.OperationType operationType)
        {
            switch (operationType)
            {
                case Deployment.OperationType.Install:
                    return OperationType.Install;

                case Deployment.OperationType.Uninstall:
                    return OperationType.Uninstall;

                case Deployment.OperationType.Detect:
                    return OperationType.Detect;

                default:
                    return OperationType.None;
            }
        }
    }
}
