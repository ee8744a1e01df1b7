/*
 * Exports the entries of one Windows event log that fall within a time window into an .evtx file
 * through EventLogSession, filtering with an XPath query on each event's creation time. The
 * minute-offset overload turns its offset into a window ending now and forwards to the window
 * overload, which does the work and logs any failure without throwing.
 */
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using EvviNo.Hub.Logging;

namespace EvviNo.WUA.Diagnostic.Business.DeviceEventLog.Helper
{
    /// <summary>
    /// Implements methods to fetch event logs and process it.
    /// </summary>
    public class EventLogCollectionHelper : IEventLogCollectionHelper
    {
        private readonly IFileSystemWrapper fileSystem;
        private readonly ILogger<EventLogCollectionHelper> logger;

        public EventLogCollectionHelper(IFileSystemWrapper fileSystem)
            : this(fileSystem, Log.CreateLogger<EventLogCollectionHelper>())
        {
        }

        public EventLogCollectionHelper(IFileSystemWrapper fileSystem, ILogger<EventLogCollectionHelper> logger)
        {
            this.fileSystem = fileSystem;
            this.logger = logger;
        }

        /// <summary>
        /// Example: a timeRearward of -60 gives a window from one hour ago to now.
        /// </summary>
        public void ExportEventLogsToFile(string directoryPath, string logName, short timeRearward)
        {
            var startTime = DateTime.Now.AddMinutes(timeRearward);
            var endTime = DateTime.Now;
            this.ExportEventLogsToFile(directoryPath, logName, startTime, endTime);
        }

        public void ExportEventLogsToFile(string directoryPath, string logName, DateTime startTime, DateTime endTime)
        {
            try
            {
                this.fileSystem.CreateDirectory(directoryPath);
                // Slashes in channel names cannot appear in file names, so a log named A/B is
                // exported as A_B_EventLogs.evtx.
                var fileName = logName.Replace('/', '_') + "_EventLogs.evtx";

                // Both bounds are inclusive and written in UTC round-trip format, the form that
                // SystemTime is compared against.
                var query = $"*[System[TimeCreated[@SystemTime >= '{startTime.ToUniversalTime():o}']]] and *[System[TimeCreated[@SystemTime <= '{endTime.ToUniversalTime():o}']]]";

                using (EventLogSession session = new EventLogSession())
                {
                    // ExportLogAndMessages also writes locale message metadata into a
                    // LocaleMetaData folder beside the export, which the next step deletes
                    // recursively.
                    session.ExportLogAndMessages(logName, PathType.LogName, query, Path.Combine(directoryPath, fileName));
                }

                this.fileSystem.DeleteDirectory(Path.Combine(directoryPath, "LocaleMetaData"), true);
            }
            catch (Exception e)
            {
                // The log name is included so a failure on one log can be told apart when the
                // caller exports several.
                this.logger.LogError(e, "Failed to export event log entries.- LogName {logName}", logName);
            }
        }
    }
}
