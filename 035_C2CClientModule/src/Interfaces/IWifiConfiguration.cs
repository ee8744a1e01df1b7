using Intel.Ccs.Client.Abstractions;

namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// An Interface that provides a Wifi communication between two devices
    /// for a given type of authentication
    /// </summary>
    internal interface IWifiConfiguration
    {
        /// <summary>
        /// Adds a 8021X Configuratioin for the Wifi Authentication
        /// </summary>
        /// <param name="modExecProps"> The module execution properties</param>
        /// <returns>True if the configuration was added, False otherwise</returns>
        bool Add8021XConfiguration(IModuleExecutionProperties modExecProps);
    }
}
