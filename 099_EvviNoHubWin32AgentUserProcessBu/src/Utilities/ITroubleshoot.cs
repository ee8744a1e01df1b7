/*
 * Diagnostics: log extraction and a status report returned as strings, plus a structured agent
 * status.
 */
using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Utilities;

public interface ITroubleshoot
{
    string ExtractLogs();
    string GenerateHubStatusReport();
    AgentStatus GetAgentStatus();
}
