/*
 * Declares a batch device-state lookup returning one JSON token.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces.DeviceState
{
    public interface IDeviceStateProvider
    {
        /// <summary>
        /// segmentNames is params, so callers may omit it.
        /// </summary>
        Task<JToken> GetManyDevicesAsync(IReadOnlyList<Guid> deviceUuids, DeviceContext deviceContext, params string[] segmentNames);
    }
}
