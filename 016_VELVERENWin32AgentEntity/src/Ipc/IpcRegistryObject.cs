/*
 * IPC registry request: operation type, subkey, key, value and a Win32 RegistryValueKind for the
 * value type.
 */
using Microsoft.Win32;

namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    public class IpcRegistryObject
    {
        public IpcRegistryOperationType OperationType { get; set; }
        public string SubkeyGeneral { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public RegistryValueKind Type { get; set; }
    }
}
