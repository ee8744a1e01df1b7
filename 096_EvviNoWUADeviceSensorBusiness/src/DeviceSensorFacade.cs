using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;
using EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleEvaluator;
using EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleSender;
using EvviNo.WUA.DeviceSensor.Business.Interfaces;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using ExecutionContext = VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionContext;

namespace EvviNo.WUA.DeviceSensor.Business
{
  /// <summary>
  /// Facade that encapsulates the complete device sensor orchestration process with custom query processing and sensor definition evaluation.
  /// </summary>
  public sealed class DeviceSensorFacade : DisposableBase, IDeviceSensorFacade
  {
    private readonly ISensorDataOrchestrator sensorDataOrchestrator;
    private readonly IDeviceSampleSender deviceSensorSampleSender;
    private readonly IDeviceSampleSender deviceSensorPatchSender;
    private readonly ICustomQueryBusiness customQueryBusiness;
    private readonly IDeviceSensorEvaluator deviceSensorEvaluator;
    private readonly Microsoft.Extensions.Logging.ILogger<DeviceSensorFacade> logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceSensorFacade"/> class.
    /// </summary>
    /// <param name="sensorDataOrchestrator">The Sensor Data Orchestrator.</param>
    /// <param name="customQueryBusiness">The custom query business component.</param>
    /// <param name="deviceSensorEvaluator">The device sensor evaluator component.</param>
    /// <param name="deviceSensorSampleSender">The device sensor sample sender component.</param>
    /// <param name="deviceSensorPatchSender">The device sensor patch sender component.</param>
    /// <param name="logger">Logger for structured logging.</param>
    public DeviceSensorFacade(
      ISensorDataOrchestrator sensorDataOrchestrator,
      ICustomQueryBusiness customQueryBusiness,
      IDeviceSensorEvaluator deviceSensorEvaluator,
      DeviceSensorSampleSender.DeviceSensorSampleSender deviceSensorSampleSender,
      DeviceSensorPatchSender deviceSensorPatchSender,
      Microsoft.Extensions.Logging.ILogger<DeviceSensorFacade> logger)
    {
      this.sensorDataOrchestrator = sensorDataOrchestrator;
      this.customQueryBusiness = customQueryBusiness;
      this.deviceSensorEvaluator = deviceSensorEvaluator;
      this.deviceSensorSampleSender = deviceSensorSampleSender;
      this.deviceSensorPatchSender = deviceSensorPatchSender;
      this.logger = logger;
    }


