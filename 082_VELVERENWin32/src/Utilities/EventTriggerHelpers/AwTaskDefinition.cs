/*
 * Keeps triggers and actions for a Task Scheduler TaskDefinition in its own lists, while
 * description and battery settings pass straight through to the wrapped definition. The lists
 * reach the definition only when PopulateAllValues runs, which AwTaskService calls right before
 * registering it.
 */
using System.Collections.Generic;
using Microsoft.Win32.TaskScheduler;

namespace VELVEREN.Win32.Utilities.EventTriggerHelpers
{
    public class AwTaskDefinition : ITaskDefinition
    {
        private readonly TaskDefinition taskDefinition;

        public string RegistrationInfo_Description { get => taskDefinition.RegistrationInfo.Description; set => taskDefinition.RegistrationInfo.Description = value; }
        public List<IEventTrigger> Triggers { get; set; }
        public List<IExecAction> Actions { get; set; }
        public bool Settings_StopIfGoingOnBatteries { get => taskDefinition.Settings.StopIfGoingOnBatteries; set => taskDefinition.Settings.StopIfGoingOnBatteries = value; }
        public bool Settings_DisallowStartIfOnBatteries { get => taskDefinition.Settings.DisallowStartIfOnBatteries; set => taskDefinition.Settings.DisallowStartIfOnBatteries = value; }

        /// <summary>
        /// Appends every trigger and action in list order without clearing the definition first, so
        /// a second call adds the same items again.
        /// </summary>
        public void PopulateAllValues()
        {
            foreach (var trigger in Triggers)
            {
                taskDefinition.Triggers.Add(trigger.GetTrigger());
            }

            foreach (var action in Actions)
            {
                taskDefinition.Actions.Add(action.GetAction());
            }
        }

        /// <summary>
        /// Both lists start empty, so PopulateAllValues on a fresh instance adds nothing.
        /// </summary>
        public AwTaskDefinition(TaskDefinition taskDefinition = null)
        {
            this.taskDefinition = taskDefinition;
            Triggers = new List<IEventTrigger>();
            Actions = new List<IExecAction>();
        }

        public TaskDefinition GetTaskDefinition()
        {
            return taskDefinition;
        }
    }
}
