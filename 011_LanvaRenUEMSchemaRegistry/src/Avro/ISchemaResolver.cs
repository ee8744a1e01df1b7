/*
 * Resolves record schemas by URI, and fields or their record schemas by attribute path.
 */
using Avro;

namespace LanvaRen.UEM.SchemaRegistry.Avro
{
    public interface ISchemaResolver
    {
        RecordSchema ResolveSchema(string schemaUri);

        Field ResolveAttribute(string attributePath);

        RecordSchema ResolveSchemaFromAttribute(string attributePath);
    }
}
