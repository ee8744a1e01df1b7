/*
 * Internal contract for sending out any metrics still held.
 */
namespace LanvaRen.UEM.Telemetry
{
    internal interface IFlushable
    {
        void Flush();
    }
}
