/*
 * Timer metric whose Dispose is available for using-block scoping.
 */
using System;

namespace LanvaRen.UEM.Telemetry
{
    public interface ITimerMetric : IBaseMetric, IDisposable
    {
        void Start();

        void Restart();

        void Stop();
    }
}