    /// <summary>
    /// Sync metadata for device sensors.
    /// </summary>
    /// <param name="userSid">User sid for running queries under user context where ever applicable.</param>
    /// <param name="deviceContextOnly">Indicates if only device context commands should be processed.</param>
    /// <returns>Return a task.</returns>
    public async Task SyncSensorMetadataAsync(string userSid, bool deviceContextOnly)
    {
      // Establish correlation ID scope for sensor operations
      using var correlationScope = Log.BeginCorrelationIdScope(logger);

      // The orchestrator returns only the sensors it persisted and returns an empty list when it
      // throws, so a count of zero covers both "nothing new" and "sync failed".
      var customerQueryModel = await this.sensorDataOrchestrator.OrchestrateAsync(userSid, deviceContextOnly).ConfigureAwait(false);

      if (customerQueryModel.Count > 0)
      {
        // Passing the synced models skips reloading every stored query; only the newly persisted
        // sensors are evaluated before the full sample is sent.
        await this.ProcessDeviceSensorSampleAsync(userSid, deviceContextOnly, customerQueryModel).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Evaluates Custom Query based on the occurrence of @see CustomQueryEvent.
    /// </summary>
    /// <param name="customQueryEvent">Event triggered after the occurrence of certain action on the machine. Eg- after login, after logoff, etc.</param>
    /// <param name="userSid">User sid to evaluate with respect to event.</param>
    /// <param name="deviceContextOnly">Indicates if only device context commands should be processed.</param>
    /// <returns>Return a task.</returns>
    public async Task EvaluateCustomQueryBasedOnEventAsync(CustomQueryEvent customQueryEvent, string userSid, bool deviceContextOnly)
    {
      var customQueryDetailModels = await this.customQueryBusiness.GetSensorDefinitionBasedOnAsync(customQueryEvent, userSid).ConfigureAwait(false);
      // The definitions come back for the event and user without context filtering, so device-only
      // filtering must be applied here before evaluation.
      var filteredModels = FilterForDeviceContext(customQueryDetailModels, deviceContextOnly);

      // Event-driven evaluation does not send a sample; results go out with the next partial or
      // full send.
      await this.deviceSensorEvaluator.EvaluateAsync(filteredModels, userSid).ConfigureAwait(false);
    }

    /// <summary>
    /// Processes the device sensor sample and send it to the server.
    /// </summary>
    /// <param name="userSid">User sid to send with the payload.</param>
    /// <param name="deviceContextOnly">Indicates if only device context commands should be processed.</param>
    /// <param name="customerQueryModel">Scheduled custom query model to send along to extend the SenCom sampling model.</param>
    /// <returns>Return task.</returns>
    public async Task ProcessDeviceSensorSampleAsync(string userSid, bool deviceContextOnly, IList<CustomQueryDetailModel> customerQueryModel = null)
    {
      // Establish correlation ID scope for sensor operations
      using var correlationScope = Log.BeginCorrelationIdScope(logger);

      // A null list means "evaluate everything stored for this user"; an empty list is not null
      // and evaluates nothing, yet still sends a full sample.
      if (customerQueryModel == null)
      {
        customerQueryModel = await this.customQueryBusiness.GetAllQueriesAsync(userSid).ConfigureAwait(false);
      }

      // Filtering runs even on the list passed in by callers that already filtered; it is
      // idempotent, so applying it twice gives the same set.
      var filteredQueryModel = FilterForDeviceContext(customerQueryModel, deviceContextOnly);

      // Log sensor information being processed
      this.logger.LogDebug("Evaluating device sensors with version uuids : {SensorUuids}; Name : {SensorNames}", 
        string.Join(", ", filteredQueryModel.Select(c => c.SensorUuid).Distinct()),
        string.Join(", ", filteredQueryModel.Select(c => c.Name).Distinct()));

      await this.EvaluateSensorAsync(filteredQueryModel, userSid).ConfigureAwait(false);

      // The full sender is used here, so the server receives the complete sample even when only a
      // subset of sensors was re-evaluated.
      await this.deviceSensorSampleSender.SendSampleAsync(userSid).ConfigureAwait(false);
    }

    /// <summary>
    /// Processes sensor sample based on the schedule of the query and sends sensor partial payload to the server.
    /// </summary>
    /// <param name="userSid">User sid for sending sensor sample.</param>
    /// <param name="deviceContextOnly">Indicates if only device context commands should be processed.</param>
    /// <returns>Return task.</returns>
    public async Task ProcessPartialSensorSampleAsync(string userSid, bool deviceContextOnly)
    {
      // Same selection as the full path; the only difference is which sender runs afterwards.
      var customQueryDetailModels = await this.customQueryBusiness.GetSensorDefinitionBasedOnScheduleAsync(userSid).ConfigureAwait(false);
      var filteredModels = FilterForDeviceContext(customQueryDetailModels, deviceContextOnly);

      await this.EvaluateSensorAsync(filteredModels, userSid).ConfigureAwait(false);

      // The patch sender sends the partial payload, unlike the full path below.
      await this.deviceSensorPatchSender.SendSampleAsync(userSid).ConfigureAwait(false);
    }

    /// <summary>
    /// Processes sensor sample based on the schedule of the query and sends sensor full payload to the server.
    /// </summary>
    /// <param name="userSid">User sid for sending sensor sample.</param>
    /// <param name="deviceContextOnly">Indicates if only device context commands should be processed.</param>
    /// <returns>Return task.</returns>
    public async Task ProcessFullSensorSampleAsync(string userSid, bool deviceContextOnly)
    {
      var customQueryDetailModels = await this.customQueryBusiness.GetSensorDefinitionBasedOnScheduleAsync(userSid).ConfigureAwait(false);
      var filteredModels = FilterForDeviceContext(customQueryDetailModels, deviceContextOnly);

      await this.EvaluateSensorAsync(filteredModels, userSid).ConfigureAwait(false);

      await this.deviceSensorSampleSender.SendSampleAsync(userSid).ConfigureAwait(false);
    }

    /// <summary>
    /// Process sensors for specific sensor uuids.
    /// </summary>
    /// <param name="sensorUuids">List of sensor uuids to process.</param>
    /// <param name="userSid">User SID for the request.</param>
    /// <param name="deviceContextOnly">Indicates if only device context commands should be processed.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task ProcessSensorsByUuidAsync(IEnumerable<string> sensorUuids, string userSid, bool deviceContextOnly)
    {
      // Materialized once so the null/empty check and the orchestrator see the same items without
      // re-enumerating the source.
      var requestedSensors = sensorUuids?.ToList();

      // If no sensor UUIDs are provided, call full sensor orchestrator and proceed with sample processing
      if (requestedSensors == null || requestedSensors.Count == 0)
      {
        this.logger.LogInformation("No sensor UUIDs provided, performing full sensor sync.");
        // With no UUIDs, every definition is resynced; the following call then evaluates all
        // stored queries, because no model list is passed.
        await this.sensorDataOrchestrator.OrchestrateFullSensorSyncAsync(userSid, deviceContextOnly).ConfigureAwait(false);
        await this.ProcessDeviceSensorSampleAsync(userSid, deviceContextOnly).ConfigureAwait(false);
        return;
      }

      var completedSensorDefinitions = await this.sensorDataOrchestrator
        .OrchestrateForSensorUuidsAsync(requestedSensors, userSid, deviceContextOnly)
        .ConfigureAwait(false);

      // Filter model to device-context-only scenarios if requested
      var filteredDefinitions = FilterForDeviceContext(completedSensorDefinitions, deviceContextOnly);

      // ToList hands over a list; an empty result still goes through evaluation of nothing and a
      // full sample send.
      await this.ProcessDeviceSensorSampleAsync(userSid, deviceContextOnly, filteredDefinitions.ToList()).ConfigureAwait(false);
    }

    /// <summary>
    /// Null becomes an empty list so callers can enumerate without checks; when not filtering, the
    /// caller's own list instance is returned unchanged.
    /// </summary>
    private static IList<CustomQueryDetailModel> FilterForDeviceContext(IList<CustomQueryDetailModel> sensors, bool deviceContextOnly)
    {
      if (sensors == null)
      {
        return new List<CustomQueryDetailModel>();
      }

      if (!deviceContextOnly)
      {
        return sensors;
      }

      // Only Device-context sensors survive; sensors that defaulted to System during mapping are
      // dropped here.
      return sensors.Where(s => s.ExecutionContext == ExecutionContext.Device).ToList();
    }

    private Task EvaluateSensorAsync(IEnumerable<CustomQueryDetailModel> customQueryModel, string userSid)
    {
      return this.deviceSensorEvaluator.EvaluateAsync(customQueryModel, userSid);
    }
  }
}
