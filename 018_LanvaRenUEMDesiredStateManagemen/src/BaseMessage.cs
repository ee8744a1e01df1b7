/*
 * Shared identifiers and a timestamp that each message class here inherits to satisfy IMessage;
 * unset Guid fields stay Guid.Empty.
 */
using LanvaRen.UEM.Messaging;
using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts
{
    [ExcludeFromCodeCoverage]
    public class BaseMessage : IMessage
    {
        public Guid CorrelationId { get; set; }
        public Guid Id { get; set; }
        public Guid TenantUuid { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public Guid UserUuid { get; set; }
        public Guid DeviceUuid { get; set; }
    }
}
