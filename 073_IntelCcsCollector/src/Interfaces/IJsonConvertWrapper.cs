/*
 * Wraps JSON serialization of any object with a Newtonsoft formatting choice.
 */
using Newtonsoft.Json;

namespace Intel.Ccs.Collector.Interfaces {
    public interface IJsonConvertWrapper {
        string SerializeObject(object value, Formatting format);
    }
}
