/*
 * Treats a DateTime as unset when it equals MinValue, MaxValue, file time zero read as UTC or
 * local, or MaxValue round-tripped through file time as UTC or local.
 */
using System;

namespace EvviNo.Hub.SfdAgent.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// DateTime equality compares ticks and ignores Kind, so the local and UTC variants catch
        /// different tick values whenever the local offset isn't zero.
        /// </summary>
        private static readonly DateTime DefaultFileTimeUtc = DateTime.FromFileTimeUtc(0);
        private static readonly DateTime DefaultFileTime = DateTime.FromFileTime(0);
        private static readonly DateTime DefaultMaxTimeUtc = DateTime.FromFileTimeUtc(DateTime.MaxValue.ToFileTimeUtc());
        private static readonly DateTime DefaultMaxTime = DateTime.FromFileTime(DateTime.MaxValue.ToFileTime());
        public static bool IsDefault(this DateTime dateTime) => 
            dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue || dateTime == DefaultFileTime || dateTime == DefaultFileTimeUtc || dateTime == DefaultMaxTimeUtc || dateTime == DefaultMaxTime;
    }
}
