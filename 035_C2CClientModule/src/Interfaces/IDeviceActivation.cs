using Intel.Ccs.Client.Abstractions;

namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// Interface defining methods to move a device to a new state
    /// in its lifecycle of moving from connected to Active
    /// </summary>
    
    internal interface IDeviceActivation
    {
        /// <summary>
        /// Method that checks if device is already activated in CCM
        /// </summary>
        /// <param name="amtControlMode">Device control mode</param>
        /// <returns>A bool upon activation in CCM</returns>
        bool IsActivatedInCCM(string amtControlMode);

        /// <summary>
        /// Method that checks if device is already activated in ACM
        /// </summary>
        /// <param name="amtControlMode">AMT device control mode</param>
        /// <returns>A bool upon activation in ACM</returns>
        bool IsActivatedInACM(string amtControlMode);

        /// <summary>
        /// Method that checks if device is in the right state in its lifecycle
        /// to move through activation
        /// </summary>
        /// <param name="amtControlMode">AMT device control mode</param>
        /// <returns>A tuple with a bool and string indicating validity of device</returns>
        (bool, string) IsReadyForActivation(string amtControlMode);

        /// <summary>
        /// Method that retrieves the ECS Id for the device if it has one and uses it to update its
        /// last module execution attempt using ECS.
        /// </summary>
        /// <param name="moduleArgs">An object containing the module exec properties.</param>
        /// <param name="wantToAcmActivate">true if it should activate in ACM</param>
        /// <returns>True if the Id matches a row entry in the ECS or it finds a new entry based on other device properties.</returns>
        bool IsEcsIdValid(IModuleArgs moduleArgs, bool wantToAcmActivate);

        /// <summary>
        /// Method that activates the device in the required control mode based on the device's status in its lifecycle
        /// and the account credential information collected.
        /// </summary>
        /// <param name="moduleArgs">An object containing the module exec properties, and objects used for logging and sending messages.</param>
        /// <param name="wantToAcmActivate">True if the client wants to activate in ACM.</param>
        /// <returns>A tuple with a bool and string indicating successful activation in a control mode</returns>
        (bool, string) Activate(IModuleArgs moduleArgs, bool wantToAcmActivate);

        /// <summary>
        /// Method that retries activation of the device in the required control mode based on the device's status in its lifecycle
        /// and the account credential information collected.
        /// </summary>
        /// <param name="moduleArgs">An object containing the module exec properties, and objects used for logging and sending messages.</param>
        /// <param name="wantToAcmActivate">True if the client wants to activate in ACM.</param>
        /// <returns>A tuple with a bool and string indicating successful activation in a control mode</returns>
        (bool, string) Retry(IModuleArgs moduleArgs, bool wantToAcmActivate);
    }
}
