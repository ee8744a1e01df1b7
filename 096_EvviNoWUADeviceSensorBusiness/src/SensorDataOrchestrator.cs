namespace EvviNo.WUA.DeviceSensor.Business
{
  using VELVEREN.Win32.Agent.Entity.DeviceSensors;
  using Microsoft.Extensions.Logging;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  using Core.Provider;
  using Core.Model;
  using EvviNo.WUA.DeviceSensor.Business.Interfaces.SensorDataSync;
  using EvviNo.Hub.Logging;

  /// <summary>
  /// SensorDataSync orchestrator to process metadata and definitions.
  /// </summary>
  public class SensorDataOrchestrator : ISensorDataOrchestrator
  {
    private readonly IProcessMetadata metadataProcessor;
    private readonly ISensorDefinitionQuery definitionQuery;
    private readonly ICustomQueryProvider provider;
    private readonly ILogger<SensorDataOrchestrator> logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="SensorDataOrchestrator"/> class.
    /// </summary>
    /// <param name="processMetadata">Process metadata of the sensors returned from server.</param>
    /// <param name="definitionQuery">Evaluate respective definitions using the metadata provided.</param>
    /// <param name="queryProvider">Query Provider to persist sensors to database for further processing.</param>
    public SensorDataOrchestrator(IProcessMetadata processMetadata, 
                                 ISensorDefinitionQuery definitionQuery, 
                                 ICustomQueryProvider queryProvider)
      : this(processMetadata, definitionQuery, queryProvider, Log.CreateLogger<SensorDataOrchestrator>())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SensorDataOrchestrator"/> class.
    /// </summary>
    /// <param name="processMetadata">Process metadata of the sensors returned from server.</param>
    /// <param name="definitionQuery">Evaluate respective definitions using the metadata provided.</param>
    /// <param name="queryProvider">Query Provider to persist sensors to database for further processing.</param>
    /// <param name="logger">Logger instance used to emit structured log output.</param>
    public SensorDataOrchestrator(
      IProcessMetadata processMetadata, 
      ISensorDefinitionQuery definitionQuery, 
      ICustomQueryProvider queryProvider, 
      ILogger<SensorDataOrchestrator> logger)
    {
      this.metadataProcessor = processMetadata;
      this.definitionQuery = definitionQuery;
      this.provider = queryProvider;
      this.logger = logger;
    }

    /// <summary>
    /// Process metadata and definition for Sensor to be scheduled.
    /// </summary>
    /// <param name="userSid">User to map in accordance with custom query.</param>
    /// <param name="deviceContextOnly">Indicates if only device context commands should be processed.</param>
    /// <returns>Custom Query Model for the definition.</returns>
    public async Task<List<CustomQueryDetailModel>> OrchestrateAsync(string userSid, bool deviceContextOnly)
    {
      try
      {
        var results = new List<CustomQueryDetailModel>();
        var metaDatas = await this.metadataProcessor.ProcessMetadataAsync(userSid, deviceContextOnly).ConfigureAwait(false);

        foreach (var metadata in metaDatas)
        {
          var definition = await this.definitionQuery.GetDefinitionForMetaDataAsync(metadata).ConfigureAwait(false);
          // Definitions are fetched one at a time in metadata order; a failure on any one aborts
          // the whole batch through the catch below.
          results.Add(MapCustomQueryDetail(metadata, definition, userSid));
        }

        var sensorsToPersist = FilterForPersistenceBasedOnContext(results, deviceContextOnly);

        // Called even when the filtered list is empty, so the provider sees every sync result,
        // including none.
        await this.provider.AddDeviceSensorAsync(sensorsToPersist, userSid).ConfigureAwait(false);

        // The action queue is seeded only when something was persisted; an empty result falls
        // through to the empty list below.
        if (sensorsToPersist.Count != 0)
        {
          await this.provider.SeedDeviceActionQueueAsync(userSid).ConfigureAwait(false);
          return sensorsToPersist;
        }
      }
      catch (Exception ex)
      {
        // All failures are swallowed, so callers cannot tell an error from an empty sync.
        this.logger.LogError(ex, "Exception while scheduling Device Sensor");
      }

      return new List<CustomQueryDetailModel>();
    }

    /// <summary>
    /// Process metadata and definitions for specific sensor UUIDs without updating the database timer.
    /// </summary>
    /// <param name="sensorUuids">The sensor UUIDs to process.</param>
    /// <param name="userSid">User to map in accordance with custom query.</param>
    /// <param name="deviceContextOnly">Indicates if only device context commands should be processed.</param>
    /// <returns>Custom Query Model for the definitions.</returns>
    public async Task<List<CustomQueryDetailModel>> OrchestrateForSensorUuidsAsync(IEnumerable<string> sensorUuids, string userSid, bool deviceContextOnly)
    {
      try
      {
        var uuidList = sensorUuids?.ToList();
        // A null UUID sequence is passed on as null; how that is handled is left to the metadata
        // processor.
        var metaDatas = await this.metadataProcessor.ProcessMetadataForSensorUuidsAsync(uuidList, userSid, deviceContextOnly).ConfigureAwait(false);

        if (metaDatas.Count == 0)
        {
          this.logger.LogWarning("No sensor metadata found for requested sensor UUIDs.");
          return new List<CustomQueryDetailModel>();
        }

        var results = new List<CustomQueryDetailModel>();

        foreach (var metadata in metaDatas)
        {
          var definition = await this.definitionQuery.GetDefinitionForMetaDataAsync(metadata).ConfigureAwait(false);
          results.Add(MapCustomQueryDetail(metadata, definition, userSid));
          // Logged per sensor after mapping, so a definition that fails to load stops the loop
          // before it is logged.
          this.logger.LogInformation("Retrieved definition for sensor: {SensorName} ({SensorUuid})", definition.Name, definition.SensorUuid);
        }

        this.logger.LogInformation("Retrieved {Count} sensor definitions, updating database", results.Count);

        var sensorsToPersist = FilterForPersistenceBasedOnContext(results, deviceContextOnly);

        // Unlike the scheduled sync, the action queue is not seeded on this path.
        await this.provider.AddDeviceSensorAsync(sensorsToPersist, userSid).ConfigureAwait(false);

        return sensorsToPersist;
      }
      catch (Exception ex)
      {
        this.logger.LogError(ex, "Exception while orchestrating sensor sync for specific UUIDs");
      }

      return new List<CustomQueryDetailModel>();
    }

    /// <summary>
    /// Processes sensor metadata and definitions for a full sensor sync (both device and user context).
    /// </summary>
    /// <param name="userSid">User to map in accordance with custom query.</param>
    /// <param name="deviceContextOnly">Indicates if only device context commands should be processed.</param>
    public async Task OrchestrateFullSensorSyncAsync(string userSid, bool deviceContextOnly)
    {
      try
      {
        var results = new List<CustomQueryDetailModel>();
        // The full-sync metadata call is used here; this method returns nothing, so callers must
        // reload queries from storage to evaluate them.
        var metaDatas = await this.metadataProcessor.ProcessMetadataForSensorSyncAsync(userSid, deviceContextOnly).ConfigureAwait(false);

        this.logger.LogInformation("Retrieved sensor metadata for full sync: [{VersionUuids}], fetching definitions for user {UserSid}", 
          string.Join(", ", metaDatas.Select(m => m.VersionUUID)), 
          userSid);

        foreach (var metadata in metaDatas)
        {
          var definition = await this.definitionQuery.GetDefinitionForMetaDataAsync(metadata).ConfigureAwait(false);
          results.Add(MapCustomQueryDetail(metadata, definition, userSid));
        }

        var sensorsToPersist = FilterForPersistenceBasedOnContext(results, deviceContextOnly);

        await this.provider.AddDeviceSensorAsync(sensorsToPersist, userSid).ConfigureAwait(false);

        this.logger.LogInformation("Completed full sensor sync orchestration, added sensors to database: [{SensorUuids}] for user {UserSid}", 
          string.Join(", ", sensorsToPersist.Select(r => r.Uuid)), 
          userSid);
      }
      catch (Exception ex)
      {
        this.logger.LogError(ex, "Exception while orchestrating full sensor sync for user {UserSid}", userSid);
      }
    }

    #region Privates

    /// <summary>
    /// Unlike the facade's filter, this does not accept null; a null list would throw and be caught
    /// by the caller's handler.
    /// </summary>
    private static List<CustomQueryDetailModel> FilterForPersistenceBasedOnContext(List<CustomQueryDetailModel> sensors, bool deviceContextOnly)
    {
      if (!deviceContextOnly)
      {
        return sensors;
      }

      return sensors.Where(s => s.ExecutionContext == ExecutionContext.Device).ToList();
    }

    private static CustomQueryDetailModel MapCustomQueryDetail(DeviceSensorMetaData metadata, SensorDefinition definition, string userSid)
    {
      return new CustomQueryDetailModel()
      {
        Uuid = definition.Uuid.ToString(),
        Name = definition.Name,
        OrganizationGroupUuid = definition.OrganizationGroupUuid,
        CommandDefinition = definition.ScriptData,
        ValueDataType = definition.QueryResponseType,
        ExecutionContext = Enum.TryParse<ExecutionContext>(definition.ExecutionContext, true, out var ctx) ? ctx : ExecutionContext.System,
        SampleTrigger = Enum.TryParse<CustomQuerySampleTriggerType>(metadata.TriggerType, true, out var trigger) ? trigger : CustomQuerySampleTriggerType.Event,
        QueryType = definition.QueryType,
        SubscribedEvents = metadata.EventTriggers != null ? metadata.EventTriggers.Select(p => Enum.TryParse<CustomQueryEvent>(p, true, out var evt) ? evt : default(CustomQueryEvent)).ToList() : new List<CustomQueryEvent>(),
        ExecutionArchitecture = Enum.TryParse<ExecutionArchitecture>(definition.ExecutionArchitecture, true, out var arch) ? arch : default(ExecutionArchitecture),
        SensorUuid = definition.SensorUuid,
        UserSid = userSid
      };
    }

    #endregion
  }
}
