using Intel.Ccs.Client.Abstractions;

namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// Writes activation state to HKLM, so it needs rights to write there. Returns false when the
    /// key is not created and the caller has to handle that.
    /// </summary>
    internal interface IRegistryCreator
    {
        /// <summary>
        /// Creates HKLM subkey in which store the activation mode,
        /// a flag that indicates if device is activating or not and the client
        /// server
        /// </summary>
        /// <param name="modExecProps">An object representing generic module execution
        /// properties to be passed into this function; contains info on the
        /// activation server and max ciphers supported</param>
        /// <returns>A bool value indicating that key was created or not</returns>
        bool CreateRegistryKeyInHKLM(IModuleExecutionProperties modExecProps);
    }
}
