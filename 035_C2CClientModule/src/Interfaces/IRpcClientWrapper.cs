using System;
using System.Runtime.InteropServices;

namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// This is the Interface through which the "Adapter class" for the RPC client APIs
    /// can be accessed. The target C functions of this Interface needs to be replaced 
    /// with a dummy Module in the actual Module for UT. 
    /// This was designed to follow a Testing Strategy where all the individual stages 
    /// of the Module have Unit Tests that are independent of each other
    /// </summary>
    internal interface IRpcClientWrapper
    {
        /// <summary>
        /// This determines if the user has the required Admin privileges
        /// </summary>
        /// 
        /// <returns> Integer"0" will be given if the user has all required Admin privileges, A Non zero int otherwise</returns>
        int RpcCheckAccess();

        /// <summary>
        /// Prepares the Rpc API Call based on the given Command Type, Command, SOL Payload
        /// </summary>
        /// 
        /// <param name="rpcCmd">The Serialized command from the ServiceAPI</param>
        /// <returns> Execution Status of sending the RpcCmd to CSME </returns>
        (int ReturnValue, string SolResponse) RpcExec([In] byte[] rpcCmd);
    }
}
