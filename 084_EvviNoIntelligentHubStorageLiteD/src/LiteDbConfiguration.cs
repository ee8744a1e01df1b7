/*
 * Supplies the database folder and file name and produces the database password from a key set
 * that the key manager holds under a fixed name. GetDBEncryptionKey first deletes the database
 * file when it exists without a companion file in the same folder. It then retrieves the stored
 * key set, creating and storing a new one when none is found, and returns the set as a string.
 * GetDbKeySet and SetDbKeySet read and write that same named key set directly.
 */
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Threading;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Storage.Contract;
using EvviNo.IntelligentHub.Storage.LiteDb.Wrapper;
using EvviNo.Sdk.Security.KeyManagement;

namespace EvviNo.IntelligentHub.Storage.LiteDb
{
    public class LiteDbConfiguration : IDbConfiguration
    {
        /// <summary>
        /// Default file name, replaced in the constructor only when a non-blank dbName is passed.
        /// </summary>
        public string DbName { get; } = "IntelligentHub.litedb";

        public LiteDbConfiguration(IKeyManager keyManager, ILogger<LiteDbConfiguration> logger, string folderLocation, IFileSystemWrapper fileSystemWrapper, string dbName = "")
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(keyManager, nameof(keyManager));
            Validator.ValidateString(folderLocation, nameof(folderLocation));

            if (!string.IsNullOrWhiteSpace(dbName))
            {
                this.DbName = dbName;
            }

            this.NeedsReKeying = false;
            this.KeyManager = keyManager;

            this.Logger = logger;
            this.FolderLocation = folderLocation;
            this.FileSystemWrapper = fileSystemWrapper;
            this.Logger.LogInformation("DbConfiguration - {this.DbName}", this.DbName);
        }

        public string FolderLocation { get; }

        public IFileSystemWrapper FileSystemWrapper { get; }

        public byte[] Key { get; private set; } = null!;

        public string LicenseKey { get; } = null!;

        public bool NeedsReKeying { get; private set; }

        public byte[] ReKey => throw new NotImplementedException();

        private static string DbEncryptionKeyName { get => "ws1db"; }

        private IKeyManager KeyManager { get; }

        private ILogger<LiteDbConfiguration> Logger { get; }

        /// <inheritdoc />
        public string GetDBEncryptionKey()
        {
            // When this deletes the database, the factory's later existence check finds no file
            // and treats the open as a first creation.
            if (this.FileSystemWrapper.IsFileExists(Path.Combine(this.FolderLocation, this.DbName)) && !this.FileSystemWrapper.IsFileExists(Path.Combine(this.FolderLocation, "KSAFJLEF")))
            {
                this.Logger.LogWarning("Database exists but key is missing. Deleting database.");
                this.FileSystemWrapper.DeleteFile(Path.Combine(this.FolderLocation, this.DbName));
            }

            // attempt to retrieve the db encryption key set, if it's null generate new set
            var dbKey = AsyncHelper.RunSync(() => this.KeyManager.RetrieveKeySetAsync(DbEncryptionKeyName));
            // A null key set means none is stored yet, so a new key and IV are generated, wrapped
            // in a KeySet and stored under the same name that the retrieval above reads.
            if (dbKey is null)
            {
                var key = this.KeyManager.GenerateKey(32);
                var iv = this.KeyManager.GenerateKey(16);

                dbKey = new KeySet(key, iv);
                AsyncHelper.RunSync(() => this.KeyManager.StoreKeyAsync(DbEncryptionKeyName, dbKey));
            }

            // The factory passes this string to the context, which uses it as the LiteDB password.
            return dbKey.KeyAsString;
        }

        public Task<IKeySet> GetDbKeySet()
        {
            return this.KeyManager.RetrieveKeySetAsync(DbEncryptionKeyName);
        }

        public Task SetDbKeySet(IKeySet keyset)
        {
            return this.KeyManager.StoreKeyAsync(DbEncryptionKeyName, keyset);
        }
    }
}
