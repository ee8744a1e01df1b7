using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Client.Storage
{
    /// <summary>
    /// A factory for storage objects.
    /// </summary>
    internal interface IStorageFactory
    {
        /// <summary>
        /// Creates the storage with the specified name and type.
        /// </summary>
        /// <param name="storageName">The name of the storage.</param>
        /// <param name="isReadOnlyStorage">A flag indicating whether a read only storage should be created.</param>
        /// <returns>The storage.</returns>
        IStorage CreateStorage(string storageName, bool isReadOnlyStorage = false);
    }
}
