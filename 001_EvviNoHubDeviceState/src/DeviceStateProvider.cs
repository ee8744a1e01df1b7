namespace EvviNo.Hub.DeviceState
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using LanvaRen.UEM.WorkflowEngine.Enums;
    using LanvaRen.UEM.WorkflowEngine.Interfaces.DeviceState;
    using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
    using EvviNo.Hub.Device.Management.Models;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using Newtonsoft.Json;

    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Device State provider.
    /// </summary>
    public class DeviceStateProvider : IDeviceStateProvider
    {
        private readonly IReadDeviceStateProvider readDeviceStateProvider;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceStateProvider"/> class.
        /// </summary>
        /// <param name="readDeviceStateProvider">
        /// The read device state provider.
        /// </param>
        /// <param name="deviceSettingsProvider">
        /// The device settings provider.
        /// </param>
        public DeviceStateProvider(IReadDeviceStateProvider readDeviceStateProvider, IDeviceSettingsProvider deviceSettingsProvider)
        {
            this.readDeviceStateProvider = readDeviceStateProvider;
            this.deviceSettingsProvider = deviceSettingsProvider;
        }

        /// <summary>
        /// This device state provider returns device state for single device fetched using GetManyDevicesAsync method.
        /// </summary>
        /// <param name="deviceUuids">the deviceId the segment are to be fetched for.</param>
        /// <param name="deviceContext">the context of the device either Workspace or Device.</param>
        /// <param name="segmentNames">list of segments for which state has to be fetched.</param>
        /// <returns>Returns Task{JToken}.</returns>
        public async Task<JToken> GetManyDevicesAsync(IReadOnlyList<Guid> deviceUuids, DeviceContext deviceContext, params string[] segmentNames)
        {
            DeviceSettings deviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
            var deviceEntities = await this.readDeviceStateProvider.GetManyDevicesAsync(
                                     deviceUuids,
                                     deviceSettings,
                                     deviceContext == DeviceContext.DeviceOnly,
                                     segmentNames).ConfigureAwait(false);

            var firstEntity = deviceEntities?.FirstOrDefault();
            if (firstEntity == null)
            {
                return null;
            }

            return JToken.FromObject(firstEntity, new JsonSerializer() { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
