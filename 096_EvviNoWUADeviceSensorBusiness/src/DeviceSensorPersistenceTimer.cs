using System;
using System.Threading.Tasks;
using Core.Provider;

namespace EvviNo.WUA.DeviceSensor.Business
{
  /// <summary>
  /// Provides persisted time for device sensor timer.
  /// </summary>
  public class DeviceSensorPersistenceTimer : IDeviceSensorPersistenceTimer
  {
    private readonly ICustomQueryProvider customQueryProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceSensorPersistenceTimer"/> class.
    /// </summary>
    /// <param name="customQueryProvider">Provider timer persisted time from data-base.</param>
    public DeviceSensorPersistenceTimer(ICustomQueryProvider customQueryProvider)
    {
      this.customQueryProvider = customQueryProvider;
    }

    /// <summary>
    /// Retrieve last executed time of device sensor from data-base.
    /// </summary>
    public Task<DateTime?> GetLastExecutedTimeAsync(string userSid)
    {
      // Returns null when no time was persisted for this user, per the nullable result.
      return this.customQueryProvider.GetLastExecutionTimeAsync(userSid);
    }

    /// <summary>
    /// Save last executed time of device sensor to data-base.
    /// </summary>
    public Task<bool> SaveLastExecutedTimeAsync(DateTime time, string userSid)
    {
      // The bool result from the provider is passed through; this class does not act on a false.
      return this.customQueryProvider.SaveLastExecutionTimeAsync(time, userSid);
    }
  }
}
