using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;

namespace LanvaRen.UEM.DesiredStateManagement
{
    public interface IDeviceStateProvider
    {
        /// <summary>
        /// Gets the current value or more of the device segments which are associated with requested segment names
        /// </summary>
        /// <param name="tenantUuid">Request tenantUuid</param>
        /// <param name="deviceUuids">deviceUuids</param>
        /// <param name="cancellationToken">The timeout cancellationToken</param>
        /// <param name="segmentNames">Requested device segment name to get the values</param>
        /// <returns>IList of DeviceStateEntity if exists, else Empty Result</returns>
        Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyDevicesAsync(Guid tenantUuid, IReadOnlyList<Guid> deviceUuids, CancellationToken cancellationToken, params string[] segmentNames);

        /// <summary>
        /// Gets the current value or more of the channel segments which are associated with requested segment names
        /// </summary>
        /// <param name="tenantUuid">Request tenantUuid</param>
        /// <param name="channelUuids">channelUuids</param>
        /// <param name="cancellationToken">The timeout cancellationToken</param>
        /// <param name="segmentNames">Requested device segment name to get the values</param>
        /// <returns>IList of DeviceStateEntity if exists, else Empty Result</returns>
        Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyChannelsAsync(Guid tenantUuid, IReadOnlyList<Guid> channelUuids, CancellationToken cancellationToken, params string[] segmentNames);
        
        /// <summary>
        /// Gets the current value or more of the device segments which are associated with requested segment names from public schema
        /// </summary>
        /// <param name="tenantUuid">Request tenantUuid</param>
        /// <param name="deviceUuids">deviceUuids</param>
        /// <param name="cancellationToken">The timeout cancellationToken</param>
        /// <param name="schemaNames">Requested device segment name to get the values</param>
        /// <returns>IList of DeviceStateEntity if exists, else Empty Result</returns>
        Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyDevicesByPublicSchemaAsync(Guid tenantUuid, IReadOnlyList<Guid> deviceUuids, CancellationToken cancellationToken, params string[] schemaNames);

        /// <summary>
        /// Gets the current value or more of the channel segments which are associated with requested segment names from public schema
        /// </summary>
        /// <param name="tenantUuid">Request tenantUuid</param>
        /// <param name="channelUuids">channelUuids</param>
        /// <param name="cancellationToken">The timeout cancellationToken</param>
        /// <param name="schemaNames">Requested device segment name to get the values</param>
        /// <returns>IList of DeviceStateEntity if exists, else Empty Result</returns>
        Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyChannelsByPublicSchemaAsync(Guid tenantUuid, IReadOnlyList<Guid> channelUuids, CancellationToken cancellationToken, params string[] schemaNames);
        
        /// <summary>
        /// Patch device segment values from DSM to device state service
        /// </summary>
        /// <param name="tenantUuid">Request tenantUuid</param>
        /// <param name="deviceUuid">The device uuid</param>
        /// <param name="patchOperations">List of patch operations</param>
        /// <param name="token">The timeout cancellationToken</param>
        /// <returns>Return patch status as Result</returns>
        Task<Result<bool>> PatchDevicesAsync(Guid tenantUuid, Guid deviceUuid, IReadOnlyList<DeviceStatePatchOperation> patchOperations, CancellationToken token);
    }
}
