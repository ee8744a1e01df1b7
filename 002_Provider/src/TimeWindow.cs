/*
 * Row describing a named time window, with its type, time zone, integer version and active flag;
 * the schedules are kept as a single string.
 */
namespace Provider
{
    using System;

    public partial class TimeWindow
    {
        public string Uuid { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string TimeZone { get; set; }
        public int Version { get; set; }
        public string Schedules { get; set; }
        public System.DateTime LastUpdatedOn { get; set; }
        public bool IsActive { get; set; }
    }
}
