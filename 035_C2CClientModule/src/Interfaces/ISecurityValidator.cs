using System.Threading.Tasks;
using Intel.Ccs.Client.Abstractions;

namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// This Interface will validate the authenticity of the RPCDLL
    /// </summary>
    internal interface ISecurityValidator
    {
        /// <summary>
        /// A File Info Wrapper for the Rpc Client DLL
        /// </summary>
        IFileInfoWrapper RpcDllInfo { get; }

        /// <summary>
        /// Checks if all the dependencies for the RpcDll have been loaded on to the system
        /// .Will return false if an exception is thrown by and API
        /// </summary>
        /// <returns>
        /// True if all the Dependency are loaded, false if an exception was thrown by an API
        /// or if verification fails
        /// </returns> 
        bool DependenciesLoaded(out Task<ModuleExecutionResult> task);

        /// <summary>
        /// Checks if the Rpc Client DLL is signed or not.
        /// </summary>
        /// 
        /// <returns>
        /// True if the signature is verified,
        /// False if verification fails or an exception is raised by an API
        /// </returns> 
        bool RpcSignatureVerified(out Task<ModuleExecutionResult> task);
    }
}
