/*
 * Outcome of a resource action, numbered 0 to 4 in declared order.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    #pragma warning disable CS1591
    /// <summary>
    /// Not a flags enum: BLOCKED (3) equals SUCCESS | FAILED, so values must never be OR-ed
    /// together.
    /// </summary>
    [SuppressMessage("Microsoft.Naming",
        "CA1027:MarkEnumsWithFlags",
        Justification = "Enum values are processed individually.")]
    public enum ResourceActionStatus
    {
        UNKNOWN = 0,
        SUCCESS,
        FAILED,
        BLOCKED,
        IN_PROGRESS
    }
}
