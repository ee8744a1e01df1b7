using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.Common.Serializer
{
    /// <summary>
    /// Turns objects into text and back.
    /// </summary>
    public interface ISerializer
    {
        string Serialize<T>(T value, JsonSerializerSettings settings = null);

        T Deserialize<T>(string json, JsonSerializerSettings settings = null);
    }
}
