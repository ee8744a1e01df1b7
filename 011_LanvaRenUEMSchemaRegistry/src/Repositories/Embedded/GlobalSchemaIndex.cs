namespace LanvaRen.UEM.SchemaRegistry.Repositories.Embedded
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using global::Avro;
    using Avro;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Represents a global index of the public schemas embedded in this library's assembly.
    /// </summary>
    public sealed class GlobalSchemaIndex : IGlobalSchemaIndex
    {
        /// <summary>
        /// Parsing the embedded schema is deferred to first use and done once, shared by every
        /// caller and by the DI registration.
        /// </summary>
        private static readonly Lazy<GlobalSchemaIndex> LazyInstance =
            new Lazy<GlobalSchemaIndex>(() => new GlobalSchemaIndex());

        private static readonly Assembly CurrentAssembly = typeof(GlobalSchemaIndex).Assembly;

        /// <summary>
        /// The Avro library's JSON parser is reached by reflection and bound to a delegate so
        /// parsing can fill this index's own name table; this throws at type load if that method's
        /// name or signature differs.
        /// </summary>
        private static readonly Func<JToken, SchemaNames, string, Schema> ParseJsonToSchema =
            typeof(Schema)
                .GetMethod("ParseJson", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static)
                .CreateDelegate(typeof(Func<JToken, SchemaNames, string, Schema>)) as
                Func<JToken, SchemaNames, string, Schema>;

        private readonly SchemaNames index = new SchemaNames();

        private GlobalSchemaIndex()
        {
            // Exactly one matching resource must exist; none or several makes Single throw and the
            // lazy instance fails to build.
            var publicSchemaName = CurrentAssembly.GetManifestResourceNames()
                .Single(name => name.Contains("PublicSchema") && name.EndsWith(".avsc"));

            var json = LoadResource(publicSchemaName, out var sizeInBytes);

            // Parsing registers every named type found into the index as a side effect; the
            // returned schema is not kept.
            ParseJsonToSchema(json, this.index, string.Empty);

            // This is the size of the single embedded resource, set once at construction.
            this.CombinedSchemaSizeInBytes = sizeInBytes;
        }

        /// <summary>
        /// Gets the index as a singleton.
        /// </summary>
        public static GlobalSchemaIndex Instance => LazyInstance.Value;

        /// <summary>
        /// Gets the size of all the schemas the index has loaded so far.
        /// </summary>
        public long CombinedSchemaSizeInBytes { get; }

        /// <summary>
        /// Returns the named schema by its <paramref name="ns"/> and <paramref name="name"/>.
        /// </summary>
        /// <param name="ns">
        /// The namespace of the schema.
        /// </param>
        /// <param name="name">
        /// The name of the schema.
        /// </param>
        /// <returns>
        /// The schema's instance.
        /// </returns>
        public NamedSchema GetSchema(string ns, string name)
        {
            ArgCheck.ThrowIfNull(ns, nameof(ns));
            ArgCheck.ThrowIfNull(name, nameof(name));

            // Lookup uses the Avro name table with empty enclosing namespaces, so ns and name must
            // match as registered.
            if (this.index.TryGetValue(name, ns, string.Empty, string.Empty, out var schema))
            {
                return schema;
            }

            throw new SchemaRegistryException($"Schema not found. Namespace: {ns}, Name: {name}", ErrorCodes.SchemaNotFound);
        }

        /// <summary>
        /// Returns the list of available schemas by their namespace.
        /// </summary>
        /// <param name="ns">
        /// An optional namespace that, if provided, is used for filtering.
        /// </param>
        /// <returns>
        /// The list of schemas.
        /// </returns>
        public IEnumerable<SchemaName> ListSchemas(string ns = null)
        {
            // A null or empty namespace means no filtering; filtering ignores case although
            // GetSchema lookups do not.
            if (!string.IsNullOrEmpty(ns))
            {
                return this.index.Names.Keys.Where(s => string.Equals(s.Namespace, ns, StringComparison.OrdinalIgnoreCase));
            }

            return this.index.Names.Keys;
        }

        /// <summary>
        /// Loads an embedded resource, computes its size and returns its JSON content.
        /// </summary>
        /// <param name="resourceName">
        /// The name of the resource existing in the manifest.
        /// </param>
        /// <param name="sizeInBytes">
        /// The size of the resource in bytes.
        /// </param>
        /// <returns>
        /// The content of the resource.
        /// </returns>
        private static JToken LoadResource(string resourceName, out long sizeInBytes)
        {
            using (var stream = CurrentAssembly.GetManifestResourceStream(resourceName) ??
                                throw new InvalidOperationException($"Embedded resource '{resourceName}' was not found in assembly '{CurrentAssembly.FullName}'."))
            {
                // Read before the stream is consumed, since the JSON reader advances it.
                sizeInBytes = stream.Length;

                using var streamReader = new StreamReader(stream);
                using var reader = new JsonTextReader(streamReader);
                return JToken.Load(reader);
            }
        }
    }
}
