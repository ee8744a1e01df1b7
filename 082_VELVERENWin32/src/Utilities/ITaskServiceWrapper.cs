using Microsoft.Win32.TaskScheduler;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// The Windows Task Scheduler service as the agent uses it.
    /// </summary>
    public interface ITaskServiceWrapper
    {
        TaskFolder RootFolder { get; }

        Task GetTask(string taskPath);

        TaskFolder GetFolder(string folderName);

        TaskDefinition NewTask();
    }
}
