/*
 * Holds the setting key name DpaRefreshToken as a constant.
 */
namespace VELVEREN.Win32.Agent.Entity.Telemetry
{
    public class TelemetrySettingKeys
    {
        public const string DpaRefreshToken = "DpaRefreshToken";
    }
}
