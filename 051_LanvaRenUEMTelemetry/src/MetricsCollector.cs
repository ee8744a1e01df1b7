namespace LanvaRen.UEM.Telemetry
{
    // Supported Metrics Collectors
    public enum MetricsCollector
    {
        // StatsD:  https://github.com/statsd/statsd
        StatsD,

        Null
    }
}
