/*
 * Request body holding the value serialized to JSON once, at construction, and sent as UTF-8
 * application/json.
 */
using System.Net.Http;
using System.Text;
using EvviNo.Hub.Win32Agent.Common.Serializer;

namespace EvviNo.Hub.Win32Agent.Common.Rest
{
    public class JsonContent: StringContent
    {
        public JsonContent(ISerializer serializer, object value) : base(serializer.Serialize(value), Encoding.UTF8, "application/json") { }
    }
}
