using System;

namespace VELVEREN.Win32.Utilities
{
    public interface IHubAgentStatus
    {
        HubAgentStatusType AgentStatus { get; }

        HubAgentStatusType GetStatus(out DateTimeOffset createdTime);

        void SetStatus(HubAgentStatusType status);
    }
}
