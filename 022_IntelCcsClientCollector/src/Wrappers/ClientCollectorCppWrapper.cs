/*
 * Forwards GetManifest unchanged to the native getManifestW export behind
 * IClientCollectorCppWrapper.
 */
using Intel.Ccs.ClientCollector.Core;
using Intel.Ccs.ClientCollector.Interfaces;
using System.Text;

namespace Intel.Ccs.ClientCollector.Wrappers
{
    internal class ClientCollectorCppWrapper : IClientCollectorCppWrapper
    {
        public int GetManifest(string device, StringBuilder outputBuffer, int outputBufferLength, out int dataLength, string collectorConfig)
        {
            // The first call through here loads collector.dll, because DllImport binds to the
            // library on first use.
            return ClientCollectorCpp.getManifestW(device, outputBuffer, outputBufferLength, out dataLength, collectorConfig);
        }
    }
}
