/*
 * Contract for an in-memory store of profile schedules keyed by string and enumerable as key and
 * wrapper pairs. Entries are removed by workflow UUID and step name.
 */
using EvviNo.Hub.Win32Agent.Workflow.Scheduler;
using System;
using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.Workflow.ProfileProvider
{
    public interface IInMemoryProfileScheduleEventStore : IEnumerable<KeyValuePair<string, ScheduleWrapper>> 
    {
        IEnumerable<string> Keys { get; }
        void AddProfileSchedule(string key, ScheduleWrapper scheduleWrapper);
        void Remove(Guid workflowUuid, string stepName);
    }
}
