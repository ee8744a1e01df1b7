using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Response
{
    public class AgentStatus
    {
        /// <summary>
        /// Gets or sets a value indicating whether holds the Agent Initialization status. 
        /// </summary>
        public bool AgentInitialized { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsImageMode.
        /// </summary>
        public bool IsImageMode { get; set; }

        /// <summary>
        /// Gets or sets the Current Tenant Url in String Format.
        /// </summary>
        public string TenantUrl { get; set; }
    }

    public class ProcessDetail
    {
        public string Name { get; set; }
        public string CreationDate { get; set; }
        public string ExecutablePath { get; set; }
    }

    public class RegistryKeyResult
    {
        public string KeyName { get; set; }
        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();
        public IList<RegistryKeyResult> SubKeys { get; set; } = new List<RegistryKeyResult>();
    }

    public class ServiceDetail
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string StartMode { get; set; }
        public string State { get; set; }
        public string Status { get; set; }
        public string ExitCode { get; set; }
    }

    public class Status
    {
        public string Name { get; set; }
        public Dictionary<string, List<StatusMessage>> Messages { get; set; } = new Dictionary<string, List<StatusMessage>>();
    }

    public class StatusMessage
    {
        public string Text { get; set; }
        public Enums.MessageType MessageType { get; set; }
    }
}
