/*
 * Identifies a message by its workflow, its context and a correlation id.
 */
using System;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IMessage
    {
        Guid WorkflowUuid { get; }

        Guid ContextIdentifier { get; }

        Guid CorrelationId { get; }
    }
}
