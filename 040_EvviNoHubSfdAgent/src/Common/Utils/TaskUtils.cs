using Microsoft.Win32.TaskScheduler;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Diagnostics;

using Task = System.Threading.Tasks.Task;

namespace EvviNo.Hub.SfdAgent.Common.Utils
{
    /// <summary>
    /// Normalizes management of Windows Tasks
    /// </summary>
    public static class TaskUtils
    {
        /// <summary>
        /// Runs the task asynchronous.
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <returns></returns>
        public static async Task<bool> RunTaskAsync(string taskName)
        {
            // Declared outside the try so the catch can log the folder path once it was found; it
            // stays null if GetFolder throws.
            TaskFolder taskFolder = null;

            try
            {
                using (var ts = new TaskService())
                {
                    taskFolder = ts.GetFolder(SfdConstants.Tasks.TasksFolder);
                    if (taskFolder == null)
                    {
                        Trace.TraceWarning($"Task folder '{SfdConstants.Tasks.TasksFolder}' not found.");
                        return false;
                    }

                    // SingleOrDefault throws when more than one task matches case-insensitively;
                    // the catch below then logs it and the method returns false.
                    var task = taskFolder.Tasks.SingleOrDefault(x => x.Name.Equals(taskName, StringComparison.InvariantCultureIgnoreCase));
                    if (task == null)
                    {
                        Trace.TraceWarning($"Task '{taskFolder.Path}\\{taskName}' not found.");
                        return false;
                    }

                    Trace.TraceInformation("Running task: " + taskFolder.Path + @"\" + taskName);
                    // The task's own name is passed as its single argument.
                    var result = task.Run(new string[] { task.Name });
                    // A null result is handled the same way as a missing task: it is logged and
                    // the method returns false.
                    if (result == null)
                    {
                        Trace.TraceWarning($"Task '{taskFolder.Path}\\{taskName}' not found.");
                        return false;
                    }

                    // Polls every 100 ms for at most about 5 seconds. If the task finishes or
                    // fails before it is seen as Running, the method returns false even though the
                    // task did run.
                    var timer = new Stopwatch();
                    timer.Start();

                    // It should be safe to wait until the task is running: the Task Scheduler spawns another non-privileged process
                    while (task.State != TaskState.Running && timer.ElapsedMilliseconds < 5000)
                    {
                        await Task.Delay(100).ConfigureAwait(false);
                    }

                    Trace.TraceInformation($"Task task: {taskFolder.Path}\\{taskName} is {task.State} after {timer.Elapsed.TotalSeconds:0.###} seconds");

                    // The state is read again here, so it can differ from the value logged above.
                    return task.State == TaskState.Running;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Unable to run the sfd task: {taskFolder?.Path}\\{taskName}, {ex}");
            }

            return false;
        }

        /// <summary>
        /// Stops the task.
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <returns></returns>
        public static bool StopTask(string taskName)
        {
            using(var ts = new TaskService())
            {
                return StopTask(ts, taskName);
            }
        }


        /// <summary>
        /// Deletes the task.
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <returns></returns>
        public static bool DeleteTask(string taskName)
        {
            using(var ts = new TaskService())
            {
                return DeleteTask(ts, taskName);
            }
        }

        /// <summary>
        /// Removes the task triggers.
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <returns></returns>
        public static bool RemoveTaskTriggers(string taskName)
        {
            using(var ts = new TaskService())
            {
                return RemoveTaskTriggers(ts, taskName);
            }
        }

        /// <summary>
        /// Stops all tasks asynchronous.
        /// </summary>
        /// <returns></returns>
        public static Task StopAllTasksAsync()
        {
            // The three folders are stopped in parallel, and each runs on its own TaskService
            // instance. A folder that does not exist is skipped inside StopAllTasks.
            var stopNewTasks = Task.Run(() =>
            {
                using (var ts = new TaskService())
                {
                    StopAllTasks(ts.GetFolder(SfdConstants.Tasks.TasksFolder));
                }
            });

            var stopLegacyTasks = Task.Run(() =>
            {
                using (var ts = new TaskService())
                {
                    StopAllTasks(ts.GetFolder(SfdConstants.Tasks.TasksFolderLegacy));
                }
            });

            var stopLegacyTasks2 = Task.Run(() =>
            {
                using (var ts = new TaskService())
                {
                    StopAllTasks(ts.GetFolder(SfdConstants.Tasks.TasksFolderLegacy2));
                }
            });

            // If any of the three tasks throws, the returned task faults and carries all the
            // exceptions.
            return Task.WhenAll(stopNewTasks, stopLegacyTasks, stopLegacyTasks2);
        }

        /// <summary>
        /// Determines whether [is task running] [the specified task name].
        /// </summary>
        /// <param name="taskName">Name of the task.</param>
        /// <returns></returns>
        public static bool TaskRunning(string taskName)
        {
            try
            {
                using (var ts = new TaskService())
                {
                    var taskFolder = ts.GetFolder(SfdConstants.Tasks.TasksFolder);
                    // Unlike RunTaskAsync, this match is case-sensitive and exact. A missing
                    // folder is reported as "not found", just like a missing task.
                    var task = taskFolder?.Tasks.SingleOrDefault(x => x.Name == taskName);
                    if (task == null)
                    {
                        Trace.TraceError($"Task '{taskName}' not found.");
                        return false;
                    }

                    Trace.TraceInformation($"{taskName} is in state: " + task.State);

                    return task.State == TaskState.Running;
                }
            }
            catch (Exception e)
            {
                Trace.TraceError($"Unable to query the sfd task: {taskName}, {e}");
            }

            return false;
        }
        
        /// <summary>
        /// Deletes the directory, a.k.a task folder, and its associated child tasks and folders at the specified task folder path.
        /// </summary>
        /// <param name="taskFolder">The task folder path, e.x. \EvviNo Intelligent Hub.
        /// This is not the Folder path (\EvviNo Intelligent Hub)\ SFD\SfdLoop for windows. </param>
        /// <returns>True if the task folder and its tasks were deleted.</returns>
        public static bool DeleteTasks(string taskFolder)
        {
            Logger.TraceSource.Information($"Deleting tasks at {taskFolder}");

            using (var taskService = new TaskService())
            {
                return DeleteTasks(taskService, taskFolder);
            }
        }
        

        /// <summary>
        /// Internal method for deleting tasks from a given task task folder path.
        /// </summary>
        /// <param name="taskService">The task service.</param>
        /// <param name="taskFolder">The task folder path, e.x. \EvviNo Intelligent Hub.
        /// This is not the Folder path (\EvviNo Intelligent Hub)\ SFD\SfdLoop for windows. </param>
        /// <returns></returns>
        internal static bool DeleteTasks(TaskService taskService, string taskFolder)
        {
            try
            {
                // Returns true when the folder is absent, so deleting twice does not count as a
                // failure.
                using (var folder = taskService.GetFolder(taskFolder))
                {
                    // Task Folder does not exist. Nothing to do
                    if (folder == null)
                        return true;

                    // The parent is needed for attempting to reclaim the empty folder after we remove our tasks.
                    using (var parent = folder.Parent)
                    {

                        // The parent is captured before its child is removed, because after the
                        // delete the child can no longer be asked for it.
                        if (!DeleteFolder(folder))
                        {
                            return false;
                        }

                        // Cleaning up the parent is best effort; its outcome does not change the
                        // true result.
                        DeleteEmptyFolder(parent);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"Exception deleting tasks at {taskFolder}: {e}");
                return false;
            }
        }

        /// <summary>
        /// Deletes the folder including tasks in the folder and subfolders
        /// as well as their subfolders and tasks recursively.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <returns></returns>
        internal static bool DeleteFolder(TaskFolder folder)
        {
            Logger.TraceSource.Information($"Deleting tasks and folder at {folder?.Path}");

            try
            {

                // AllTasks also covers tasks in subfolders, so when the recursion below reaches
                // those subfolders they may already be empty.
                var tasks = folder?.AllTasks;
                if (tasks == null)
                {
                    Logger.TraceSource.Warning("AllTasks is null for folder: " + folder?.Path);
                    return false;
                }

                foreach (var taskName in tasks.Select(t => t.Name))
                {
                    // Tasks are deleted by name, after the names are taken from the snapshot. The
                    // false argument means a task that is already gone does not throw.
                    folder.DeleteTask(taskName, false);
                }

                if (folder.SubFolders != null)
                {
                    foreach (var subFolder in folder.SubFolders)
                    {
                        // The results of the recursive calls are ignored; a subfolder that fails
                        // to delete still lets this folder report true.
                        DeleteFolder(subFolder);
                    }
                }

                Logger.TraceSource.Information("Deleting folder at " + folder.Name);
                // A folder can only be deleted through its parent. The root has no parent, so at
                // the root this step is skipped and the method still returns true.
                folder.Parent?.DeleteFolder(folder.Name, false);

                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError($"Unable to query the sfd task folder: {folder?.Path}\\{folder?.Name}, {e}");
                return false;
            }
        }

        /// <summary>
        /// Deletes a reference to an empty folder at the given path.
        /// This is not the folder path to the data: C:\ProgramData\EvteTo\ but other references between the tasks and the IDE.
        /// </summary>
        /// <param name="folder">The task folder that is expected o be empty to remove.</param>
        internal static void DeleteEmptyFolder(TaskFolder folder)
        {
            // Defensive
            if (folder == null || folder.Path == @"\")
                return;

            try
            {
                // SFD is using the shared path \EvviNo Intelligent Hub or \EvteTo LanvaRen LanvaRen Agent.
                // We should only delete those folders if empty.
                // We should only be deleting these empty folders in data telemetry or uninstall cleanup activities. 

                if ((folder.Tasks?.Count ?? 0) > 0 || (folder.SubFolders?.Count ?? 0) > 0)
                    return;

                Logger.TraceSource.Information("Deleting empty folder at " + folder.Path);
                folder.Parent?.DeleteFolder(folder.Name, false);
            }
            catch (Exception e)
            {
                // Best Effort, suppression only logging
                Logger.TraceSource.Warning($"Unable to delete empty folder: {folder.Path}, {e}");
            }
        }

        /// <summary>
        /// Deletes an SFD task.
        /// </summary>
        /// <param name="taskService">The Task ServiceInstance.</param>
        /// <param name="taskName">The name of the task to delete.</param>
        /// <returns></returns>
        internal static bool DeleteTask(TaskService taskService, string taskName)
        {
            try
            {
                // Deletes from both the current folder and one legacy folder, and never throws
                // when the task is missing. The method returns false after an exception.
                taskService.GetFolder(SfdConstants.Tasks.TasksFolder)?.DeleteTask(taskName, false);
                taskService.GetFolder(SfdConstants.Tasks.TasksFolderLegacy2)?.DeleteTask(taskName, false);

                Trace.TraceInformation("Deleted sfd task: {0}", taskName);
            }
            catch (Exception e)
            {
                Trace.TraceError($"Unable to delete the sfd task: {taskName}, {e}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops the task.
        /// </summary>
        /// <param name="taskService">The task service.</param>
        /// <param name="taskName">Name of the task.</param>
        /// <returns></returns>
        private static bool StopTask(TaskService taskService, string taskName)
        {
            try
            {
                // A missing folder or task counts as already stopped. Exceptions return false, as
                // does a task that is still Running or Queued after Stop.
                var taskFolder = taskService.GetFolder(SfdConstants.Tasks.TasksFolder);
                if (taskFolder == null)
                    return true;

                var task = taskFolder.Tasks.SingleOrDefault(x => x.Name == taskName);
                if (task == null)
                {
                    Trace.TraceWarning($"Task '{taskName}' not found.");
                    return true;
                }

                if (task.State == TaskState.Running || task.State == TaskState.Queued)
                {
                    Trace.TraceInformation("Stopping running task: " + task.Path + @"\" + task.Name);
                    task.Stop();
                }

                // The state is read again after Stop; a task that has not stopped yet makes this
                // return false.
                return task.State != TaskState.Running && task.State != TaskState.Queued;
            }
            catch (Exception e)
            {
                Trace.TraceError($"Unable to stop the sfd task: {taskName}, {e}");
                return false;
            }
        }

        /// <summary>
        /// Stops all tasks in folder.
        /// </summary>
        /// <param name="taskFolder">The task folder.</param>
        private static void StopAllTasks(TaskFolder taskFolder)
        {
            if (taskFolder == null)
                return;

            Trace.TraceInformation("Stopping tasks: " + taskFolder.Name);

            // AllTasks already includes subfolder tasks, and the recursion below walks the
            // subfolders again, so nested tasks can be checked and stopped more than once.
            foreach (var task in taskFolder.AllTasks)
            {
                Trace.TraceInformation($"Task: {task.Path}\\{task.Name}, stage: {task.State}");
                
                if (task.State == TaskState.Running || task.State == TaskState.Queued)
                {
                    // Each task's failure is caught on its own, so one task that won't stop does
                    // not keep the rest from being stopped.
                    try
                    {
                        Trace.TraceInformation("Stopping running task: " + task.Path + @"\" + task.Name);
                        task.Stop();
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError($"Unable to stop the sfd task: {task.Path}\\{task.Name}, {e}");
                    }
                }
            }

            Trace.TraceInformation("Done stopping tasks: " + taskFolder.Name);

            if (taskFolder.SubFolders != null)
            {
                foreach (var folder in taskFolder.SubFolders)
                {
                    StopAllTasks(folder);
                }
            }
        }

        /// <summary>
        /// Removes the task triggers.
        /// </summary>
        /// <param name="taskService">The task service.</param>
        /// <param name="taskName">Name of the task.</param>
        /// <returns></returns>
        private static bool RemoveTaskTriggers(TaskService taskService, string taskName)
        {
            try
            {
                var taskFolder = taskService.GetFolder(SfdConstants.Tasks.TasksFolder);
                if (taskFolder == null)
                {
                    // Falls back to the legacy folder only when the current folder does not exist.
                    taskFolder = taskService.GetFolder(SfdConstants.Tasks.LegacyTasksFolderBase + @"\" + SfdConstants.Tasks.TasksFolderName);
                    if (taskFolder == null)
                        return true;
                }

                var task = taskFolder.Tasks.SingleOrDefault(x => x.Name == taskName);
                if (task == null)
                {
                    Trace.TraceWarning($"Task '{taskName}' not found.");
                    return true;
                }

                // Triggers are removed one at a time from the front until none are left. The Any()
                // == true test also ends the loop when Triggers is null.
                while (task.Definition.Triggers?.Any() == true)
                {
                    Trace.TraceInformation("Removing task trigger for task: " + task.Path + @"\" + task.Name);
                    task.Definition.Triggers.RemoveAt(0);
                }

                // The changes to the definition are only kept once they are registered; without
                // this call the triggers would stay on the stored task.
                task.RegisterChanges();
            }
            catch (Exception e)
            {
                Trace.TraceError($"Problem removing triggers from task: {taskName}, {e}");
                return false;
            }

            return true;
        }

    }
}
