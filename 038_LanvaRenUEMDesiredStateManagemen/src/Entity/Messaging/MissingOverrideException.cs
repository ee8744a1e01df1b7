/*
 * Exception that carries the device and user keys for a missing override. Both keys round-trip
 * through serialization: GetObjectData stores them under their property names, and the
 * serialization constructor reads them back.
 */
using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Messaging;

[Serializable]
public class MissingOverrideException : System.Exception
{
    public MissingOverrideException(Guid deviceUuid, Guid userUuid, string message)
        : base(message)
    {
        DeviceUuid = deviceUuid;
        UserUuid = userUuid;
    }

    /// <summary>
    /// Passes an empty message to the base exception.
    /// </summary>
    public MissingOverrideException(Guid deviceUuid, Guid userUuid)
        : this(deviceUuid, userUuid, string.Empty)
    {
    }

    protected MissingOverrideException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        // Each stored value is turned into text and parsed back. A null value, or text that does
        // not parse, becomes Guid.Empty instead of throwing.
        DeviceUuid = Guid.TryParse(info.GetValue(nameof(DeviceUuid), typeof(Guid))?.ToString(), out var parsedDeviceUuid) ? parsedDeviceUuid : Guid.Empty;
        UserUuid = Guid.TryParse(info.GetValue(nameof(UserUuid), typeof(Guid))?.ToString(), out var parsedUserUuid) ? parsedUserUuid : Guid.Empty;
    }

    public Guid DeviceUuid { get; private set; }
    public Guid UserUuid { get; private set; }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(nameof(DeviceUuid), DeviceUuid);
        info.AddValue(nameof(UserUuid), UserUuid);
    }
}
