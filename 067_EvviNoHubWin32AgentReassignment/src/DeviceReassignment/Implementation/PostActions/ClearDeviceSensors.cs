/*
 * Wipes all stored device sensor data as a post-reassignment step. The result never blocks
 * reassignment: any exception is logged, and the step always reports success.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;
using EvviNo.WUA.DeviceSensor.Business;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.PostActions
{
    internal class ClearDeviceSensors : IPostReassignmentAction
    {
        private readonly IDeviceSensorWipeService deviceSensorWipeService;
        private readonly ILogger<ClearDeviceSensors> logger;

        public ClearDeviceSensors(IDeviceSensorWipeService deviceSensorWipeService, ILogger<ClearDeviceSensors> logger)
        {
            this.deviceSensorWipeService = deviceSensorWipeService;
            this.logger = logger;
        }

        /// <summary>
        /// The context, checkout response and reassignment flag are not used; only the token is
        /// passed on to the wipe.
        /// </summary>
        public async Task<bool> RunAsync(ReassignmentContext context, DeviceCheckoutResponse checkoutResponse, bool alreadyReassigned, CancellationToken token)
        {
            try
            {
                await deviceSensorWipeService.WipeAllDeviceSensorsAsync(token).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to wipe device sensor data after reassignment.");
            }

            return true;
        }
    }
}
