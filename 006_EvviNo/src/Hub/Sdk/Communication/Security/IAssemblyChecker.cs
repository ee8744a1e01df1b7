using System.Collections.Generic;

namespace EvviNo.Hub.Sdk.Communication.Security
{
    /// <summary>
    /// This interface defines the ability to check if an app is valid.
    /// </summary>
    public interface IAssemblyChecker
    {
        /// <summary>
        /// Checks if the dll assembly at the specified path is valid.
        /// </summary>
        /// <param name="filePath">The path to the dll assembly to check.</param>
        /// <returns>True if the assembly was valid, otherwise false.</returns>
        bool IsValidDll(string filePath);

        /// <summary>
        /// This method gets the public key from the dll assembly at the specified path.
        /// </summary>
        /// <param name="filePath">The file path to the dll assembly to get the public key from.</param>
        /// <returns>The public key as a byte array.</returns>
        byte[] GetPublicKey(string filePath);

        /// <summary>
        /// This method compares two public keys to see if they match.
        /// </summary>
        /// <param name="actual">The public key of the specified dll.</param>
        /// <param name="expected">The expected public key to check against.</param>
        /// <returns>True if the public keys match, otherwise false.</returns>
        bool Compare(byte[] actual, byte[] expected);

        /// <summary>
        /// This method compares two public keys to see if they match.
        /// </summary>
        /// <param name="actual">The public key of the specified dll.</param>
        /// <param name="expectedList">The expected list of public keys to check against.</param>
        /// <returns>True if the public keys match, otherwise false.</returns>
        bool Compare(byte[] actual, List<byte[]> expectedList);
    }
}
