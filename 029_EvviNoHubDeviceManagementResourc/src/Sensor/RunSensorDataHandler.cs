/*
 * Resolves a sensor definition to the locally stored custom query that should run for a given user
 * SID. A query with the same name and SID is reused and has its script UUID refreshed. If none
 * exists, the definition is mapped into a new CustomQueryDetailModel and stored. Any exception
 * from the provider is logged and swallowed, so callers must handle a null return.
 */
namespace EvviNo.Hub.DeviceManagementResources.Sensor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using VELVEREN.Win32.Agent.Entity.DeviceSensors;

    using Core.Model;
    using Core.Provider;

    using Microsoft.Extensions.Logging;

    using EvviNo.Hub.Common.Extensions;
    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <summary>
    /// Descibes the behaviour for handling data from a RunSensor ResourceAction.
    /// </summary>
    public class RunSensorDataHandler : IHandleRunSensorData
    {
        private readonly ICustomQueryProvider customQueryProvider;

        private readonly ILogger<RunSensorDataHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="RunSensorDataHandler"/> class.
        /// </summary>
        /// <param name="customQueryProvider">The custom query provider.</param>
        /// <param name="logger">The logger.</param>
        public RunSensorDataHandler(ICustomQueryProvider customQueryProvider, ILogger<RunSensorDataHandler> logger)
        {
            Enforce.NotNull(customQueryProvider, nameof(customQueryProvider));
            Enforce.NotNull(logger, nameof(logger));

            this.customQueryProvider = customQueryProvider;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<CustomQueryDetailModel> GetCustomQueryToExecuteAsync(VELVEREN.Win32.Agent.Entity.DeviceSensors.SensorPartialDefinition definition, Guid versionGuid, string userSid)
        {
            // Starts as null so that an exception thrown before any model is obtained yields null.
            // If the add call fails after mapping, the mapped model is still returned even though
            // it was not stored.
            CustomQueryDetailModel queryToExecute = null;
            try
            {
                // Reuse is keyed by sensor name and user SID, not by sensor UUID.
                queryToExecute = await this.customQueryProvider.GetSensorByNameAsync(definition.Name, userSid).ConfigureAwait(false);

                if (queryToExecute != null)
                {
                    // The stored record is updated with the incoming SensorUuid, and the returned
                    // model is updated to match, so both carry the server's current UUID.
                    await this.customQueryProvider.UpdateScriptUuidInDefinitionAsync(definition.SensorUuid, definition.Name, userSid).ConfigureAwait(false);
                    queryToExecute.SensorUuid = definition.SensorUuid;
                }
                else
                {
                    queryToExecute = this.MapDefinitionToCustomQueryDetailModel(definition, versionGuid);
                    // The provider takes a list, so the single new query is wrapped in a one-item
                    // list.
                    var queries = new List<CustomQueryDetailModel> { queryToExecute };

                    await this.customQueryProvider.AddDeviceSensorAsync(queries, userSid).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to get definition for {sensorUuid}.", definition.SensorUuid);
            }

            return queryToExecute;
        }

        private CustomQueryDetailModel MapDefinitionToCustomQueryDetailModel(VELVEREN.Win32.Agent.Entity.DeviceSensors.SensorPartialDefinition definition, Guid versionUuid)
        {
            // The enum conversions pass Unknown, Immediate and LocalSystem as their default
            // values, along with a true flag.
            var archType = definition.ExecutionArchitecture.ToEnum(ExecutionArchitecture.Unknown, true);
            var triggerType = definition.TriggerType.ToEnum(CustomQuerySampleTriggerType.Immediate, true);
            var contextType = definition.ExecutionContext.ToEnum(VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionContext.LocalSystem, true);

            // Each event-trigger string is first parsed case-insensitively as a CustomQueryEvent;
            // numeric strings also parse this way. Text that fails to parse becomes
            // UserSwitchEvviNo if it equals this literal ignoring case, and NotSpecified
            // otherwise, so "Foo" gives NotSpecified. A null or empty trigger list yields an empty
            // list.
            var v1MdmApiUserSwitchText = "USER_SWITCH";

            // Uuid takes the version GUID passed in, while SensorUuid keeps the definition's own
            // sensor UUID, so the two identify different things.
            return new CustomQueryDetailModel
            {
                Uuid = versionUuid.ToString(),
                ExecutionArchitecture = archType,
                CommandDefinition = definition.ScriptData,
                Name = definition.Name,
                QueryType = definition.QueryType,
                SampleTrigger = triggerType,
                SubscribedEvents = definition.EventTrigger != null && definition.EventTrigger.Any() ? definition.EventTrigger.Select(p => !Enum.TryParse(p, true, out CustomQueryEvent customQueryEvent) ? (string.Compare(p, v1MdmApiUserSwitchText, true) == 0 ? CustomQueryEvent.UserSwitchEvviNo : CustomQueryEvent.NotSpecified) : customQueryEvent).ToList() : new List<CustomQueryEvent>(),
                ValueDataType = definition.QueryResponseType,
                Timeout = definition.Timeout,
                ExecutionContext = contextType,
                OrganizationGroupUuid = definition.OrganizationUuid,
                SensorUuid = definition.SensorUuid
            };
        }
    }
}
