/*
 * Gives QueryBuilder a Newtonsoft.Json serializer for values, passing the schema resolver to the
 * base class. The ISO date setting makes DateTime values come out as ISO 8601 strings.
 */
using LanvaRen.UEM.SchemaRegistry.Avro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.RulesEngine.QueryBuilder;

internal sealed class JTokenQueryBuilder : QueryBuilder
{
    private static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings
    {
        DateFormatHandling = DateFormatHandling.IsoDateFormat
    };

    public JTokenQueryBuilder(ISchemaResolver schemaResolver) : base(schemaResolver)
    {
    }

    protected override string Serialize(object value) => JsonConvert.SerializeObject(value, JsonSerializerSettings);
}
