/*
 * Watches Windows event logs through Rx subjects. ListenEventLogEvents returns a
 * Subject<EventLogRecord>, while ReadEventViewerEvents takes a subject that the caller supplies.
 * Property values are read from a record by name.
 */
using VELVEREN.Win32.Utilities.Bitlocker;
using System.Diagnostics.Eventing.Reader;
using System.Reactive.Subjects;

namespace VELVEREN.Win32.Utilities.EventDiagnostics
{
    public interface IEventListener
    {
        Subject<EventLogRecord> ListenEventLogEvents(EventModel eventModel);
        string GetPropertyValueFromEventLogRecord(EventLogRecord eventLogRecord, string property);
        void ListenVolumeChangedEvents(VolumeChangedEventEnum eventType);
        void ReadEventViewerEvents(EventModel eventModel, Subject<EventLogRecord> subject);
    }
}
