/*
 * Returns an override value for a configuration key, as a string.
 */
namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.ConfigOverride
{
    public interface IOverrideConfig
    {
        string GetConfigOverrideValue(string configKey);
    }
}
