using System;
using System.Collections;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.ClientPlatform.Api
{
    /// <summary>
    /// Helpers of the Hub API.
    /// </summary>
    public static partial class Helpers
    {
        /// <summary>
        /// Wrap a value as the content of a Hub message: scalars, bytes and protobuf messages travel
        /// as themselves, dictionaries and lists as maps and lists of wrapped values, any other
        /// object as its JSON text.
        /// </summary>
        public static HubData ToHubData(this object value)
        {
            switch (value)
            {
                case null:
                    return new HubData { NullValue = NullValue.NullValue };
                case HubData data:
                    return data;
                case string text:
                    return new HubData { StringValue = text };
                case bool flag:
                    return new HubData { BoolValue = flag };
                case int number:
                    return new HubData { Int32Value = number };
                case long number:
                    return new HubData { Int64Value = number };
                case uint number:
                    return new HubData { Uint32Value = number };
                case ulong number:
                    return new HubData { Uint64Value = number };
                case float number:
                    return new HubData { FloatValue = number };
                case double number:
                    return new HubData { DoubleValue = number };
                case System.Enum enumValue:
                    return new HubData { Int32Value = Convert.ToInt32(enumValue) };
                case byte[] bytes:
                    return new HubData { BinaryValue = ByteString.CopyFrom(bytes) };
                case IMessage message:
                    return new HubData { MessageValue = Any.Pack(message) };
                case IDictionary dictionary:
                    var map = new HubDataMap();
                    foreach (DictionaryEntry entry in dictionary)
                        map.Values.Add(Convert.ToString(entry.Key), entry.Value.ToHubData());
                    return new HubData { MapValue = map };
                case IEnumerable items:
                    var list = new HubDataList();
                    foreach (var item in items)
                        list.Values.Add(item.ToHubData());
                    return new HubData { ListValue = list };
                default:
                    return new HubData { ObjectValue = JsonConvert.SerializeObject(value) };
            }
        }

        /// <summary>
        /// The JSON text of a value, for logs: protobuf messages in their JSON mapping.
        /// </summary>
        public static string ObjectToJson(object value)
        {
            return value is IMessage message ? JsonFormatter.Default.Format(message) : JsonConvert.SerializeObject(value);
        }
    }
}
