namespace EvviNo.Sdk.Security
{
    using System.Threading.Tasks;

    /// <summary>
    /// This interface represents a secure vault for tokens stored by key.
    /// </summary>
    public interface ITokenVault
    {
        /// <summary>
        /// Gets the token stored at the specified key.
        /// </summary>
        /// <param name="key">The key to lookup.</param>
        /// <returns>The stored token.</returns>
        Task<string> GetAsync(string key);

        /// <summary>
        /// Inserts a token at the specified key.
        /// </summary>
        /// <param name="key">The key to store the token.</param>
        /// <param name="value">The token to store.</param>
        /// <returns>True if inserted, otherwise false.</returns>
        Task<bool> InsertAsync(string key, string value);

        /// <summary>
        /// Removes the token stored at the specified key.
        /// </summary>
        /// <param name="key">The key to remove.</param>
        /// <returns>True if removed, otherwise false.</returns>
        Task<bool> RemoveAsync(string key);

        /// <summary>
        /// Updates the token stored at the specified key.
        /// </summary>
        /// <param name="key">The key of the token.</param>
        /// <param name="value">The new token.</param>
        /// <returns>True if updated, otherwise false.</returns>
        Task<bool> UpdateAsync(string key, string value);
    }
}
