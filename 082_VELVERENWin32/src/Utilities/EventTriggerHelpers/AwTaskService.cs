/*
 * Adapts a task service wrapper to ITaskService, wrapping raw tasks in AwTask and new definitions
 * in AwTaskDefinition. A caller takes a definition from NewTask and fills its trigger and action
 * lists and its settings. It then passes the definition to RegisterTaskDefinitionOnRootFolder,
 * which copies the lists into it before registering it under the root folder.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.TaskScheduler;

namespace VELVEREN.Win32.Utilities.EventTriggerHelpers
{
    public class AwTaskService : ITaskService
    {
        private readonly ITaskServiceWrapper taskService;
        private readonly ILogger logger;

        public AwTaskService(ITaskServiceWrapper taskService, ILogger<AwTaskService> logger)
        {
            this.taskService = taskService;
            this.logger = logger;
        }

        public ITask GetTask(string name)
        {
            try
            {
                // A missing task and a thrown exception both end in a null return, and only the
                // exception is logged.
                var task = taskService.GetTask(name);
                if (task != null)
                {
                    return new AwTask(task);
                }
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Exception getting task.");
            }

            return null;
        }

        public List<ITask> GetTasksInFolder(string path)
        {
            var taskList = new List<ITask>();

            // A lone backslash selects the root folder directly; any other path goes through
            // GetFolder, and a null folder leaves tasks null, so the method returns an empty list.
            var tasks = path == @"\"
            ? taskService.RootFolder.Tasks
            : taskService.GetFolder(path)?.Tasks;
            if (tasks != null)
            {
                foreach (var task in tasks)
                {
                    taskList.Add(new AwTask(task));
                }
            }
            else
            {
                logger.LogDebug("No tasks found at: {path}", path);
            }

            return taskList;
        }

        public ITaskDefinition NewTask()
        {
            return new AwTaskDefinition(taskService.NewTask());
        }

        public void RegisterTaskDefinitionOnRootFolder(string taskName, ITaskDefinition taskDefinition)
        {
            taskDefinition.PopulateAllValues();

            taskService.RootFolder.RegisterTaskDefinition(taskName, taskDefinition.GetTaskDefinition());
        }

        public void DeleteTaskDefinitionFromRootFolder(string name)
        {
            taskService.RootFolder.DeleteTask(name, false);
        }
    }
}
