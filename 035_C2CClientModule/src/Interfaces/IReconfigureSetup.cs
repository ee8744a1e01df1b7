using Intel.Ccs.Client.Abstractions;

namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// Checks the module arguments before a reconfiguration and prepares it, returning a failure
    /// reason when that is not possible.
    /// </summary>
    internal interface IReconfigureSetup
    {
        /// <summary>
        /// Validate and prepare reconfiguration
        /// </summary>
        /// <param name="moduleArgs">Object representing the Module Arguments sent from the Central Console</param>
        /// <returns>Named tuple containing:
        /// bool - Reconfiguration status,
        /// string - message containing the reason of failure</returns>
        (bool Flag, string ReturnMessage) ValidateAndPrepareReconfiguration(IModuleArgs moduleArgs);
    }
}
