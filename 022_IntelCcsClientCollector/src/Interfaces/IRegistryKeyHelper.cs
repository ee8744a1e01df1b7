/*
 * Reads string values from an open registry key, then closes the key.
 */
namespace Intel.Ccs.ClientCollector.Interfaces
{
    internal interface IRegistryKeyHelper
    {
        string GetValue(string name);
        void Close();
    }
}
