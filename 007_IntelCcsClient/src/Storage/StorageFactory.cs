/*
 * Builds storages. Each call maps a storage name to its own folder under the shared data
 * directory. It returns a DefaultStorage that encrypts through the shared helper. The folder name
 * is the SHA-256 hex of the name, so equal names reach the same files and the name's own
 * characters never reach the path. Every call builds a new repository and storage; nothing is
 * cached.
 */
using System;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Storage;
using Intel.Ccs.Client.Utils;
using Intel.Ccs.Client.Wrappers;

namespace Intel.Ccs.Client.Storage
{
    /// <inheritdoc cref="IStorageFactory" />
    internal class StorageFactory :
        IStorageFactory
    {
        private readonly IFileSystemStorage _fileSystemStorage;
        private readonly IDirectoryHelper _directoryHelper;
        private readonly IEncryptionHelper _encryptionHelper;
        private readonly ISha256Wrapper _sha256Wrapper;
        private readonly IFileWrapper _fileWrapper;

        public StorageFactory(IFileSystemStorage fileSystemStorage,
            IDirectoryHelper directoryHelper,
            IEncryptionHelper encryptionHelper,
            ISha256Wrapper sha256Wrapper,
            IFileWrapper fileWrapper)
        {
            _fileSystemStorage = fileSystemStorage ?? throw new ArgumentNullException(nameof(fileSystemStorage));
            _directoryHelper = directoryHelper ?? throw new ArgumentNullException(nameof(directoryHelper));
            _encryptionHelper = encryptionHelper ?? throw new ArgumentNullException(nameof(encryptionHelper));
            _sha256Wrapper = sha256Wrapper ?? throw new ArgumentNullException(nameof(sha256Wrapper));
            _fileWrapper = fileWrapper ?? throw new ArgumentNullException(nameof(fileWrapper));
        }

        public IStorage CreateStorage(string storageName, bool isReadOnlyStorage = false)
        {
            if (string.IsNullOrWhiteSpace(storageName))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(storageName));
            }

            // Example: "ClientInfo" becomes a 64-character uppercase hex folder name. The
            // repository constructor creates that folder, so this call throws
            // InvalidOperationException when creation is denied.
            var repo = new FileSystemStorageRepo(_sha256Wrapper.HashString(storageName), _fileSystemStorage, _directoryHelper, _fileWrapper, isReadOnlyStorage);

            var storage = new DefaultStorage(repo, _encryptionHelper);

            return storage;
        }
    }
}
