using System.Runtime.InteropServices;
using System.Text;

namespace Intel.Ccs.ClientCollector.Core
{
    /// <summary>
    /// The central class for interfacing between .NET and the Collector.
    /// This should not be used outside of the wrapper as it is above 
    /// the level of abstraction which there are data structures that 
    /// are not easy to interact with from .NET.
    /// </summary>
    internal class ClientCollectorCpp
    {
        [DllImport(Intel.Ccs.ClientCollector.Constants.Collector.UnmanagedDllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "getManifestW")]
        public static extern int getManifestW(string device, StringBuilder outputBuffer, int outputBufferLen, out int dataLen, string configJson);
    }
}
