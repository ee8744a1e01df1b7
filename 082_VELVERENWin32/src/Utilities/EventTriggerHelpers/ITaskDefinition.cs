/*
 * Editable wrapper over a Task Scheduler TaskDefinition: the description, trigger and action
 * lists, and battery settings are properties, and GetTaskDefinition returns the library object.
 */
using Microsoft.Win32.TaskScheduler;
using System.Collections.Generic;

namespace VELVEREN.Win32.Utilities.EventTriggerHelpers
{
	public interface ITaskDefinition
	{
		void PopulateAllValues();
		string RegistrationInfo_Description { get; set; }
		List<IEventTrigger> Triggers { get; set; }
		List<IExecAction> Actions { get; set; }
		bool Settings_StopIfGoingOnBatteries { get; set; }
		bool Settings_DisallowStartIfOnBatteries { get; set; }
		TaskDefinition GetTaskDefinition();
	}
}
