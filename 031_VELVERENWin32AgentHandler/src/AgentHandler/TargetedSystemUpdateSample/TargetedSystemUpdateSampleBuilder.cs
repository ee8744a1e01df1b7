/*
 * Turns targeted system update records into snake_case JSON sample payloads for the device. The
 * selective builder takes records from its caller, and the full builder fetches them through the
 * communication handler under the "TargetedSystemUpdates" key. Both validate each record, log and
 * skip invalid ones, and map the rest with extension methods. They then fetch the device UUID and
 * wrap the result in a SampleCollection with device type WIN_RT. Any failure, including an
 * unparsable UUID, is logged and reported as an empty string instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AgentHandler.TargetedSystemUpdateSample.Extensions;
using LanvaRen.UEM.DeviceSampling.Models.V2;
using LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates;
using VELVEREN.Win32.Unified.Handlers;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using EvviNo.Hub.HubApi.TargetedUpdates;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace AgentHandler.TargetedSystemUpdateSample
{
    /// <summary>
    /// Builder class to create targeted system update samples
    /// </summary>
    public class TargetedSystemUpdateSampleBuilder : ITargetedSystemUpdateSampleBuilder
    {
        private readonly ILogger<TargetedSystemUpdateSampleBuilder> logger;

        /// <summary>
        /// Both builders share these settings; the snake_case strategy writes a property such as
        /// DeviceUuid as device_uuid unless a model names the property itself.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSerializerSettings = new()
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new SnakeCaseNamingStrategy()
            }
        };

        private readonly IUnifiedHandler unifiedHandler;
        private readonly IHandleCommunication communicationHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetedSystemUpdateSampleBuilder"/> class.
        /// </summary>
        /// <param name="logger">The logger instance</param>
        /// <param name="unifiedHandler">Unified handler instance</param>
        /// <param name="communicationHandler">Communication handler instance</param>
        public TargetedSystemUpdateSampleBuilder(ILogger<TargetedSystemUpdateSampleBuilder> logger,
            IUnifiedHandler unifiedHandler,
            IHandleCommunication communicationHandler)
        {
            this.logger = logger;
            this.unifiedHandler = unifiedHandler;
            this.communicationHandler = communicationHandler;
        }

        /// <inheritdoc/>
        public async Task<string> BuildSelectiveUpdateSamplePayloadAsync(IEnumerable<TargetedSystemUpdateData> updateDataList)
        {
            try
            {
                // Only records that pass validation are collected here, and the count of this list
                // decides whether a payload is produced at all.
                var selectiveSamples = new List<SelectiveSample<LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates.TargetedSystemUpdateSample>>();

                // A null list makes this loop throw, which the catch turns into an empty result.
                // For example, three records with one invalid yield two selective samples and one
                // logged warning.
                foreach (var updateData in updateDataList)
                {
                    if (!updateData.TryValidateUpdateData(out string validationError))
                    {
                        this.logger.LogWarning("Skipping invalid targeted system update. {ValidationError}. UpdateData: {@UpdateData}", validationError, updateData);
                        continue;
                    }

                    this.logger.LogDebug("Processing selective update alert for data {@UpdateData}", updateData);
                    selectiveSamples.Add(updateData.MapToSelectiveUpdateSample());
                }

                // Unlike the full builder, an empty selection yields no payload at all, and the
                // device UUID is then never fetched.
                if (selectiveSamples.Count == 0)
                {
                    this.logger.LogWarning("No updates in model to process alert");
                    return string.Empty;
                }
                // Guid.Parse throws on a null or malformed UUID; the catch below then returns an
                // empty string, so callers cannot tell that case from having nothing to send.
                var deviceUuid = await this.unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);
                return JsonConvert.SerializeObject(new SampleCollection
                {
                    DeviceType = "WIN_RT",
                    DeviceUuid = Guid.Parse(deviceUuid),
                    SelectiveTargetedSystemUpdateSamples = selectiveSamples
                }, JsonSerializerSettings);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, $"Failed to build selective update sample");
                return string.Empty;
            }
        }

        /// <inheritdoc/>
        public async Task<string> BuildFullUpdateSamplePayloadAsync()
        {
            // Declared before the try but only filled and read inside it.
            var targetedSystemUpdateSample = new List<LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates.TargetedSystemUpdate>();
            try
            {
                var updateDataList = await this.communicationHandler.GetDataAsync<List<TargetedSystemUpdateData>>("TargetedSystemUpdates", null).ConfigureAwait(false);
                // A null or empty result becomes an empty list so that the method still builds a
                // full sample whose update list is empty, rather than returning nothing.
                if (updateDataList == null || updateDataList.Count == 0)
                {
                    this.logger.LogInformation("No targeted system updates received from cache.");
                    updateDataList = new List<TargetedSystemUpdateData>();
                }

                foreach (var updateData in updateDataList)
                {
                    if (!updateData.TryValidateUpdateData(out string validationError))
                    {
                        this.logger.LogWarning("Skipping invalid targeted system update. {ValidationError}. UpdateData: {@UpdateData}", validationError, updateData);
                        continue;
                    }

                    this.logger.LogDebug("Processing update alert for data {@UpdateData}", updateData);
                    // Full samples use a different mapping from selective ones, producing plain
                    // update models that are gathered into one list sample.
                    targetedSystemUpdateSample.Add(updateData.MapToUpdateModel());
                }

                var deviceUuid = await this.unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);
                return JsonConvert.SerializeObject(new SampleCollection
                {
                    DeviceType = "WIN_RT",
                    DeviceUuid = Guid.Parse(deviceUuid),
                    TargetedSystemUpdateListSamples = new List<TargetedSystemUpdateListSample>()
                    {
                        new TargetedSystemUpdateListSample
                        {
                            // All valid updates go into a single TargetedSystemUpdateListSample,
                            // so a successful payload holds exactly one list entry, which may be
                            // empty.
                            TargetedSystemUpdates = targetedSystemUpdateSample,
                        }
                    }
                }, JsonSerializerSettings);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, $"Error building full targeted system update sample.");
                return string.Empty;
            }
        }
    }
}
