/*
 * Holds the override settings file name and the key file path as constants.
 */
namespace LanvaRen.UEM.DesiredStateManagement
{
    public static class WellKnownConstants
    {
        public const string OverrideConfigurationFile = "appoverridesettings.json";
        public const string OverrideConfigurationKeyFilePath = "/app/overrides/keys";
    }
}
