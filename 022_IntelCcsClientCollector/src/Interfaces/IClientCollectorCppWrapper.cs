/*
 * Calls the native collector, which fills outputBuffer and returns an integer status code.
 */
using System.Text;

namespace Intel.Ccs.ClientCollector.Interfaces
{
    internal interface IClientCollectorCppWrapper
    {
        int GetManifest(string device, StringBuilder outputBuffer, int outputBufferLength, out int dataLength, string collectorConfig);
    }
}
