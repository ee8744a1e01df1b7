/*
 * Reads an enrollment GUID and a hub product code from the registry.
 */
namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.RegistryHelper
{
    public interface IRegistryHelper
    {
        string GetEnrollmentGuidFromRegistry(); 

        string GetHubProductCodeFromRegistry(string productDisplayName, string keyPath);
    }
}
