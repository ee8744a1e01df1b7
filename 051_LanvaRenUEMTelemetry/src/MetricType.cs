/*
 * BuildMetricData formats Counter, Timer and Gauge and throws for Compound.
 */
namespace LanvaRen.UEM.Telemetry
{
    public enum MetricType
    {
        Counter,
        Timer,
        Gauge,
        Compound
    }
}
