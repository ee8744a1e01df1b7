/*
 * One event record; Level and ProcessId are nullable, so absent values stay null, and TimestampUtc
 * is a DateTime whose Kind this type does not check.
 */
using System;

namespace VELVEREN.Win32.Agent.Entity.Dem
{
    public sealed class DemEvent
    {
        public string     Name           { get; set; }
        public byte?      Level          { get; set; }          
        public string     UserSid        { get; set; }
        public int?       ProcessId      { get; set; }
        public int        WindowsEventId { get; set; }
        public string     Description    { get; set; }
        public DateTime   TimestampUtc   { get; set; }
    }
}
