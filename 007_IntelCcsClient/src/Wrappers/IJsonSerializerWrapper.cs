using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.Wrappers
{
    /// <summary>
    /// JSON (de)serialization of the service's messages.
    /// </summary>
    internal interface IJsonSerializerWrapper
    {
        Task<T> DeserializeAsync<T>(Stream contentStream, CancellationToken cancellationToken = default);

        T Deserialize<T>(string contentString);

        string Serialize<T>(T data);
    }
}
