using System;

namespace LanvaRen.UEM.Messaging {
    /// <summary>
    /// Includes required properties of the message.
    /// </summary>
    public interface IMessage : IMessageBase {
        /// <summary>
        /// ID of the tenant for which the message is built for.
        /// </summary>
        Guid TenantUuid { get; }
    }
}
