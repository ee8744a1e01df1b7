namespace VELVEREN.Win32.Utilities.EventManager
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using VELVEREN.Win32.Agent.Entity;
    using Microsoft.Extensions.Logging;

    /// <summary>
    ///  EventManager Class
    /// </summary>
    public class EventManager : IEventManager
    {
        private readonly ConcurrentDictionary<Guid, EventManagerModel> eventList;
        private readonly ILogger<EventManager> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventManager" /> class.
        /// </summary>
        /// <param name="logger">DI for the logger</param>
        public EventManager(ILogger<EventManager> logger)
        {
            this.eventList = new ConcurrentDictionary<Guid, EventManagerModel>();
            this.logger = logger;
        }

        /// <summary>
        /// Gets the event list
        /// </summary>
        public ConcurrentDictionary<Guid, EventManagerModel> EventList => this.eventList;

        /// <summary>
        /// Method to add the job to the event manager event list.
        /// </summary>
        /// <param name="model">EventManagerModel</param>
        public void AddJobToEventManager(EventManagerModel model)
        {
            this.eventList.TryAdd(Guid.NewGuid(), model);
        }

        /// <summary>
        /// Method to retreive all the jobs from the event manager.
        /// </summary>
        /// <returns>Event manager model</returns>
        public IList<EventManagerModel> GetAllJobFromEventManger()
        {
            return this.eventList.Values.ToList();
        }

        /// <summary>
        /// Method to remove job from event manager based on the job type.
        /// </summary>
        /// <param name="jobType">job Type to be removed</param>
        public void RemoveAllJobsFromEventManager(JobType jobType)
        {
            foreach (var job in this.eventList.Where(x => x.Value.JobType == jobType).ToList())
            {
                this.eventList.TryRemove(job.Key, out _);
            }
        }

        /// <summary>
        /// This method is used to remove job from event manager.
        /// </summary>
        /// <param name="jobType">Job Type (Admin Reassignment,User Reassignment, Device Roaming)</param>
        /// <param name="eventType">EventType(logon,logoff)</param>
        /// <param name="eventData">EventData of the logon/logoff event.</param>
        public void RemoveEventFromEventManager(JobType jobType, EventType eventType, string eventData = "")
        {
            foreach (var job in this.eventList.Where(x => x.Value.JobType == jobType && x.Value.EventType == eventType && (string.IsNullOrEmpty(eventData) || x.Value.EventData == eventData)).ToList())
            {
                this.eventList.TryRemove(job.Key, out _);
            }
        }

        /// <summary>
        /// Method to add the job with type and eventtype to event manager delegate.
        /// </summary>
        /// <param name="jobType">Job type</param>
        /// <param name="eventType">Event Type</param>
        /// <param name="dateTime">Date time</param>
        public void InsertJobToEventManager(JobType jobType, EventType eventType, DateTime? dateTime = default)
        {
            bool isJobPresent;

            if (eventType == EventType.Logon)
            {
                isJobPresent = this.GetAllJobFromEventManger().Any(list => list.JobType == jobType && (list.EventType == EventType.Logon || list.EventType == EventType.EventListenerStarted));
            }
            else
            {
                isJobPresent = this.GetAllJobFromEventManger().Any(list => list.JobType == jobType && list.EventType == eventType);
            }

            if (!isJobPresent)
            {
                DateTime executionTime = dateTime ?? DateTime.Now;
                this.AddJobToEventManager(new EventManagerModel
                {
                    JobType = jobType,
                    EventType = eventType,
                    ExecutionTime = executionTime,
                });

                if (eventType != EventType.EventListenerStarted)
                {
                    this.logger.LogInformation("User Reassignment Attempt at {executionTime} for {eventType} Event ", executionTime, eventType.ToString());
                }
            }
            else
            {
                this.logger.LogDebug("Reassignment Job already exists for event type {eventType}", eventType.ToString());
            }
        }
    }
}
