/*
 * Loads device state for a list of device ids from a repository, one device at a time, and wraps
 * the outcome in a Result. When the repository reports a positive version for a found device, the
 * requested segments are written back through the same repository. Devices whose returned entity
 * carries an empty Uuid count as not found and are collected apart from the found ones. The call
 * succeeds if at least one device was found. Channel lookup returns a failed result without using
 * the repository.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Services.DeviceState
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
    using LanvaRen.UEM.DesiredStateManagement.Repository;
    using LanvaRen.UEM.DesiredStateManagement.Result;
    using LanvaRen.UEM.DesiredStateManagement.Result.Generic;

    using EnsureThat;

    /// <inheritdoc/>
    public class DeviceStateFromDbProvider : IDeviceStateProvider
    {
        /// <summary>
        /// Serves both the per-device read and the segment update; the constructor stores it as
        /// given.
        /// </summary>
        private readonly IDeviceStateRepository deviceStateRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceStateFromDbProvider"/> class.
        /// </summary>
        /// <param name="deviceStateRepository">Device State repository.</param>
        public DeviceStateFromDbProvider(IDeviceStateRepository deviceStateRepository)
        {
            this.deviceStateRepository = deviceStateRepository;
        }

        /// <inheritdoc/>
        public async Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyDevicesAsync(
            Guid tenantUuid,
            IReadOnlyList<Guid> deviceUuids,
            CancellationToken cancellationToken,
            params string[] segmentNames)
        {
            // A null or empty id list throws here, before any repository call is made.
            Ensure.Param(deviceUuids).IsNotNull();
            Ensure.Param(deviceUuids.Count).IsGt(0);

            var segmentsOkList = new List<DeviceStateEntity>();
            var segmentsNotOkList = new List<DeviceStateEntity>();

            foreach (var uuid in deviceUuids)
            {
                // Devices are read sequentially; each lookup is awaited before the next id is
                // tried.
                var (versionId, deviceStateEntity) = await this.deviceStateRepository.GetDeviceStateAsync(uuid).ConfigureAwait(false);

                // An entity with an empty Uuid stands for a missing device; it is kept so a failed
                // result can still carry it.
                if (deviceStateEntity.Uuid == Guid.Empty)
                {
                    segmentsNotOkList.Add(deviceStateEntity);
                    continue;
                }

                // A version of zero or less skips the segment update, but the device still counts
                // as found below.
                if (versionId > 0)
                {
                    await this.deviceStateRepository.UpdateDeviceStateSegmentsAsync(deviceStateEntity, versionId, segmentNames).ConfigureAwait(false);
                }

                segmentsOkList.Add(deviceStateEntity);
            }

            // Example: ids A and B where A is found and B comes back empty gives Ok with [A], and
            // B's entity is dropped; only when no id is found does the result fail with the
            // not-found entities and DeviceNotFound.
            return segmentsOkList.Count > 0 ?
                Result<IReadOnlyList<DeviceStateEntity>>.Ok(segmentsOkList) :
                Result<IReadOnlyList<DeviceStateEntity>>.Fail(segmentsNotOkList, new ErrorInformation(ResultErrorCode.DeviceNotFound));
        }

        /// <inheritdoc/>
        public async Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyChannelsAsync(
            Guid tenantUuid,
            IReadOnlyList<Guid> channelUuids,
            CancellationToken cancellationToken,
            params string[] segmentNames)
        {
            // Always yields a failed result with an empty list and ChannelNotFound, whatever ids
            // are passed.
            return await Task.FromResult(Result<IReadOnlyList<DeviceStateEntity>>.Fail(new List<DeviceStateEntity>(), new ErrorInformation(ResultErrorCode.ChannelNotFound))).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyDevicesByPublicSchemaAsync(
            Guid tenantUuid,
            IReadOnlyList<Guid> deviceUuids,
            CancellationToken cancellationToken,
            params string[] schemaNames)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc/>
        public Task<Result<IReadOnlyList<DeviceStateEntity>>> GetManyChannelsByPublicSchemaAsync(
            Guid tenantUuid,
            IReadOnlyList<Guid> channelUuids,
            CancellationToken cancellationToken,
            params string[] schemaNames)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc/>
        public Task<Result<bool>> PatchDevicesAsync(
            Guid tenantUuid,
            Guid deviceUuid,
            IReadOnlyList<DeviceStatePatchOperation> patchOperations,
            CancellationToken token)
        {
            throw new NotImplementedException();
        }
    }
}
