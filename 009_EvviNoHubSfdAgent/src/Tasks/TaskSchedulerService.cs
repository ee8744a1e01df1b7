/*
 * Looks up, creates, enables and deletes Windows Task Scheduler tasks for the agent. EnsureTasks
 * first clears the legacy folder, then makes sure the current tasks folder exists and sets up
 * three tasks from XML definitions embedded as resources, enabling each one. A task already
 * present at its path is kept and only enabled, so its XML is read but not reapplied. Lookups use
 * the shared TaskService.Instance, while EnsureTasks opens and disposes its own TaskService.
 */
using System;
using Microsoft.Win32.TaskScheduler;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Common.Utils;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Resources;
using Task = Microsoft.Win32.TaskScheduler.Task;

namespace EvviNo.Hub.SfdAgent.Tasks
{
    public class TaskSchedulerService
    {
        public TaskSchedulerService()
        {
        }

        /// <summary>
        /// Exceptions from the lookup reach the caller here, unlike the two out-parameter variants
        /// below.
        /// </summary>
        public Task GetTask(string taskPath)
        {
            var task = TaskService.Instance.GetTask(taskPath);
            return task;
        }

        /// <summary>
        /// Returns false both when no task is found and when the lookup throws; the exception is
        /// logged and task is set to null.
        /// </summary>
        public bool GetTask(string taskPath, out Task task)
        {
            try
            {
                task = TaskService.Instance.GetTask(taskPath);
                return task != null;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception getting task '{taskPath}': {ex}");
                task = default(Task);
                return false;
            }
        }

        /// <summary>
        /// Works like the out overload above but goes through GetTask(string), whose exceptions are
        /// caught here.
        /// </summary>
        public bool TryGetTask(string taskPath, out Task task)
        {
            try
            {
                task = GetTask(taskPath);
                return task != null;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception getting task '{taskPath}': {ex}");
                task = default;
                return false;
            }
        }

        /// <summary>
        /// Keeps going after a failed task so each of the three is attempted; returns true only if
        /// all three were set up, and false on any thrown exception.
        /// </summary>
        public virtual bool EnsureTasks()
        {
            Logger.TraceSource.Information("EnsureTasks executing");

            // If any tasks exists in the old folder, delete the folder.
            try
            {
                // Runs before the current folder is touched; its errors are logged and swallowed,
                // so a failed legacy cleanup does not block setting up the new tasks.
                EnsureLegacyTasksRemoved();

                using (var taskService = new TaskService())
                {
                    var folder = taskService.GetFolder(SfdConstants.Tasks.TasksFolder);
                    // The folder is created under the root only when GetFolder returned null;
                    // afterwards it is only disposed, because the tasks are registered by path
                    // from the root folder.
                    if (folder == null)
                    {
                        folder = taskService.RootFolder.CreateFolder(SfdConstants.Tasks.TasksFolder);
                    }

                    bool success = true;
                    using (folder)
                    {
                        if (!EnsureTask(taskService, SfdConstants.Tasks.InstallValidationPath, Files.UninstallTask))
                        {
                            Logger.TraceSource.Error("Unable to create task " + SfdConstants.Tasks.InstallValidationPath);
                            success = false;
                        }

                        if (!EnsureTask(taskService, SfdConstants.Tasks.RequiredAppsCheckPath, Files.RequiredAppsCheckTask))
                        {
                            Logger.TraceSource.Error("Unable to create task " + SfdConstants.Tasks.RequiredAppsCheckPath);
                            success = false;
                        }
                        if (!EnsureTask(taskService, SfdConstants.Tasks.DeploymentQueuePath, Files.ProcessQueueTask))
                        {
                            Logger.TraceSource.Error("Unable to create task " + SfdConstants.Tasks.DeploymentQueuePath);
                            success = false;
                        }
                    }

                    Logger.TraceSource.Information($"Created tasks {success}");
                    return success;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception ensuring tasks: {ex}");
                return false;
            }
        }

        public void DeleteTasksFolders()
        {
            // There is no exception handling here, so a failure in one TaskUtils.DeleteTasks call
            // skips the later deletions and reaches the caller; folders go base, current, then
            // legacy.
            Logger.TraceSource.Error("Deleting all tasks folders.");
            // Remove the base folder containing/deleting all our tasks.
            TaskUtils.DeleteTasks(SfdConstants.Tasks.TasksFolderBase);
            TaskUtils.DeleteTasks(SfdConstants.Tasks.TasksFolder);
            TaskUtils.DeleteTasks(SfdConstants.Tasks.TasksFolderLegacy);
        }

        private bool EnsureTask(TaskService taskService, string taskpath, string taskFilePath)
        {
            try
            {
                // Fails before touching the scheduler when the embedded resource cannot be read.
                if (!Resources.Files.ReadFileResource(taskFilePath, out var data))
                {
                    Logger.TraceSource.Error("Unable to read resource " + taskFilePath);
                    return false;
                }

                // An existing task at taskpath is reused without re-registering, so changes to the
                // embedded XML only reach tasks created fresh; a missing one is registered with
                // CreateOrUpdate under the service account.
                var t = taskService.GetTask(taskpath) ??
                        taskService.RootFolder.RegisterTask(taskpath,
                                                            data,
                                                            TaskCreation.CreateOrUpdate,
                                                            null,
                                                            null,
                                                            TaskLogonType.ServiceAccount);

                using (t)
                {
                    return SetTaskEnabled(t);
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception ensuring task '{taskpath}': {ex}");
                return false;
            }
        }

        private void EnsureLegacyTasksRemoved()
        {
            Logger.TraceSource.Information("EnsureLegacyTasksRemoved executing");

            try
            {
                // if any tasks exists in the old folder, delete the folder
                TaskUtils.DeleteTasks(SfdConstants.Tasks.TasksFolderLegacy);
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception ensuring legacy tasks removed: {ex}");
            }
        }

        /// <summary>
        /// A null task gives false; an already enabled task gives true with nothing changed.
        /// </summary>
        private bool SetTaskEnabled(Task task)
        {
            try
            {
                if (task == null)
                {
                    Logger.TraceSource.Error("Unable to register null task");
                    return false;
                }

                if (task.Definition.Settings.Enabled)
                {
                    Logger.TraceSource.Error("Already registered task " + task.Name);
                    return true;
                }

                // Setting Enabled changes only the in-memory definition; RegisterChanges writes it
                // back to the scheduler.
                task.Definition.Settings.Enabled = true;
                task.RegisterChanges();
                Logger.TraceSource.Error("Successfully registered task " + task.Name);
                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception enabling task '{task?.Name}': {ex}");
                return false;
            }
        }
    }
}
