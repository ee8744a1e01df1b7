/*
 * Log filter for a diagnostics request: package type, level, time window, components, action and
 * whether the server filters.
 */
using System;
using System.Collections.Generic;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;

namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Request
{
    public class LogRequest
    {
        public PackageType PackageType { get; set; }
        public LogLevel LogLevel { get; set; }
        /// <summary>
        /// Start and end default to DateTime.MinValue and MaxValue, so an unset window covers every
        /// timestamp.
        /// </summary>
        public DateTime StartTime { get; set; } = DateTime.MinValue;
        public DateTime EndTime { get; set; } = DateTime.MaxValue;
        public List<Component> Components { get; set; } = new List<Component>();
        public LogAction LogAction { get; set; }
        public bool IsServerSupportsFiltering { get; set; }
    }
}
