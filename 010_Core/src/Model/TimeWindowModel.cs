/*
 * Time window keyed by Uuid, with a name, type, time zone, version, schedules as a string, last
 * update time and an active flag.
 */
using LiteDB;
using System;

namespace Core.Model
{
    public class TimeWindowModel
    {
        [BsonId]
        public string Uuid { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string TimeZone { get; set; }

        public int Version { get; set; }

        public string Schedules { get; set; }

        public DateTime LastUpdatedOn { get; set; }

        public bool IsActive { get; set; }
    }
}
