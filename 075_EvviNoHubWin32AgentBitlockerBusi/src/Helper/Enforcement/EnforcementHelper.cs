/*
 * Adds or removes a scheduled task named "Lanvaren" that reacts to events in the BitLocker
 * Management event log. When enforcement is on, the task is built with four event triggers and an
 * action that runs Win32AgentIPC.exe with the argument "BitlockerTrigger". When it is off, the
 * task is deleted by the same name. Errors from the task service are logged and not thrown.
 */
using VELVEREN.Win32.Utilities.EventTriggerHelpers;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using System.IO;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper.Enforcement
{
    public class EnforcementHelper : IEnforcementHelper
    {
        private readonly IHelper helper;
        private readonly ITaskService taskService;
        private readonly ILogger<EnforcementHelper> logger;

        public EnforcementHelper(IHelper helper, ITaskService taskService, ILogger<EnforcementHelper> logger)
        {
            this.helper = helper;
            this.taskService = taskService;
            this.logger = logger; 
        }

        /// <summary>
        /// The helper methods return true or false, but that result is discarded here, so a failure
        /// shows only in the error log and the caller cannot detect it.
        /// </summary>
        public void HandleEnforcement(bool realTimeEnforcement)
        {
            if (realTimeEnforcement)
            {
                this.logger.LogDebug("Adding triggers for real-time enforcement...");
                this.AddTriggerForEnforcement();
            }
            else
            {
                this.logger.LogDebug("Checking and removing triggers for real-time enforcement...");
                this.RemoveTriggerForEnforcement();
            }
            this.logger.LogDebug("Done handling enforcement");
        }

        private bool AddTriggerForEnforcement()
        {
            try
            {
                // The lookup result only decides whether the debug message is written; the code
                // below builds and registers a new task in either case.
                var task = this.taskService.GetTask(@"\Lanvaren");

                if (task == null)
                {
                    this.logger.LogDebug("Task is null, adding new task");
                }

                var newTask = this.taskService.NewTask();

                newTask.RegistrationInfo_Description = "Lanvaren Bitlocker Trigger";

                // Each trigger listens to the same log channel and provider and differs only by
                // event ID, so the action runs when any of the four events is logged.
                newTask.Triggers.Add(this.GetEventTriggerForEventId(773));
                newTask.Triggers.Add(this.GetEventTriggerForEventId(770));
                newTask.Triggers.Add(this.GetEventTriggerForEventId(771));
                newTask.Triggers.Add(this.GetEventTriggerForEventId(776));

                var action = new AwExecAction(Path.Combine(this.helper.AgentBinaryPath, "Win32AgentIPC.exe"), "BitlockerTrigger", this.helper.AgentBinaryPath);

                newTask.Actions.Add(action);

                // Both battery settings are false, so the task can start on battery power and is
                // not stopped when the device switches to battery.
                newTask.Settings_StopIfGoingOnBatteries = false;

                newTask.Settings_DisallowStartIfOnBatteries = false;

                // The name passed here must match the one in RemoveTriggerForEnforcement, or
                // turning enforcement off would leave this task in place.
                this.taskService.RegisterTaskDefinitionOnRootFolder("Lanvaren", newTask);

                return true;
            }
            catch (System.Exception exception)
            {
                this.logger.LogError(exception, "Failed to add trigger for Bitlocker Enforcement");
            }

            return false;
        }

        private bool RemoveTriggerForEnforcement()
        {
            try
            {
                this.taskService.DeleteTaskDefinitionFromRootFolder("Lanvaren");
                return true;
            }
            catch (System.Exception exception)
            {
                this.logger.LogError(exception, "Failed to remove task.");
            }
            return false;
        }

        private IEventTrigger GetEventTriggerForEventId(int eventId)
        {
            var trigger = new AwEventTrigger();

            trigger.SetBasic(
                "Microsoft-Windows-BitLocker/BitLocker Management",
                "Microsoft-Windows-BitLocker-API",
                eventId);

            return trigger;
        }
    }
}
