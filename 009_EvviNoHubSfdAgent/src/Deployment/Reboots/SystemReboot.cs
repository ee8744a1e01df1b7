/*
 * Logs reboot notifications for apps without acting on them, and the results are fixed:
 * AppsRequireReboot always returns false and CancelAppsReboot always returns true.
 */
using System;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Deployment.Reboots
{
    public class SystemReboot : ISystemReboot
    {
        /// <inheritdoc />
        public void AppsInstalledOnReboot((Guid vendorId, string appName, uint revision)[] apps)
        {
            // Only the vendor id and name of apps[0] are read, so each method here needs a
            // non-empty array, and any further entries are ignored.
            Logger.TraceSource.Information($"App: {apps[0].vendorId.AsString(false)}: App: {apps[0].appName}");
        }

        /// <inheritdoc />
        public bool AppsRequireReboot((Guid vendorId, string appName, uint revision)[] apps, uint flags, uint timeout, ulong deadline)
        {
            Logger.TraceSource.Information($"App: {apps[0].vendorId.AsString(false)}: " +
                $"App: \"{apps[0].appName}\", timeout: {timeout}, deadline: {deadline}");

            return false;
        }

        /// <inheritdoc />
        public bool CancelAppsReboot((Guid vendorId, string appName, uint revision)[] apps, uint reasonCode)
        {
            Logger.TraceSource.Information($"App: {apps[0].vendorId.AsString(false)}: App: {apps[0].appName}");

            return true;
        }
    }
}
