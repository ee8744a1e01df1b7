/*
 * Implementations check a JToken against one Avro schema and expose the JSON token type they
 * expect.
 */
using System;
using Avro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.SchemaRegistry.Avro
{
    internal interface IAvroTypeValidator
    {
        JTokenType Type { get; }

        Schema Schema { get; }

        bool IsValid(JToken jToken);
    }
}
