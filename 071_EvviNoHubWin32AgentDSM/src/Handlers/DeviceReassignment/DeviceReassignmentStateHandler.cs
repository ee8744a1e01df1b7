/*
 * Writes to the registry whether the device must be reassigned, judged from the server's
 * entitlements response. An Unauthorized failure sets the state to ForceDeviceReassignment, a
 * success clears it to an empty string, and any other failure leaves it unchanged.
 */
namespace EvviNo.Hub.Win32Agent.DSM.Handlers.DeviceReassignment
{
    using Microsoft.Extensions.Logging;
    using System;
    using EvviNo.Hub.Win32Agent.Common.FuncResult;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using VELVEREN.Win32.Utilities.RegistryManager;

    internal class DeviceReassignmentStateHandler : IDeviceReassignmentStateHandler
    {

        private readonly ILogger<DeviceReassignmentStateHandler> logger;
        private readonly IRegistryManager registryManager;

        public DeviceReassignmentStateHandler(IRegistryManager registryManager,
            ILogger<DeviceReassignmentStateHandler> logger) 
        {
            this.registryManager = registryManager;
            this.logger = logger;
        }

        /// <summary>
        /// Returns true once the key is opened or created and the check runs, even when nothing was
        /// written; returns false only when registry access throws.
        /// </summary>
        public bool UpdateForceDeviceReassignmentState(Result<ResourcesResponse> dsmEntitlementsResponse) 
        {
            try 
            {
                // The subkey is opened writable or created when absent, and both keys are disposed
                // after use.
                using (var baseKey = registryManager.OpenBaseKey())
                using (var subKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\DeviceReassignment", true) 
                    ?? registryManager.CreateSubKey(baseKey, @"SOFTWARE\LANVAREN\DeviceReassignment"))
                {
                    // IsFailure is tested first, so ErrorInfo is read only for failed results.
                    if (dsmEntitlementsResponse.IsFailure && dsmEntitlementsResponse.ErrorInfo.ErrorCode == ResultErrorCode.Unauthorized)
                    {
                        logger.LogInformation("Updating registry key for device reassignment state for device unauthorized on server.");
                        registryManager.SetValue(subKey, "DeviceReassignmentState", "ForceDeviceReassignment");
                    }
                    else if (dsmEntitlementsResponse.IsSuccess)
                    {
                        logger.LogInformation("Resetting registry key for device reassignment state");
                        registryManager.SetValue(subKey, "DeviceReassignmentState", string.Empty);
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to update registry key for device reassignment state.");
            }

            return false;
        }
    }
}
