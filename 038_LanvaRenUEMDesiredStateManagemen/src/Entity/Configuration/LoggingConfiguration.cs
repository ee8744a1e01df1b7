/*
 * Shapes logging settings as nested objects: a LogLevel section whose three levels default to
 * "Error", and a separate refresh interval that defaults to 300 seconds.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity.Configuration
{
    public class LoggingConfiguration
    {
        public LogLevelConfiguration LogLevel { get; set; }
    }

    public class LogLevelConfiguration
    {
        public string Default { get; set; } = "Error";
        public string System { get; set; } = "Error";
        public string Microsoft { get; set; } = "Error";
    }

    public class LogLevelUpdateConfiguration
    {
        public int RefreshIntervalSeconds { get; set; } = 300;
    }
}
