/*
 * Asks Task Scheduler whether a task with the given name exists, opening and disposing a
 * TaskService connection on every call. The class is marked as excluded from code coverage.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32.TaskScheduler;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Implementation
{
    [ExcludeFromCodeCoverage]
    public class TaskServiceWrapper : ITaskServiceWrapper
    {
        public bool IsTaskAvailable(string taskName)
        {
            using (var ts = new TaskService())
            {
                return ts.GetTask(taskName) != null;
            }
        }
    }
}
