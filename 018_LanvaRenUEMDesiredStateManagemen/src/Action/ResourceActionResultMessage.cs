/*
 * Reports the result of an action on a resource: the action entity, its resulting status and a
 * reason, on top of the shared message fields.
 */
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Action
{
    [ExcludeFromCodeCoverage]
    public class ResourceActionResultMessage : BaseMessage
    {
        public Guid ResourceUuid { get; set; }
        public ActionEntity ActionEntity { get; set; }
        public ActionStatus ActionStatus { get; set; }
        public Reason Reason { get; set; }
    }
}
