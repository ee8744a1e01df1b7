using System.Threading.Tasks;

namespace Intel.Ccs.Client.Storage
{
    /// <summary>
    /// Provides a storage containing all data needed by the client library: the provisioning parameters.
    /// </summary>
    internal interface IClientStorage
    {
        /// <summary>
        /// Gets the provisioning parameters.
        /// </summary>
        /// <returns>The task which contains the result with provisioning parameters.</returns>
        Task<ProvisioningParameters> GetProvisioningParameters();

        /// <summary>
        /// Sets the provisioning parameters to the storage.
        /// </summary>
        /// <param name="provisioningParameters">The provisioning parameters.</param>
        /// <returns>The task.</returns>
        Task SetProvisioningParameters(ProvisioningParameters provisioningParameters);

        /// <summary>
        /// Clears the provisioning parameters.
        /// </summary>
        void ClearProvisioningParameters();

        /// <summary>
        /// Determines whether the client library is provisioned.
        /// </summary>
        /// <returns>True if the device is provisioned.</returns>
        bool IsProvisioned();
    }
}
