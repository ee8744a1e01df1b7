/*
 * Declares a native health-monitor bridge that starts with a callback, stops, and asynchronously
 * applies a configuration given as a JSON string.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.DSM.Interop
{
    /// <summary>
    /// Uses the Cdecl convention so native code can call back with a user-data pointer, a pointer
    /// to status JSON and that JSON's size.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void TlmHealthStatusCallback(IntPtr userData, IntPtr statusJson, int statusJsonSize);

    public interface ITlmHealthInterop
    {
        bool StartHealthMonitor(TlmHealthStatusCallback callback);
        bool StopHealthMonitor();
        Task<bool> SetConfig(string configJson);
    }
}
