/*
 * Opens a machine registry subkey and returns null when it is absent.
 */
namespace Intel.Ccs.ClientCollector.Interfaces
{
    internal interface IRegistryHelper
    {
        IRegistryKeyHelper OpenSubKey(string baseKey);
    }
}
