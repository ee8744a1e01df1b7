/*
 * One diagnostics item, identified by name and id, listing folders, registry keys, event logs and
 * environment entries to gather; each list starts empty, never null.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Request
{
    public sealed class PackageItem
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public List<Folder> Folders { get; set; } = new List<Folder>();
        public List<RegistryKey> RegistryKeys { get; set; } = new List<RegistryKey>();
        public List<EventLog> EventLogs { get; set; } = new List<EventLog>();
        public List<EnvironmentLog> Environments { get; set; } = new List<EnvironmentLog>();
    }
}
