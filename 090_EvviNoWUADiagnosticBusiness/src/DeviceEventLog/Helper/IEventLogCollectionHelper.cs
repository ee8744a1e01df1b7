using System;

namespace EvviNo.WUA.Diagnostic.Business.DeviceEventLog.Helper
{
    /// <summary>
    /// Interface for event log collection helper.
    /// </summary>
    public interface IEventLogCollectionHelper
    {
        /// <summary>
        /// Export the eventlog entries in a log.
        /// </summary>
        /// <param name="directoryPath">File location path.</param>
        /// <param name="logName">Event log name.</param>
        /// <param name="timeRearward">Start time from which the eventlog event need to be exported, timeRearward in minutes.</param>
        void ExportEventLogsToFile(string directoryPath, string logName, short timeRearward);

        /// <summary>
        /// Export the eventlog entries in a log.
        /// </summary>
        /// <param name="directoryPath">File location path.</param>
        /// <param name="logName">Event log name.</param>
        /// <param name="startTime">Start time from which the eventlog event need to be exported.</param>
        /// <param name="endTime">End time till which the eventlog event need to be exported.</param>
        void ExportEventLogsToFile(string directoryPath, string logName, DateTime startTime, DateTime endTime);
    }
}
