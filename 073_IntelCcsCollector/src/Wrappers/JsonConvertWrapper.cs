/*
 * Forwards object serialization with the given formatting to Newtonsoft's JsonConvert.
 */
using Intel.Ccs.Collector.Interfaces;
using Newtonsoft.Json;

namespace Intel.Ccs.Collector.Wrappers;

internal class JsonConvertWrapper : IJsonConvertWrapper
{
    public string SerializeObject(object value, Formatting format) =>
        JsonConvert.SerializeObject(value, format);
}
