using System;

namespace VELVEREN.Win32.Utilities.Extensions
{
    public static class GuidExtensions
    {
        /// <summary>
        /// True when the value is set and is not the all-zero GUID.
        /// </summary>
        public static bool IsNotNullOrEmpty(this Guid? value)
        {
            return value.HasValue && value.Value != Guid.Empty;
        }
    }
}
