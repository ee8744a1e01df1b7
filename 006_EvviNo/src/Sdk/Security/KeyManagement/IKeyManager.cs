namespace EvviNo.Sdk.Security.KeyManagement
{
    using System.Threading.Tasks;

    /// <summary>
    /// This interface defines a Key Manager.
    /// </summary>
    public interface IKeyManager
    {
        /// <summary>
        /// Adds an authentication method.
        /// </summary>
        /// <param name="method">The authentication method.</param>
        /// <param name="keyMaterial">The key material (if any) for the authentication method.</param>
        /// <returns>True if added, otherwise false.</returns>
        Task<bool> AddAuthenticationMethodAsync(AuthenticationMethod method, byte[] keyMaterial);

        /// <summary>
        /// This method decrypts and reconstitutes the KeySet from a string.
        /// </summary>
        /// <param name="data">The data to decrypt and reconstitute.</param>
        /// <returns>The instantiated KeySet</returns>
        Task<IKeySet> DecryptKeySetAsync(string data);

        /// <summary>
        /// Deletes an authentication method.
        /// </summary>
        /// <param name="method">The authentication method.</param>
        /// <remarks>
        /// The app authentication method can't be deleted.
        /// </remarks>
        Task<bool> DeleteAuthenticationMethodAsync(AuthenticationMethod method);

        /// <summary>
        /// Deletes a key.
        /// </summary>
        /// <param name="name">The name of the key.</param>
        Task DeleteKeyAsync(string name);

        /// <summary>
        /// This method encrypts the KeySet into a string.
        /// </summary>
        /// <param name="data">The KeySet to encrypt.</param>
        /// <returns>The encrypted KeySet.</returns>
        Task<string> EncryptKeySetAsync(IKeySet data);

        /// <summary>
        /// Generates a key.
        /// </summary>
        /// <param name="keySize">The key size.</param>
        /// <returns>The key.</returns>
        byte[] GenerateKey(uint keySize);

        /// <summary>
        /// Gets the key by name.
        /// </summary>
        /// <param name="name">The name of the key.</param>
        /// <returns>The key.</returns>
        Task<IKeySet> RetrieveKeySetAsync(string name);

        /// <summary>
        /// Stores a key.
        /// </summary>
        /// <param name="name">The name of the key.</param>
        /// <param name="value">The key to store.</param>
        Task StoreKeyAsync(string name, IKeySet value);

        /// <summary>
        /// Updates an existing authentication method.
        /// </summary>
        /// <param name="method">The authentication method.</param>
        /// <param name="newKeyMaterial">The new key material.</param>
        /// <returns>True if updated, otherwise false.</returns>
        Task<bool> UpdateAuthenticationMethodAsync(AuthenticationMethod method, byte[] newKeyMaterial);

        /// <summary>
        /// Validates an authentication method.
        /// </summary>
        /// <param name="method">The authentication method.</param>
        /// <param name="userAuth">The user's authentication material.</param>
        /// <returns>True if authenticated, otherwise false.</returns>
        Task<bool> ValidateAuthenticationAsync(AuthenticationMethod method, byte[] userAuth);
    }
}
