/*
 * Generic result wrapper with a status, a reason and a typed payload; DeviceUuid and Reason start
 * as empty strings, not null.
 */
using System;

namespace VELVEREN.Win32.Agent.Entity.Dem
{
    public  sealed class DemOperationResult<T>
    { 
        public string     DeviceUuid   { get; set; } = string.Empty;
        public DemResult  Status       { get; set; }
        public string     Reason       { get; set; } = string.Empty;
        public T          Payload      { get; set; }
        public DateTime   TimestampUtc { get; set; }
    }
}
