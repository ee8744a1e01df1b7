namespace EvviNo.Sdk.Security.KeyManagement
{
    using System.Threading.Tasks;

    /// <summary>
    /// This interface defines a Key Manager.
    /// </summary>
    public interface IKeyManager2 : IKeyManager
    {
        /// <summary>
        /// This method deletes all of the keys in the key management file.
        /// </summary>
        /// <returns>True if the file was deleted, otherwise false.</returns>
        Task<bool> DeleteKeyManagementFileAsync();

        /// <summary>
        /// This method validates that the key management file can be opened by us.
        /// </summary>
        /// <returns>True if we can open the file, otherwise false.</returns>
        Task<bool> ValidateKeyManagementFileAsync();
    }
}
