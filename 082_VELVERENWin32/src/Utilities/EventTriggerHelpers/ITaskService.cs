/*
 * Looks up tasks by name or folder, and registers or deletes definitions by name in the root
 * folder. NewTask returns the ITaskDefinition type that RegisterTaskDefinitionOnRootFolder
 * accepts.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.Utilities.EventTriggerHelpers
{
	public interface ITaskService
	{
		ITask GetTask(string name);

		List<ITask> GetTasksInFolder(string path);

		ITaskDefinition NewTask();

		void RegisterTaskDefinitionOnRootFolder(string taskName, ITaskDefinition taskDefinition);

		void DeleteTaskDefinitionFromRootFolder(string name);
	}
}
