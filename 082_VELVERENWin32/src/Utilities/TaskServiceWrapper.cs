using System;
using Microsoft.Win32.TaskScheduler;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Hands each call to the local machine's Task Scheduler service.
    /// </summary>
    public class TaskServiceWrapper : ITaskServiceWrapper, IDisposable
    {
        private readonly Lazy<TaskService> taskService = new Lazy<TaskService>(() => new TaskService());

        public TaskFolder RootFolder => taskService.Value.RootFolder;

        public Task GetTask(string taskPath) => taskService.Value.GetTask(taskPath);

        public TaskFolder GetFolder(string folderName) => taskService.Value.GetFolder(folderName);

        public TaskDefinition NewTask() => taskService.Value.NewTask();

        public void Dispose()
        {
            if (taskService.IsValueCreated)
            {
                taskService.Value.Dispose();
            }
        }
    }
}
