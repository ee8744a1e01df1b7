/*
 * Request that holds one public field asking whether to update the refresh token; it is false by
 * default.
 */
namespace VELVEREN.Win32.Agent.Entity.Telemetry
{
    public class TelemetryCredentialsRequest
    {
        public bool UpdateRefreshToken = false;
    }
}
