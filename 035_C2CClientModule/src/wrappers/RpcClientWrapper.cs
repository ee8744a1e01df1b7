/*
 * Forwards to RpcClient's access check and command execution. RpcExec converts the returned native
 * pointer to a string with ANSI marshalling and substitutes the text "null" when the pointer is
 * zero.
 */
using System;
using System.Runtime.InteropServices;
using C2CClientModule.Interfaces;

namespace C2CClientModule.wrappers
{
    internal class RpcClientWrapper : IRpcClientWrapper
    {
        public int RpcCheckAccess()
        {
            return RpcClient.rpcCheckAccess();
        }

        public (int ReturnValue, string SolResponse) RpcExec([In] byte[] rpcCmd)
        {
            var ptrResult = IntPtr.Zero;
            var statusCode = RpcClient.rpcExec(rpcCmd, ref ptrResult);
            var result = Marshal.PtrToStringAnsi(ptrResult) ?? "null";

            // The native status code is returned unchanged alongside the text.
            return (statusCode, result);
        }
    }
}
