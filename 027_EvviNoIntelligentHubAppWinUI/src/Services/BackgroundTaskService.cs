/*
 * Registers and removes Windows background tasks, and makes this process the COM server for a task
 * type. RegisterBackgroundTaskAsync first asks the system for background access. It then removes
 * any existing registration of the same name through UnregisterBackgroundTask and registers a new
 * one whose entry point is a COM class id. RegisterProcessForBackgroundTask publishes a class
 * factory for a type's class id so that the system can create the task object inside this running
 * process. Each method logs its errors instead of rethrowing them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Windows.ApplicationModel.Background;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.WinUI.ComApi;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <inheritdoc/>
    public class BackgroundTaskService : IBackgroundTaskService
    {
        private readonly ILogger<IBackgroundTaskService> logger;

        /// <summary>
        /// Creates an instance of <see cref="BackgroundTaskService" />
        /// </summary>
        public BackgroundTaskService(ILogger<IBackgroundTaskService> logger)
        {
            Validator.ValidateObject(logger, nameof(logger));
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task RegisterBackgroundTaskAsync(string taskName, Guid taskGuid, IBackgroundTrigger backgroundTrigger)
        {
            try
            {
                BackgroundAccessStatus requestAccess = await BackgroundExecutionManager.RequestAccessAsync();

                // Any other access status skips registration silently, with no log entry and no
                // exception.
                if (requestAccess == BackgroundAccessStatus.AlwaysAllowed || requestAccess == BackgroundAccessStatus.AllowedSubjectToSystemPolicy)
                {
                    // A registration with the same name is removed first, because registering
                    // again would add a second task with that name rather than replace the first.
                    UnregisterBackgroundTask(taskName);

                    BackgroundTaskBuilder builder = new BackgroundTaskBuilder
                    {
                        Name = taskName
                    };

                  // The entry point is a class id, not a class name, so activation goes through
                  // the factory that RegisterProcessForBackgroundTask registers when that type's
                  // GUID equals taskGuid.
                  builder.SetTaskEntryPointClsid(taskGuid);
                  builder.SetTrigger(backgroundTrigger);
                  builder.Register();

                    logger.LogInformation("Successfully registered to {task}", taskName);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while registering to {task}", taskName);
            }
        }

        ///<inheritdoc/>
        public bool UnregisterBackgroundTask(string taskName)
        {
            try
            {
                // To Unregister  the particular task
                var taskData = BackgroundTaskRegistration.AllTasks.FirstOrDefault(task => task.Value.Name == taskName);
                  
                // When no name matches, FirstOrDefault on the AllTasks dictionary yields a default
                // pair whose Value is null; a missing task counts as success. Only the first match
                // is removed.
                if (taskData.Value == null)
                {
                    logger.LogInformation("No task found to unregister.");
                    return true;
                }
                // Passing true also cancels an instance of the task that is currently running.
                taskData.Value.Unregister(true);

                logger.LogInformation("Successfully Unregistered the {task}", taskName);
                return true;

            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while Unregistering to {task}", taskName);
            }

            // Reached only when the lookup or the unregister call threw.
            return false;
        }
        /// <inheritdoc/>
        public void RegisterProcessForBackgroundTask<TaskType, TaskInterface>()
            where TaskType : TaskInterface, new()
        {

            try
            {
                // This is the class id the system asks for when it activates the task; it must
                // equal the Guid passed to RegisterBackgroundTaskAsync.
                Guid guid = typeof(TaskType).GUID;
                var backgroundTaskFactory = new CppComApi.BackgroundTaskFactory<TaskType, TaskInterface>();
                // A local-server, multiple-use registration lets one factory object answer every
                // activation request sent to this process.
                CppComApi.CoRegisterClassObject(ref guid,
                    (IClassFactory)backgroundTaskFactory,
                (uint)CppComApi.CLSCTX.CLSCTX_LOCAL_SERVER,
                (uint)CppComApi.REGCLS.REGCLS_MULTIPLEUSE,
                out uint cookie);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "RegisterProcessForBackgroundTask");
            }
        }
    }
}
