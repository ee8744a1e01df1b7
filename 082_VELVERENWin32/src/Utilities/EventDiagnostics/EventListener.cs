/*
 * Watches the Windows event log and WMI device-change notifications and turns them into observable
 * pushes. ListenEventLogEvents builds an XPath query, starts an EventLogWatcher and returns a
 * Subject. Each watcher and its subject are paired in a static map, which LogEventCallback uses to
 * route every incoming record. ReadEventViewerEvents instead reads existing records once and then
 * completes the subject it is given. ListenVolumeChangedEvents replaces any earlier WMI
 * subscription with a new one, and its nested DeviceChangeWatcher publishes drive events through
 * the event aggregator.
 */
namespace VELVEREN.Win32.Utilities.EventDiagnostics
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics.Eventing.Reader;
    using System.Linq;
    using System.Reactive.Subjects;
    using System.Security.Principal;
    using VELVEREN.Win32.Utilities.Bitlocker;
    using VELVEREN.Win32.Utilities.EventAggregator;
    using Microsoft.Extensions.Logging;
    using Microsoft.Management.Infrastructure;

    /// <summary>
    /// This helper class is responsible to listen to eventviewer events
    /// </summary>
    /// <param name="eventAggregator">IEventAggregatorParameter</param>
    /// <param name="logger">Microsoft.Extensions.Logging.Logger</param>
    public class EventListener(IEventAggregator eventAggregator, ILogger<EventListener> logger) : IEventListener
    {
        private readonly ILogger<EventListener> logger = logger;

        /// <summary>
        /// Session and subscription of the current volume-change watch; ListenVolumeChangedEvents
        /// closes and disposes them before creating new ones.
        /// </summary>
        private CimSession cimSession;

        private IDisposable queryInstance;

        /// <summary>
        /// Shared by all instances, this maps each started watcher to the subject it feeds. Entries
        /// are added in ListenEventLogEvents and looked up by the event's sender in
        /// LogEventCallback.
        /// </summary>
        private static ConcurrentDictionary<EventLogWatcher, Subject<EventLogRecord>> subjects = new ConcurrentDictionary<EventLogWatcher, Subject<EventLogRecord>>();

        /// <summary>
        /// Gets the event aggregator property.
        /// </summary>
        public IEventAggregator EventAggregator { get; } = eventAggregator;

        /// <summary>
        /// This method is used to capture the event viewer events.
        /// </summary>
        /// <param name="eventModel">EventModel that contains the details about the event.</param>
        /// <returns>Subject EventLogRecord</returns>
        public Subject<EventLogRecord> ListenEventLogEvents(EventModel eventModel)
        {
            try
            {
                var source = eventModel.Source;
                var name = eventModel.Name;
                // A null InstanceIds makes this throw, and the catch turns that into a null
                // return.
                var instanceIds = string.Join(",", eventModel.InstanceIds);
                // Example: InstanceIds [10, 20] gives "EventID=10 or EventID=20", and with source
                // "S" the full query becomes *[System[Provider[@Name='S'] and (EventID=10 or
                // EventID=20)]].
                var instanceIdQueries = string.Join(" or ", eventModel.InstanceIds.ConvertAll(x => string.Format("EventID={0}", x)));
                string queryString = $"*[System[Provider[@Name='{source}'] and ({instanceIdQueries})]]";

                // This query is built here and ignores eventModel.QueryString along with its extra
                // query text.
                var eventLogQuery = new EventLogQuery(eventModel.Name, PathType.LogName, queryString);
                var watcher = new EventLogWatcher(eventLogQuery);
                Subject<EventLogRecord> subject = new Subject<EventLogRecord>();
                // The subject is registered before the handler is attached and the watcher
                // enabled, so the first record delivered already finds its subject in the map.
                subjects[watcher] = subject;
                watcher.EventRecordWritten += new EventHandler<EventRecordWrittenEventArgs>(this.LogEventCallback);
                this.logger.LogDebug("Enabled watcher on {Source} {Name} event with id's {InstanceIds}", source, name, instanceIds);
                // Records start arriving only after this, and each one goes through
                // LogEventCallback to the returned subject.
                watcher.Enabled = true;
                return subject;
            }
            catch (Exception ex)
            {
                // Any failure while building or starting the watcher returns null, so callers have
                // to check the result.
                this.logger.LogError(ex, "An error occurred while trying to receive an event.");
                return null;
            }
        }

        /// <summary>
        /// Method to read property value from the event log record.
        /// </summary>
        /// <param name="eventLogRecord">EventLogRecord object with the event details.</param>
        /// <param name="property">Name of the property.</param>
        /// <returns>string value of the corresponding property</returns>
        public string GetPropertyValueFromEventLogRecord(EventLogRecord eventLogRecord, string property)
        {
            using (var propertySelector = new EventLogPropertySelector(
                new[]
                {
                    $"Event/EventData/Data[@Name='{property}']"
                }))
            {
                // Returns the first matching EventData value as text, or null when the record has
                // no Data element with that Name.
                return eventLogRecord.GetPropertyValues(propertySelector).FirstOrDefault()?.ToString();
            }
        }

        /// <summary>
        /// This method is used to listen to the volume changed event.
        /// </summary>
        /// <param name="eventType">eventType of volume changed event</param>
        public void ListenVolumeChangedEvents(VolumeChangedEventEnum eventType)
        {
            try
            {
                this.logger.LogDebug("Initializing EventListener for volume changed event");

                // Closing the old session and disposing the old subscription first means a
                // repeated call replaces the watch instead of adding a second one.
                if (this.cimSession != null)
                {
                    this.cimSession.Close();
                }

                this.queryInstance?.Dispose();
                this.queryInstance = null;

                var deviceChangeWatcher = new DeviceChangeWatcher(this.logger, this.EventAggregator);

                // A null computer name opens a session on the local machine.
                this.cimSession = CimSession.Create(null);
                // The enum is cast to ushort so its number goes into the WQL filter; for instance,
                // a value of 2 gives "Where EventType = 2".
                string queryString = string.Format(
                    "SELECT * FROM Win32_DeviceChangeEvent Where EventType = {0}",
                    (ushort)eventType);

                // Each WMI event matching the query is delivered to deviceChangeWatcher.OnNext,
                // and the returned handle is kept so the next call can dispose it.
                this.queryInstance = this.cimSession
                    .SubscribeAsync("root\\cimv2", "WQL", queryString)
                    .Subscribe(deviceChangeWatcher);

                this.logger.LogDebug("Enabled watcher on volume changed event ");
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "An error occurred while trying to receive an volume changed event.");
            }
        }

        /// <summary>
        /// Method to read event viewer logs based on query string.
        /// </summary>
        /// <param name="eventModel">event Model object</param>
        /// <param name="subject">(EventLogRecord) subject</param>
        public void ReadEventViewerEvents(EventModel eventModel, Subject<EventLogRecord> subject)
        {
            try
            {
                this.logger.LogDebug("ReadEventViewerEvents: Initializing Event Log EventReader");

                // QueryString appends the model's extra query text after the provider and event-id
                // filter.
                string queryString = eventModel.QueryString;

                var eventLogQuery = new EventLogQuery(eventModel.Name, PathType.LogName, queryString);
                this.logger.LogDebug("ReadEventViewerEvents: query - {query}", queryString);

                using (EventLogReader eventLogReader = new EventLogReader(eventLogQuery))
                {
                    EventLogRecord record;

                    // ReadEvent returns null once the query has no more records, which ends the
                    // loop and completes the subject.
                    while ((record = (EventLogRecord)eventLogReader.ReadEvent()) != null)
                    {
                        this.logger.LogDebug("ReadEventViewerEvents: Publishing Event Log Record");
                        subject.OnNext(record);
                    }

                    subject.OnCompleted();
                }

                this.logger.LogDebug("ReadEventViewerEvents: Exiting ReadEventViewerEvents");
            }
            catch (EventLogReadingException eventLogReadingException)
            {
                this.logger.LogError(eventLogReadingException, "ReadEventViewerEvents exception reading the log.");
                // Only EventLogReadingException is passed to the subject as an error; other
                // exceptions leave the method without completing the subject.
                subject.OnError(eventLogReadingException);
            }
        }

        /// <summary>
        /// Method to log event callback.
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="args">EventRecordWrittenEventArgs parameters</param>
        private void LogEventCallback(object value, EventRecordWrittenEventArgs args)
        {
            // A notification without a record is logged, with its exception if one is present, and
            // no subject is notified.
            if (args.EventRecord == null)
            {
                if (args.EventException != null)
                {
                    this.logger.LogError(args.EventException, "received event with null event log record.");
                }
                else
                {
                    this.logger.LogError("received event with null event log record.");
                }

                return;
            }

            // The sender is the watcher that raised the event, and it is the key into the shared
            // subject map.
            var watcher = (EventLogWatcher)value;
            var eventLogRecord = (EventLogRecord)args.EventRecord;
            var source = eventLogRecord.ProviderName;
            var name = eventLogRecord.LogName;

            this.logger.LogDebug(
                "received {Source}.{Name} event with id={Id}",
                source,
                name,
                eventLogRecord.Id);

            var subject = subjects[watcher];
            if (subject == null)
            {
                this.logger.LogError("received {Source}.{Name} event with null subject", source, name);
                return;
            }

            subject.OnNext(eventLogRecord);
        }

        /// <summary>
        /// Used in Event Viewer Wathcer.
        /// </summary>
        internal class DeviceChangeWatcher : IObserver<CimSubscriptionResult>
        {
            private readonly ILogger<EventListener> logger;

            private readonly IEventAggregator eventAggregator;

            public DeviceChangeWatcher(ILogger<EventListener> logger, IEventAggregator eventAggregator)
            {
                this.logger = logger;
                this.eventAggregator = eventAggregator;
            }

            /// <summary>
            /// Execute when there is completion event.
            /// </summary>
            public void OnCompleted()
            {
                // Done processing the instances
                this.logger.LogInformation("Done processing the VolumneChangeEvents.");
            }

            /// <summary>
            /// Handle events when there is error.
            /// </summary>
            /// <param name="error">error</param>
            public void OnError(Exception error)
            {
                // The error is logged with an empty message; the subscription itself is not
                // touched here.
                this.logger.LogError(error, "{message}", string.Empty);
            }

            /// <summary>
            /// Handle events as it arrives.
            /// </summary>
            /// <param name="value">CimSubscriptionResult</param>
            public void OnNext(CimSubscriptionResult value)
            {
                // Reads EventType as text; a missing property or value becomes an empty string,
                // which fails to parse and is logged as unknown.
                var eventType = value.Instance.CimInstanceProperties["EventType"]?.Value?.ToString() ?? string.Empty;

                // Enum.TryParse also accepts a numeric string such as "2" and maps it to the enum
                // value with that number, whether or not a member is named for it.
                if (Enum.TryParse(eventType, out VolumeChangedEventEnum eventTypeEnum))
                {
                    try
                    {
                        // One BitlockerToGoPromptEvent is published for each property named
                        // DriveName, carrying the enum name and the drive text.
                        foreach (var cimProperty in value.Instance.CimInstanceProperties)
                        {
                            if (cimProperty.Name == "DriveName")
                            {
                                var driveName = cimProperty?.Value?.ToString() ?? string.Empty;
                                this.logger.LogDebug("New VolumeChangeEvent arrived: {eventType}", eventTypeEnum);
                                this.eventAggregator.Publish(new BitlockerToGoPromptEvent(eventTypeEnum.ToString(), driveName));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogError(ex, "Volume changed exception. event: {eventType}", eventTypeEnum);
                    }
                }
                else
                {
                    this.logger.LogWarning("Unknown volume changed event type: {id}", eventType);
                }
            }
        }
    }
}
