namespace VELVEREN.Win32.Utilities.EventDiagnostics
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;

    /// <summary>
    /// Model contains the model attributes that help in generate an event query.
    /// </summary>
    public class EventModel
    {
        private readonly string eventQuery;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name property for EventLogWatcher</param>
        /// <param name="source">Source property for EventLogWatcher</param>
        /// <param name="instanceIds">Instance Ids describing which events are to be listened to</param>
        /// <param name="messageContent">Message content to check against</param>
        /// <param name="eventQuery">Additional query string for advanced query.</param>
        public EventModel(
           string name,
           string source,
           List<long> instanceIds = default,
           string messageContent = "",
           string eventQuery = "")
        {
            this.Name = name;
            this.Source = source;
            this.InstanceIds = instanceIds;
            this.MessageContent = messageContent;
            this.eventQuery = eventQuery;
            this.Level = default(EventLogEntryType?);
        }

        /// <summary>
        /// Gets or sets Name property of the event Model
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Source property of the Event Model
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Gets or sets Instance Ids of the event model
        /// </summary>
        public List<long> InstanceIds { get; set; }

        /// <summary>
        /// Gets or sets MessageContent of the event model
        /// </summary>
        public string MessageContent { get; set; }

        /// <summary>
        /// Gets or sets EventLogEntryType of the event model
        /// </summary>
        public EventLogEntryType? Level { get; set; }

        /// <summary>
        /// Gets the query string based on event model properties.
        /// Instance ids used for events with well-known instance values,
        /// Use query string directly for advanced usage.
        /// </summary>
        public string QueryString
        {
            get
            {
                StringBuilder stringBuilder = new StringBuilder("*[System[Provider[@Name='" + this.Source + "']");

                if (this.InstanceIds?.Count > 0)
                {
                    // For events with well known instance Ids start your query string accordingly as below Eg: *[System[Provider [@Name='Source'] and (EventId='EventId')]]
                    // appending all EventId's to ease out multiple Event IDs in one line. example:- *[System[Provider [@Name='Source'] and (EventId='EventId1' or EventId='EventId2' or EventId='EventId3')]]
                    stringBuilder.Append(" and (" + string.Join(" or ", this.InstanceIds.ConvertAll(x => string.Format("EventID={0}", x)))  + ")]] ");
                }
                else
                {
                    // For events with indeterminate instance Ids start your query string accordingly as below Eg: *[System[Provider [@Name='Source']]]
                    stringBuilder.Append("]] ");
                }

                if (!string.IsNullOrEmpty(this.eventQuery))
                {
                    stringBuilder.Append(this.eventQuery);
                }

                return stringBuilder.ToString();
            }
        }
    }
}
