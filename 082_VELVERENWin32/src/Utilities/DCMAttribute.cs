using System;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Ties a property to a firmware (DCIM) attribute: Class and Get name the WMI class and the
    /// attribute read into the property, GetSet the attribute a profile both reads and writes;
    /// a flag property is true when the attribute's value equals ValueForTrue.
    /// PeakShiftSchedule marks the attributes that hold a peak shift day schedule.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DCMAttribute : Attribute
    {
        public string Class { get; set; }

        public string Get { get; set; }

        public string GetSet { get; set; }

        public int ValueForTrue { get; set; }

        public bool PeakShiftSchedule { get; set; }
    }
}
