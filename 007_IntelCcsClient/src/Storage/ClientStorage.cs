/*
 * Keeps the client's provisioning parameters as a single entry under a fixed key. The entry lives
 * in a read-only storage that the factory creates at construction. IsProvisioned just reports
 * whether that entry exists. Setting always removes any old entry first, so the repository writes
 * a fresh file.
 */
using System;
using System.Threading.Tasks;
using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Client.Storage
{
    /// <inheritdoc/>
    internal class ClientStorage :
        IClientStorage
    {
        private readonly IStorage _storage;

        private const string StorageName = @"ClientInfo";
        private const string ProvisioningParameterKey = @"ProvisioningParameter";

        public ClientStorage(IStorageFactory storageFactory)
        {
            if (storageFactory == null)
            {
                throw new ArgumentNullException(nameof(storageFactory));
            }

            _storage = storageFactory.CreateStorage(StorageName, isReadOnlyStorage: true);
        }

        /// <inheritdoc/>
        public void ClearProvisioningParameters()
        {
            // Checked first because DefaultStorage.Remove throws KeyNotFoundException for a
            // missing key, so clearing an empty storage is harmless.
            if (_storage.Contains(ProvisioningParameterKey))
            {
                _storage.Remove(ProvisioningParameterKey);
            }
        }

        /// <inheritdoc/>
        public bool IsProvisioned()
        {
            return _storage.Contains(ProvisioningParameterKey);
        }

        /// <inheritdoc/>
        public async Task<ProvisioningParameters> GetProvisioningParameters()
        {
            // With no entry stored, DefaultStorage.GetAsync throws KeyNotFoundException and it
            // surfaces through this awaited task, so callers check IsProvisioned first.
            return await _storage.GetAsync<ProvisioningParameters>(ProvisioningParameterKey);
        }

        /// <inheritdoc/>
        public async Task SetProvisioningParameters(ProvisioningParameters provisioningParameters)
        {
            ClearProvisioningParameters();
            await _storage.UpsertAsync(ProvisioningParameterKey, provisioningParameters);
        }
    }
}
