/*
 * A factory keyed by a format value supplies typed serializers and, by schema name, deserializers;
 * each serializer turns a payload into bytes, synchronously or asynchronously.
 */
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.SchemaRegistry
{
    public interface ISerializerFactory<in TFormat>
    {
        ISerializer<T> GetSerializer<T>(TFormat format);
        IDeserializer GetDeserializer(string schemaName, TFormat format);
    }

    public interface ISerializer<in T>
    {
        byte[] Serialize(T payload);
        Task<byte[]> SerializeAsync(T payload, CancellationToken cancellationToken);
    }
}
