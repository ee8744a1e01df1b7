/*
 * Holds the identifiers of a device, its user, channel, tenant and an optional customer, all set
 * once in the constructor and exposed through getter-only properties.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Mapper
{
    public class DrlDeviceContext
    {
        public DrlDeviceContext(Guid deviceUuid, Guid userUuid, Guid channelUuid, Guid tenantUuid, Guid? customerUuid)
        {
            DeviceUuid = deviceUuid;
            UserUuid = userUuid;
            ChannelUuid = channelUuid;
            TenantUuid = tenantUuid;
            CustomerUuid = customerUuid;
        }
        public Guid DeviceUuid { get; }
        public Guid UserUuid { get; }
        public Guid ChannelUuid { get; }
        public Guid TenantUuid { get; }
        /// <summary>
        /// Only the customer identifier is nullable, so it may be absent while the other four
        /// always carry a value.
        /// </summary>
        public Guid? CustomerUuid { get; }
    }
}
