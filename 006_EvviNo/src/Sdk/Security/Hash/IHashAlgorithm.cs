namespace EvviNo.Sdk.Security.Hash
{
    using System.IO;

    /// <summary>
    /// This interface represents a hash algorithm.
    /// </summary>
    public interface IHashAlgorithm
    {
        /// <summary>
        /// This method hashes the specified data bytes.
        /// </summary>
        /// <param name="data">The data to hash.</param>
        /// <returns>The hash.</returns>
        byte[] HashData(byte[] data);

        /// <summary>
        /// This method hashes the specified data string.
        /// </summary>
        /// <param name="data">The data to hash.</param>
        /// <returns>The hash.</returns>
        string HashData(string data);

        /// <summary>
        /// This method hashes the specified stream data.
        /// </summary>
        /// <param name="stream">The stream to read and hash.</param>
        /// <returns>The hash.</returns>
        byte[] HashData(Stream stream);
    }
}
