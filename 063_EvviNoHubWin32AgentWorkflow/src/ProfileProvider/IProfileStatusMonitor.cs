using LanvaRen.UEM.WorkflowEngine.Interfaces;
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.ProfileProvider
{
    /// <summary>
    /// Profile status monitor for monitoring the profile status of the step.
    /// </summary>
    public interface IProfileStatusMonitor
    {
        /// <summary>
        /// Start the upwatcher.
        /// </summary>
        void Start();

        /// <summary>
        /// Stop the upwatcher.
        /// </summary>
        void Stop();

        /// <summary>
        /// Remove all the profiles that are installed on the device.
        /// This is used when the agent is unenrolling from the Console.
        /// </summary>
        Task RemoveInstalledProfilesAsync();

        /// <summary>
        /// Schedules the workflow step profile monitoring.
        /// </summary>
        /// <param name="scheduleMessage">Message containing the required details for scheduling.</param>
        /// <param name="delaySpan">Time after which the scheduled message will be sent.</param>
        Task<bool> Schedule(IWorkflowStepScheduleMessage scheduleMessage, TimeSpan delaySpan);
    }
}
