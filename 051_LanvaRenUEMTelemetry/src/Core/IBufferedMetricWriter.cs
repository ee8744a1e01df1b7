/*
 * Contract for queuing metric strings and for forcing queued ones out.
 */
namespace LanvaRen.UEM.Telemetry.Core
{
    public interface IBufferedMetricWriter
    {
        void AddToBuffer(string metricData);

        void Flush();
    }
}
