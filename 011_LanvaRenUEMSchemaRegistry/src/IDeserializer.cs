/*
 * Turns a serialized byte payload back into an object, either synchronously from a span or
 * asynchronously with cancellation; the byte-array overload is obsolete.
 */
#region

using System;
using System.Threading;
using System.Threading.Tasks;

#endregion

namespace LanvaRen.UEM.SchemaRegistry
{
    public interface IDeserializer
    {
        object Deserialize(ReadOnlySpan<byte> payload);

        [Obsolete("Use Deserialize(ReadOnlySpan<byte> payload) instead.")]
        object DeserializeByteArray(byte[] payload);

        Task<object> DeserializeAsync(ReadOnlySpan<byte> payload, CancellationToken cancellationToken);
    }
}
