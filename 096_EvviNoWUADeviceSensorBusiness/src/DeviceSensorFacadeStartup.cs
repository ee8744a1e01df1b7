using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Utilities;
using System.Threading.Tasks;

namespace EvviNo.WUA.DeviceSensor.Business
{
  public sealed class DeviceSensorFacadeStartup : Win32AgentEventSubscriberBase
  {
    private readonly IDeviceSensorFacade deviceSensorFacade;
    private readonly ISensorUserContextProvider sensorUserContextProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceSensorFacadeStartup"/> class.
    /// </summary>
    /// <param name="deviceSensorFacade">The Device Sensor Facade responsible for managing sensor operations.</param>
    /// <param name="taskScheduler">The custom task scheduler used for executing tasks in the context of the agent.</param>
    /// <param name="sensorUserContextProvider">Provider used to find active user information based on context.</param>
    public DeviceSensorFacadeStartup(IDeviceSensorFacade deviceSensorFacade, IWin32TaskScheduler taskScheduler, ISensorUserContextProvider sensorUserContextProvider)
      : base(taskScheduler)
    {
      this.deviceSensorFacade = deviceSensorFacade;
      this.sensorUserContextProvider = sensorUserContextProvider;
    }

    protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
    {
      // The scheduler's shared token is read rather than one passed in, so cancellation from
      // logoff is seen here.
      var cancellationToken = this.TaskScheduler.Cancellation;

      if (cancellationToken.IsCancellationRequested)
      {
        // If the operation is cancelled, don't wait for it to execute since it may have already been cancelled
        // due to logoff. On some cases, the application may exit after we send cancel request to the task and 
        // if we wait for it, it causes an infinite hang. 
        return;
      }

      // Only these four session events map to sensor triggers; every other agent event yields null
      // and is ignored.
      var customQueryEvent = agentContext.Event switch
      {
        Win32AgentEvent.LoggedOn => (CustomQueryEvent?)CustomQueryEvent.AfterLogin,
        Win32AgentEvent.LoggingOff => CustomQueryEvent.BeforeLogoff,
        Win32AgentEvent.MachineSessionLocked => CustomQueryEvent.Locked,
        Win32AgentEvent.MachineSessionUnlocked => CustomQueryEvent.Unlocked,
        _ => null
      };

      if (!customQueryEvent.HasValue)
      {
        return;
      }

      // The user and device-only flag are resolved at the time of the event, not when the
      // subscriber was built.
      var userContext = await this.sensorUserContextProvider.GetSensorUserContextAsync().ConfigureAwait(false);

      await this.deviceSensorFacade.EvaluateCustomQueryBasedOnEventAsync(customQueryEvent.Value, userContext.UserSid, userContext.DeviceContextOnly).ConfigureAwait(false);
    }
  }
}
