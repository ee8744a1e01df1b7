/*
 * Gives QueryBuilder a System.Text.Json serializer with default options, passing the schema
 * resolver to the base class.
 */
using LanvaRen.UEM.SchemaRegistry.Avro;
using System.Text.Json;

namespace LanvaRen.UEM.RulesEngine.QueryBuilder;

internal sealed class JsonNodeQueryBuilder : QueryBuilder
{
    public JsonNodeQueryBuilder(ISchemaResolver schemaResolver) : base(schemaResolver)
    {
    }

    protected override string Serialize(object value) => JsonSerializer.Serialize(value);
}
