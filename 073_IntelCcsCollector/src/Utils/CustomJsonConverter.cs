/*
 * Converts between JSON and CollectorConfig, where most options are flat top-level keys told apart
 * by their suffix. ReadJson requires '_rev' and '_ver' and copies 'namespaces' and 'ipf_config' as
 * nested objects. It sorts every other key into one of six dictionaries by its ending and drops
 * keys that match no suffix. WriteJson reverses this: it writes the fixed properties first and
 * then every dictionary entry flat at the top level under its original key, so ReadJson can sort
 * the keys again.
 */
using System;
using System.Collections.Generic;
using Intel.Ccs.Collector.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Intel.Ccs.Collector.Utils;

/// <summary>
/// Custom JSON converter for the Settings class
/// </summary>
public class CustomJsonConverter : JsonConverter
{
    // Constants for the prefixes
    private const string BlockSuffix = ".block";
    private const string FieldBlockSuffix = ".field.block";
    /// <summary>
    /// This suffix has no leading dot, so it matches any key ending in 'status.block'. Such keys
    /// also end with '.block'.
    /// </summary>
    private const string StatusBlockSuffix = "status.block";
    private const string ManufacturerCollect = ".manufacturer.collect";
    private const string EnableSettings = ".enable";
    private const string ProviderParameters = ".provider_parameters";

    /// <inheritdoc />
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(Settings);
    }

    /// <inheritdoc />
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        var jsonObject = JObject.Load(reader);

        if (jsonObject.Count == 0)
        {
            // An empty object becomes null, and the configuration service drops null configs
            // before merging.
            return null;
        }

        if (jsonObject["_rev"] == null || jsonObject["_ver"] == null)
        {
            // Only the presence of the two keys is checked here; the int casts below throw if the
            // values cannot be converted.
            throw new JsonReaderException("The collector configuration must have '_rev' and '_ver' properties.");
        }

        var settings = new CollectorConfig
        {
            Rev = (int)jsonObject["_rev"],
            Ver = (int)jsonObject["_ver"],
            Namespaces = jsonObject["namespaces"]?.ToObject<Dictionary<string, string>>(),
            IpfConfig = jsonObject["ipf_config"]?.ToObject<IpfConfig>(),
            Blocks = new Dictionary<string, bool>(),
            FieldBlocks = new Dictionary<string, List<string>>(),
            StatusBlocks = new Dictionary<string, List<string>>(),
            Manufactures = new Dictionary<string, List<string>>(),
            EnableSettings = new Dictionary<string, bool>(),
            ProviderParameters = new Dictionary<string, Dictionary<string, object>>()
        };

        // '_rev', '_ver', 'namespaces' and 'ipf_config' end with none of the suffixes, so they are
        // not copied a second time into a dictionary.
        foreach (JProperty property in jsonObject.Properties())
        {
            string key = property.Name;
            JToken value = property.Value;

            // Field and status block keys also end with '.block', so they are excluded here. For
            // example, 'cpu.field.block' fails this test and falls through to FieldBlocks.
            if (key.EndsWith(BlockSuffix) && !key.EndsWith(FieldBlockSuffix) && !key.EndsWith(StatusBlockSuffix))
            {
                // The bool cast throws if the value is not a boolean, and that aborts the whole
                // read.
                settings.Blocks.Add(key, (bool)value);
            }
            else if (key.EndsWith(EnableSettings))
            {
                settings.EnableSettings.Add(key, (bool)value);
            }
            else if (key.EndsWith(FieldBlockSuffix))
            {
                settings.FieldBlocks.Add(key, value.ToObject<List<string>>());
            }
            else if (key.EndsWith(StatusBlockSuffix))
            {
                settings.StatusBlocks.Add(key, value.ToObject<List<string>>());
            }
            else if (key.EndsWith(ManufacturerCollect))
            {
                settings.Manufactures.Add(key, value.ToObject<List<string>>());
            }
            else if (key.EndsWith(ProviderParameters))
            {
                settings.ProviderParameters.Add(key, value.ToObject<Dictionary<string,object>>());
            }
        }

        // Keys that match none of the suffixes are dropped.
        return settings;
    }

    /// <inheritdoc />
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // Any value that is not a CollectorConfig is written as a JSON null.
        if (value is not CollectorConfig settings)
        {
            writer.WriteNull();
            return;
        }

        writer.WriteStartObject();
        WritePropertyIfNotNull(writer, "_rev", settings.Rev, serializer);
        WritePropertyIfNotNull(writer, "_ver", settings.Ver, serializer);
        WritePropertyIfNotNull(writer, "namespaces", settings.Namespaces, serializer);
        WritePropertyIfNotNull(writer, "ipf_config", settings.IpfConfig, serializer);

        // Dictionary entries are written as top-level properties with no wrapper object, which
        // mirrors how ReadJson collected them.
        SerializeDictionary(writer, settings.Blocks, serializer);
        SerializeDictionary(writer, settings.FieldBlocks, serializer);
        SerializeDictionary(writer, settings.StatusBlocks, serializer);
        SerializeDictionary(writer, settings.Manufactures, serializer);
        SerializeDictionary(writer, settings.EnableSettings, serializer);
        SerializeDictionary(writer, settings.ProviderParameters, serializer);

        writer.WriteEndObject();
    }

    private static void WritePropertyIfNotNull<T>(JsonWriter writer, string propertyName, T value, JsonSerializer serializer)
    {
        // A null value omits the property entirely rather than writing a JSON null.
        if (value != null)
        {
            writer.WritePropertyName(propertyName);
            serializer.Serialize(writer, value);
        }
    }

    private static void SerializeDictionary<TKey, TValue>(JsonWriter writer, IDictionary<TKey, TValue> dictionary, JsonSerializer serializer)
    {
        // A null dictionary contributes no properties.
        if (dictionary == null)
            return;

        foreach (var kvp in dictionary)
        {
            // Keys are written through ToString, so the suffixes they carried on read are kept.
            writer.WritePropertyName(kvp.Key.ToString());
            serializer.Serialize(writer, kvp.Value);
        }
    }

}
