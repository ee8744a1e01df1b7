/*
 * Maps an app validation result to a COMPLETED or FAILED status for an install or uninstall
 * action, with one mapping for each direction. Any code not named as a success in a mapping falls
 * to FAILED.
 */
namespace EvviNo.Hub.DeviceManagementResources.Extensions
{
    using EvviNo.Hub.DeviceManagementResources.Entities;
    using EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities;

    public static class ValidationStatusCodeExtensions
    {
        /// <summary>
        /// Deferred, queued and installed all count as success. Every other code, including any not
        /// listed, is FAILED.
        /// </summary>
        public static ResourceActionStatus ToResourceActionStatusForInstall(this ValidationStatusCode statusCode)
        {
            switch (statusCode)
            {
                case ValidationStatusCode.ApplicationsDeferredInstall:
                case ValidationStatusCode.ApplicationQueueForInstall:
                case ValidationStatusCode.ApplicationInstalled:
                    return ResourceActionStatus.COMPLETED;

                case ValidationStatusCode.ApplicationQueueForInstallFailed:
                case ValidationStatusCode.ApplicationBlocked:
                default:
                    return ResourceActionStatus.FAILED;
            }
        }

        /// <summary>
        /// Only uninstalled and queued-for-uninstall succeed, so an install-side code such as
        /// ApplicationInstalled maps to FAILED here.
        /// </summary>
        public static ResourceActionStatus ToResourceActionStatusForUninstall(this ValidationStatusCode statusCode)
        {
            switch (statusCode)
            {
                case ValidationStatusCode.ApplicationUninstalled:
                case ValidationStatusCode.ApplicationQueueForUninstall:
                    return ResourceActionStatus.COMPLETED;

                case ValidationStatusCode.ApplicationQueueForUnInstallFailed:
                default:
                    return ResourceActionStatus.FAILED;
            }
        }
    }
}
