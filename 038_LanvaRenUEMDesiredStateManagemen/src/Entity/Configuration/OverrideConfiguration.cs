/*
 * Wraps a LoggingConfiguration so logging settings can be supplied as an override section.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity.Configuration
{
    public class OverrideConfiguration
    {
        public LoggingConfiguration Logging { get; set; }
    }
}
