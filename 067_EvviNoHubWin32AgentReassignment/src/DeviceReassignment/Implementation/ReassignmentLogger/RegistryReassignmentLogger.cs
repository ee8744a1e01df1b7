/*
 * Records a failed reassignment attempt in the registry under a subkey named by the user's SID
 * inside the device checkout history key. It stores the attempt time and a "False" status. The
 * work is synchronous, so it returns an already completed task, and any exception is logged rather
 * than rethrown.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;
using VELVEREN.Win32.Utilities.RegistryManager;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.ReassignmentLogger
{
    /// <summary>
    /// Writes failed attempt details to registry.
    /// </summary>
    internal class RegistryReassignmentLogger : IReassignmentFailureAction
    {
        private readonly IRegistryManager registryManager;
        private readonly ILogger<RegistryReassignmentLogger> logger;

        /// <summary>
        /// Constructor of <see cref="RegistryReassignmentLogger"/>
        /// </summary>
        /// <param name="registryManager">The Registry Manager instance.</param>
        /// <param name="logger">Logger instance for logging messages.</param>
        public RegistryReassignmentLogger(IRegistryManager registryManager, ILogger<RegistryReassignmentLogger> logger)
        {
            this.registryManager = registryManager;
            this.logger = logger;
        }

        /// <summary>
        /// Writes log to registry.
        /// </summary>
        public Task HandleFailureAsync(ReassignmentContext context)
        {
            try
            {
                // The history key and the per-SID key below it are both obtained through
                // CreateSubKey, so a first failure for a SID can still be recorded.
                using (var checkoutHistoryKey = registryManager.CreateSubKey("SOFTWARE\\LANVAREN\\DeviceCheckoutHistory", true))
                {
                    // context.UserSid names the per-user subkey. A null context throws here, and
                    // the catch below logs it.
                    using (var hkDevice = registryManager.CreateSubKey(checkoutHistoryKey, context.UserSid, true))
                    {
                        // DateTime.UtcNow.ToString() uses the current culture's format, so how the
                        // stored timestamp looks depends on the machine's culture settings.
                        registryManager.SetValue(hkDevice, "SOFTWARE\\LANVARENLastAttempt", DateTime.UtcNow.ToString());
                        // false.ToString() yields "False", which marks the attempt as
                        // unsuccessful.
                        registryManager.SetValue(hkDevice, "SOFTWARE\\LANVARENStatus", false.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to update registry for device reassignment history");
            }

            // The write is synchronous, so a completed task is returned whether or not the
            // registry update succeeded.
            return Task.CompletedTask;
        }
    }
}
