/*
 * Registry key to collect: hive, subkey path, a 64-bit view flag and whether to recurse into
 * subkeys.
 */
using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;

namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Request
{
    public sealed class RegistryKey
    {
        public HiveType Hive { get; set; }
        public string SubKey { get; set; }
        public bool Win64 { get; set; }
        public bool Recurse { get; set; }
    }
}
