/*
 * Registry contract that fetches schema text by URI and lists schemas, optionally by namespace.
 */
namespace LanvaRen.UEM.SchemaRegistry.Avro
{
    public interface ISchemaRegistry
    {
        string GetSchema(string schemaUri);

        string[] ListSchemas(string ns = null);
    }
}
