/*
 * Wraps one device state segment as a name-to-value attribute map, serialized through the
 * resolver's map converter.
 */
using EvviNo.Hub.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class DeviceSegmentEntity
{
    /// <summary>
    /// Gets or sets the attributes.
    /// </summary>
    public SafeNameValueMap<object> Attributes { get; set; }
}
