/*
 * Keeps a list of jobs described by EventManagerModel, which can be added, inserted, listed and
 * removed by JobType and EventType.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Process;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.Utilities.EventManager
{
    public interface IEventManager
    {
        void AddJobToEventManager(EventManagerModel model);

        IList<EventManagerModel> GetAllJobFromEventManger();

        /// <summary>
        /// Takes only a JobType, unlike RemoveEventFromEventManager, which also needs an EventType.
        /// </summary>
        void RemoveAllJobsFromEventManager(JobType jobType);

        void RemoveEventFromEventManager(JobType jobType, EventType eventType, string eventData = "");

        /// <summary>
        /// dateTime is optional and is null when omitted.
        /// </summary>
        void InsertJobToEventManager(JobType jobType, EventType eventType, DateTime? dateTime = null);
    }
}
