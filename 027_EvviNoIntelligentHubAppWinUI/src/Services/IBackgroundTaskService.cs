using System;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// The interface for Hub built in background task service.
    /// The Background Task is a process runs behind without a user interface in Windows.
    /// The extended Execution will help to extend the process execution time with Extended Execution time session.
    /// The built in BackgroundTask service only register when the app launched in user profile and the default setting will auto remove unused background task.
    /// https://learn.microsoft.com/en-us/windows/uwp/launch-resume/support-your-app-with-background-tasks.
    /// https://learn.microsoft.com/en-us/windows/uwp/launch-resume/support-your-app-with-background-tasks#background-task-difference-between-uwp-and-winui-3-desktop-apps.
    /// </summary>
    public interface IBackgroundTaskService
    {
        /// <summary>
        /// Register of the background task sent to built-in background task service.
        /// </summary>
        /// <param name="taskName">The name of the task that host to execute.</param>
        /// <param name="taskGuid">The unique identifier save and reference to the task.</param>
        /// <param name="backgroundTrigger">If task isn't required for user to initiate and assist.</param>
        /// <returns>Task Class.</returns>
        Task RegisterBackgroundTaskAsync(string taskName, Guid taskGuid, IBackgroundTrigger backgroundTrigger);

        /// <summary>
        /// Unregister the background task based on the task value.
        /// </summary>
        /// <param name="taskName">The name of the task that host to execute.</param>
        /// <returns>True or false if the register and remove successfully.</returns>
        bool UnregisterBackgroundTask(string taskName);

        /// <summary>
        /// Register the background task to corresponding process. And each process only allow one background task.
        /// </summary>
        /// <typeparam name="TaskType">The type of background task implementation to register.</typeparam>
        /// <typeparam name="TaskInterface">The type to register for. This is typically the interface that the background task implementation inherits from.</typeparam>
        void RegisterProcessForBackgroundTask<TaskType, TaskInterface>() where TaskType : TaskInterface, new();
    }
}
