using Intel.Ccs.Client.Abstractions;

namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// Interface defining methods to move a device to a new state
    /// in its lifecycle of moving from connected to Deactivated
    /// </summary>
    internal interface IDeviceDeactivation
    {
        /// <summary>
        /// Method that deactivates the device.
        /// </summary>
        /// <param name="moduleArgs">An object containing the module exec properties, and objects used for logging and sending messages.</param>
        /// <param name="wantToAcmDeactivate">True if the client wants to deactivate in ACM.</param>
        /// <returns>A bool and string indicating successful deactivation status</returns>
        (bool, string) DeactivateDevice(IModuleArgs moduleArgs, bool wantToAcmDeactivate = false);
    }
}
