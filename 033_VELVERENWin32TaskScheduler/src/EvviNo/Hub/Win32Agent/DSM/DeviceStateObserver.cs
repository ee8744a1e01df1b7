namespace EvviNo.Hub.Win32Agent.DSM
{
    using Microsoft.Extensions.Logging;
    using System;
    using EvviNo.Hub.DeviceState;
    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.TaskScheduler.Workflow.Triggers;

    /// <summary>
    /// Subscribe for device state change.
    /// </summary>
    public class DeviceStateObserver : IDeviceStateObserver, IObserver<IStateInfo>
    {
        private readonly IStateWatcher watcher;
        private readonly IWorkflowEventTriggerManager workflowEventTriggerManager;
        private readonly ILogger<DeviceStateObserver> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceStateObserver" /> class.
        /// </summary>
        /// <param name="watcher">State watcher.</param>
        /// <param name="workflowEventTriggerManager">Workflow event trigger manager.</param>
        /// <param name="logger">logger</param>
        public DeviceStateObserver(IStateWatcher watcher, IWorkflowEventTriggerManager workflowEventTriggerManager, ILogger<DeviceStateObserver> logger)
        {
            this.watcher = watcher;
            this.workflowEventTriggerManager = workflowEventTriggerManager;
            this.logger = logger;
        }

        /// <summary>
        /// Provides the observer with new data.
        /// </summary>
        /// <param name="value">Device state value.</param>
        public void OnNext(IStateInfo value)
        {
            try
            {
                this.logger.LogDebug("Device state change event recieved with {StateInfo} ", value);
                this.workflowEventTriggerManager.InsertJobToEventManager(EventType.OnDeviceStateChange, value.FullyQualifiedName);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Error occurred while inserting job for device state change trigger : {stateInfo}", value);
            }
        }

        /// <summary>
        /// Notifies the observer that the provider has experienced an error condition.
        /// </summary>
        /// <param name="error">Error.</param>
        public void OnError(Exception error)
        {
            this.logger.LogError(error, "Device state change subscription throws an error.");
        }

        /// <summary>
        /// Notifies the observer that the provider has finished sending push-based notifications.
        /// </summary>
        public void OnCompleted()
        {
            this.logger.LogDebug("DeviceState change subscription has completed.");
        }

        /// <summary>
        /// Subscribe for device state change.
        /// </summary>
        public void Subscribe()
        {
            this.watcher.Subscribe(this);
        }
    }
}
