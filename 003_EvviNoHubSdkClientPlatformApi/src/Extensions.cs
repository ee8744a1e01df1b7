using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.ClientPlatform.Api
{
    /// <summary>
    /// Extensions of the Hub API types.
    /// </summary>
    public static partial class Extensions
    {
        /// <summary>
        /// Read the content of a Hub message as the given type (the reverse of <see cref="Helpers.ToHubData"/>).
        /// </summary>
        /// <param name="data">Content.</param>
        /// <param name="defaultValue">Returned for no content or a null value.</param>
        public static T ExtractValue<T>(this HubData data, T defaultValue = default(T))
        {
            var value = data == null ? null : ExtractValue(data, typeof(T));
            return value == null ? defaultValue : (T)value;
        }

        private static object ExtractValue(HubData data, Type type)
        {
            if (type == typeof(HubData))
                return data;
            switch (data.ValueCase)
            {
                case HubData.ValueOneofCase.StringValue:
                    return Utils.ChangeType(data.StringValue, type);
                case HubData.ValueOneofCase.Int32Value:
                    return Utils.ChangeType(data.Int32Value, type);
                case HubData.ValueOneofCase.Int64Value:
                    return Utils.ChangeType(data.Int64Value, type);
                case HubData.ValueOneofCase.Uint32Value:
                    return Utils.ChangeType(data.Uint32Value, type);
                case HubData.ValueOneofCase.Uint64Value:
                    return Utils.ChangeType(data.Uint64Value, type);
                case HubData.ValueOneofCase.BoolValue:
                    return Utils.ChangeType(data.BoolValue, type);
                case HubData.ValueOneofCase.FloatValue:
                    return Utils.ChangeType(data.FloatValue, type);
                case HubData.ValueOneofCase.DoubleValue:
                    return Utils.ChangeType(data.DoubleValue, type);
                case HubData.ValueOneofCase.ObjectValue:
                    return type == typeof(string) ? data.ObjectValue : JsonConvert.DeserializeObject(data.ObjectValue, type);
                case HubData.ValueOneofCase.BinaryValue:
                    return typeof(IMessage).IsAssignableFrom(type) ? Parse(type, data.BinaryValue) : data.BinaryValue.ToByteArray();
                case HubData.ValueOneofCase.MessageValue:
                    return typeof(IMessage).IsAssignableFrom(type) && !type.IsInstanceOfType(data.MessageValue)
                        ? Parse(type, data.MessageValue.Value)
                        : data.MessageValue;
                case HubData.ValueOneofCase.ListValue:
                    var elementType = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                    var items = data.ListValue.Values.Select(v => ExtractValue(v, elementType)).ToList();
                    if (type.IsArray)
                    {
                        var array = Array.CreateInstance(elementType, items.Count);
                        for (var i = 0; i < items.Count; i++)
                            array.SetValue(items[i], i);
                        return array;
                    }
                    var list = (IList)Activator.CreateInstance(type.IsInterface || type == typeof(object) ? typeof(List<>).MakeGenericType(elementType) : type);
                    foreach (var item in items)
                        list.Add(item);
                    return list;
                case HubData.ValueOneofCase.MapValue:
                    var valueType = type.IsGenericType ? type.GetGenericArguments().Last() : typeof(object);
                    var map = (IDictionary)Activator.CreateInstance(type.IsInterface || type == typeof(object) ? typeof(Dictionary<,>).MakeGenericType(typeof(string), valueType) : type);
                    foreach (var entry in data.MapValue.Values)
                        map.Add(entry.Key, ExtractValue(entry.Value, valueType));
                    return map;
                default:
                    return null;
            }
        }

        private static IMessage Parse(Type type, ByteString bytes)
        {
            var message = (IMessage)Activator.CreateInstance(type);
            message.MergeFrom(bytes);
            return message;
        }
    }
}
