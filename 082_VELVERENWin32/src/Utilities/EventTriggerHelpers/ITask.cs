/*
 * A scheduled task with a name and a state, and a Run method that returns the resulting TaskState.
 */
namespace VELVEREN.Win32.Utilities.EventTriggerHelpers
{
	public interface ITask
	{
		string Name { get; }

		TaskState State { get; }

		TaskState Run();
	}

	public enum TaskState
	{
		Unknown,
		Disabled,
		Queued,
		Ready,
		Running,
	}

}
