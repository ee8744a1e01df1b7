/*
 * Stores string values in isolated storage, encrypted with AES-CBC and PKCS7 padding, using a
 * separate key set per storage key that is held by the key manager. A write fetches or creates the
 * key set, stores it with a fresh IV, then Base64-encodes the UTF-8 value, encrypts it and saves
 * the ciphertext; a read reverses those steps. Removal deletes both the ciphertext and the key
 * set. Every public method logs any exception as critical and rethrows it.
 */
using System.Text;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Exceptions;
using EvviNo.Hub.Sdk.Storage;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.Sdk.Security.Cryptography;
using EvviNo.Sdk.Security.KeyManagement;

namespace EvviNo.Sdk.Security.Storage;

public class SecureTokenVault : ITokenVault
{
    #region Constructor

    /// <summary>
    /// Each dependency is checked by Validator before it is stored, and the get-only properties fix
    /// them for the vault's lifetime.
    /// </summary>
    public SecureTokenVault(ILogger logger, IIsolatedStorage credentialStorage, IKeyManager keyManager, ICryptographicProvider cryptographicProvider)
    {
        Validator.ValidateObject(logger, nameof(logger));
        Logger = logger;

        Validator.ValidateObject(credentialStorage, nameof(credentialStorage));
        IsolatedStorage = credentialStorage;

        Validator.ValidateObject(keyManager, nameof(keyManager));
        KeyManager = keyManager;

        Validator.ValidateObject(cryptographicProvider, nameof(cryptographicProvider));
        CryptographicProvider = cryptographicProvider;
    }

    #endregion

    #region Properties

    private ICryptographicProvider CryptographicProvider { get; }
    private IIsolatedStorage IsolatedStorage { get; }
    private IKeyManager KeyManager { get; }
    private ILogger Logger { get; }

    #endregion

    #region Public Methods

    public async Task<string> GetAsync(string key)
    {
        try
        {
            Validator.ValidateString(key, nameof(key));

            //Validate the storage container is not empty
            var data = IsolatedStorage.Get(key) ?? string.Empty;
            // Missing or blank entries return an empty string without touching the key manager, so
            // an absent key reads as empty rather than failing.
            if (!string.IsNullOrWhiteSpace(data))
            {
                var cryptoAlgorithm = CryptographicProvider.GetSymmetricAlgorithm(SymmetricAlgorithms.AesCbcPkcs7);
                var keySet = await KeyManager.RetrieveKeySetAsync(key);

                // Ciphertext with no stored key cannot be decrypted, so this throws, and the catch
                // below logs and rethrows it.
                if (string.IsNullOrWhiteSpace(keySet?.KeyAsString))
                {
                    throw new StoredDataMissingEncryptionKeyException("Encryption " + key + " is missing.");
                }

                cryptoAlgorithm.Key = keySet.Key;
                // Reverses UpdateAsync: decrypt with the stored IV, Base64-decode the plaintext,
                // then UTF-8 decode it.
                data = Encoding.UTF8.GetString(Convert.FromBase64String(await cryptoAlgorithm.DecryptAsync(data, keySet.IV)));
            }
            return data;
        }
        catch (Exception ex)
        {
            Logger.LogCritical(ex, nameof(Exception));
            throw;
        }
    }

    /// <summary>
    /// Insert and update share one path, so inserting an existing key overwrites its value and
    /// keeps its key (with a new IV).
    /// </summary>
    public Task<bool> InsertAsync(string key, string value) => UpdateAsync(key, value);

    public async Task<bool> RemoveAsync(string key)
    {
        try
        {
            Validator.ValidateString(key, nameof(key));

            // The ciphertext is removed before the key, and the result reflects only the storage
            // removal, not whether a key was deleted.
            var keyRemoved = IsolatedStorage.Remove(key);

            await KeyManager.DeleteKeyAsync(key);

            return keyRemoved;
        }
        catch (Exception ex)
        {
            Logger.LogCritical(ex, nameof(Exception));
            throw;
        }
    }

    public async Task<bool> UpdateAsync(string key, string value)
    {
        try
        {
            Validator.ValidateString(key, nameof(key));

            //When setting a value to null or empty it is the same as removing it.
            if (string.IsNullOrWhiteSpace(value))
            {
                return await RemoveAsync(key);
            }

            // An existing key is reused, but a fresh IV is generated on every update.
            var keySet = await KeyManager.RetrieveKeySetAsync(key);
            if (string.IsNullOrWhiteSpace(keySet?.KeyAsString))
            {
                keySet = new KeySet()
                {
                    Key = KeyManager.GenerateKey(32u),
                    IV = KeyManager.GenerateKey(16u)
                };
            }
            else
            {
                keySet.IV = KeyManager.GenerateKey(16u);
            }

            // The key set, with its new IV, is stored before encrypting, so GetAsync reads the
            // same IV that the ciphertext below is written with.
            await KeyManager.StoreKeyAsync(key, keySet);

            var cryptoAlgorithm = CryptographicProvider.GetSymmetricAlgorithm(SymmetricAlgorithms.AesCbcPkcs7);
            cryptoAlgorithm.Key = keySet.Key;
            // The value is Base64-encoded before encryption and GetAsync decodes it after
            // decryption; changing one side alone breaks reading existing data.
            var encryptedData = await cryptoAlgorithm.EncryptAsync(Convert.ToBase64String(Encoding.UTF8.GetBytes(value)), keySet.IV);

            IsolatedStorage.Set(key, encryptedData);

            return true;
        }
        catch (Exception ex)
        {
            Logger.LogCritical(ex, nameof(Exception));
            throw;
        }
    }

    #endregion
}
