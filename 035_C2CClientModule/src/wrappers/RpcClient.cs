using System;
using System.Runtime.InteropServices;

namespace C2CClientModule.wrappers
{
    /// <summary>
    /// The entry points of the native RPC client library.
    /// </summary>
    internal class RpcClient
    {
        [DllImport("rpc.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int rpcCheckAccess();

        [DllImport("rpc.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int rpcExec([In] byte[] rpcCmd, ref IntPtr output);
    }
}
