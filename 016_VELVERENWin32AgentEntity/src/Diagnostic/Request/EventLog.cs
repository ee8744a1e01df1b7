/*
 * Selects an event log by name, with a short-typed begin and end time and a log level.
 */
using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;

namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Request
{
    public sealed class EventLog
    {
        public string Name { get; set; }
        public short TimeBegin { get; set; }
        public short TimeEnd { get; set; }
        public LogLevel LogLevel { get; set; }
    }
}
