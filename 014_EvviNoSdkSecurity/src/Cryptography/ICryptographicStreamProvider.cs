/*
 * Declares one asynchronous operation that returns a random-access stream built from an algorithm
 * choice, a key, an IV and an existing stream.
 */
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace EvviNo.Sdk.Security.Cryptography;

public interface ICryptographicStreamProvider
{
    Task<IRandomAccessStream> GetCryptographicStreamAsync(
        SymmetricAlgorithms algorithm,
        IRandomAccessStream stream,
        IBuffer key,
        IBuffer iv,
        string contentType = null);
}
