/*
 * Index of named Avro schemas that looks them up by namespace and name and reports their combined
 * size in bytes.
 */
#region

using System.Collections.Generic;
using Avro;

#endregion

namespace LanvaRen.UEM.SchemaRegistry.Repositories
{
    public interface IGlobalSchemaIndex
    {
        long CombinedSchemaSizeInBytes { get; }

        NamedSchema GetSchema(string ns, string name);

        IEnumerable<SchemaName> ListSchemas(string ns = null);
    }
}
