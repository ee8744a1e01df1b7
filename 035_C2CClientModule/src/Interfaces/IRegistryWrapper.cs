namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// Registry access behind an interface. CreateSubKey creates the subkey if needed and sets the
    /// value. OpenSubKey only sets the value when the subkey already exists. SubKeyExist writes
    /// nothing and only reports whether the subkey exists.
    /// </summary>
    internal interface IRegistryWrapper
    {
        /// <summary>
        /// Method that creates a subkey under the registry path only if it doesn't
        /// exist. If subkey exist it is updates the value for the specific key
        /// </summary>
        /// <param name="registryPath">A string containing the full path of the registry subkey</param>
        /// <param name="keyValue">An integer value we want to assign the specific registry key</param>
        /// <returns>A success or not bool value indicating the status of the task</returns>
       bool CreateSubKey(string registryPath, int keyValue);

        /// <summary>
        /// Method that checks if the subkey under the registry path exist. If it exist it updates the value for the specific key
        /// </summary>
        /// <param name="registryPath">A string containing the path of the registry</param>
        /// <param name="keyValue">An integer value we want to assign the specific registry key</param>
        /// <returns>A success or not bool value indicating the status of the subkeys</returns>
        bool OpenSubKey(string registryPath, int keyValue);

        /// <summary>
        /// Method that checks if the subkey under the registry path exist. 
        /// </summary>
        /// <param name="registryPath">A string containing the full path of the registry subkey</param>
        /// <returns>A success or not bool value indicating if the subkey exists or not</returns>
        bool SubKeyExist(string registryPath);
    }
}
