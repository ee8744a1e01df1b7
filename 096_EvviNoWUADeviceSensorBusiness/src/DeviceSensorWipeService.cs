using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.WUA.DeviceSensor.Business.Interfaces;
using Core.Business;
using Microsoft.Extensions.Logging;

namespace EvviNo.WUA.DeviceSensor.Business;

/// <summary>
/// Service responsible for reset device sensor data when the device is reassigned to a tenant. This service is responsible for clearing all device sensor definitions and sensor registry keys.
/// </summary>
public sealed class DeviceSensorWipeService : IDeviceSensorWipeService
{
  private readonly ICustomQueryBusiness customQueryBusiness;
  private readonly ISensorRegistryManager sensorRegistryManager;
  private readonly ILogger<DeviceSensorWipeService> logger;

  /// <summary>
  /// Initializes a new instance of the <see cref="DeviceSensorWipeService"/> class.
  /// </summary>
  /// <param name="customQueryBusiness">Business layer used to remove persisted device sensor data.</param>
  /// <param name="sensorRegistryManager">Manager responsible with sensor registry operations.</param>
  /// <param name="logger">Logger for structured logging.</param>
  public DeviceSensorWipeService(ICustomQueryBusiness customQueryBusiness, ISensorRegistryManager sensorRegistryManager, ILogger<DeviceSensorWipeService> logger)
  {
    this.customQueryBusiness = customQueryBusiness;
    this.sensorRegistryManager = sensorRegistryManager;
    this.logger = logger;
  }

  /// <inheritdoc />
  public async Task WipeAllDeviceSensorsAsync(CancellationToken cancellationToken = default)
  {
    // Checked up front so nothing is deleted once cancellation was already requested.
    cancellationToken.ThrowIfCancellationRequested();

    var deletedSensors = false;
    var clearedRegistry = false;

    // A failure to delete is logged and not rethrown, so the registry cleanup below can still run.
    try
    {
      await this.customQueryBusiness.DeleteAllDeviceSensorsAsync().ConfigureAwait(false);
      deletedSensors = true;
    }
    catch (OperationCanceledException)
    {
      // Cancellation is rethrown so the caller sees it instead of a logged error.
      throw;
    }
    catch (Exception exception)
    {
      logger.LogError(exception, "Failed to delete device sensor data on reassignment.");
    }

    // Registry keys are cleared if the database wipe succeeded, or if it failed without
    // cancellation; cancellation after a failed wipe skips this.
    if (deletedSensors || !cancellationToken.IsCancellationRequested)
    {
      try
      {
        this.sensorRegistryManager.DeleteAllSensorUnassignedRegistryKeys();
        clearedRegistry = true;
      }
      catch (Exception exception)
      {
        logger.LogError(exception, "Failed to clear sensor-unassigned registry keys on reassignment.");
      }
    }

    // Checked again so a cancellation during the wipe surfaces to the caller even when both steps
    // ran.
    cancellationToken.ThrowIfCancellationRequested();

    // Success is logged only when both steps completed; partial failures were already logged as
    // errors.
    if (deletedSensors && clearedRegistry)
    {
      logger.LogInformation("Cleared device sensor data for all users on reassignment.");
    }
  }
}
