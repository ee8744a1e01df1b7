/*
 * Transport that delivers one formatted metric string and reports whether it succeeded.
 */
namespace LanvaRen.UEM.Telemetry
{
    public interface IMetricsCollectorClient
    {
        bool Send(string metricData);
    }
}
