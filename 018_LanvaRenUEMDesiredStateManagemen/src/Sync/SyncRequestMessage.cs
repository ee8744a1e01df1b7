/*
 * Message with only the shared base fields and no payload of its own.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Sync
{
    public class SyncRequestMessage : BaseMessage
    {
    }
}
