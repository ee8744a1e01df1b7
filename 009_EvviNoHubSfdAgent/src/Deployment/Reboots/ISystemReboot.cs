using System;

namespace EvviNo.Hub.SfdAgent.Deployment.Reboots
{
    public interface ISystemReboot
    {
        /// <summary>
        /// Calls the functions in order to inform the OS to reboot for these apps. This will call InformMdmOfRebootReason => RebootWithTimeout => UpdateState
        /// </summary>
        /// <param name="apps">App id, version, and reboot method sent from Hub Service.</param>
        /// <param name="flags">Reboot type. e.g RebootNow.</param>
        /// <param name="timeout">Number of minutes to wait before starting a reboot.</param>
        /// <param name="deadline">UTC timestamp of the absolute deadline (a timestamp &lt;= now indicates that the reboot deadline was reached).</param>
        /// <returns>bool</returns>
        bool AppsRequireReboot((Guid vendorId, string appName, uint revision)[] apps, uint flags, uint timeout, ulong deadline);

        /// <summary>
        /// Calls the function in order to inform the MDM server that a reboot has successfully occured.
        /// </summary>
        /// <param name="apps">App id, version, and reboot method sent from Hub Service.</param>
        void AppsInstalledOnReboot((Guid vendorId, string appName, uint revision)[] apps);

        bool CancelAppsReboot((Guid vendorId, string appName, uint revision)[] apps, uint reasonCode);
    }
}
