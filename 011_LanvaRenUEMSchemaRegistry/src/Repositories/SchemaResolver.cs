namespace LanvaRen.UEM.SchemaRegistry.Repositories
{
    using System;
    using System.Linq;
    using global::Avro;
    using Avro;

    /// <summary>
    /// Represents an implementation of <see cref="ISchemaResolver"/>.
    /// </summary>
    public sealed class SchemaResolver : ISchemaResolver
    {
        private readonly IGlobalSchemaIndex globalSchemaIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="SchemaResolver"/> class.
        /// </summary>
        /// <param name="globalSchemaIndex">
        /// A schema index instance.
        /// </param>
        public SchemaResolver(IGlobalSchemaIndex globalSchemaIndex)
        {
            this.globalSchemaIndex = globalSchemaIndex;
        }

        /// <summary>
        /// Resolves <paramref name="attributePath"/> to the corresponding schema field instance.
        /// </summary>
        /// <param name="attributePath">
        /// A path in the following format:
        /// <para>[Namespace].[Schema Name].[Field Name]</para>
        /// <para>Sample: `application_ns.alert.additional_details`.</para>
        /// </param>
        /// <returns>
        /// The matching Avro schema field instance.
        /// </returns>
        public Field ResolveAttribute(string attributePath)
        {
            ArgCheck.ThrowIfNullOrWhiteSpace(attributePath, nameof(attributePath));

            try
            {
                var schema = this.ResolveSchemaFromAttribute(attributePath);

                // Drops the namespace and schema name, keeping the rest as the path inside the
                // record, so `application_ns.alert.additional_details` gives `additional_details`
                // and deeper paths keep their dots.
                var pathInSchema = string.Join(".", attributePath.Split('.').Skip(2));

                return schema.GetFieldByAttributePath(pathInSchema);
            }
            catch (SchemaRegistryException)
            {
                // Errors already typed for the registry pass through unchanged so their error
                // codes survive; anything else is wrapped as a resolution error.
                throw;
            }
            catch (Exception ex)
            {
                throw new SchemaRegistryException(
                    $"Invalid attribute format. {attributePath}.",
                    ErrorCodes.SchemaResolutionError,
                    ex);
            }
        }

        /// <summary>
        /// Resolves <paramref name="attributePath"/> to the corresponding schema instance.
        /// </summary>
        /// <param name="attributePath">
        /// A path in the following format:
        /// <para>[Namespace].[Schema Name]</para>
        /// <para>Sample: `application_ns.alert`.</para>
        /// </param>
        /// <returns>
        /// The matching Avro schema instance.
        /// </returns>
        public RecordSchema ResolveSchemaFromAttribute(string attributePath)
        {
            ArgCheck.ThrowIfNullOrWhiteSpace(attributePath, nameof(attributePath));

            var pathParts = attributePath.Split('.');

            // At least namespace and schema are needed; a path with extra parts is accepted and
            // only the first two are used here.
            if (pathParts.Length < 2)
            {
                throw new SchemaRegistryException(
                    $"Invalid attribute path format. Expected '<namespace>.<schema>.<field...>' but got '{attributePath}'.",
                    ErrorCodes.SchemaResolutionError,
                    null);
            }

            try
            {
                var uri = $"avro://{pathParts[0]}/{pathParts[1]}";

                return this.ResolveSchema(uri);
            }
            catch (SchemaRegistryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SchemaRegistryException(
                    $"Invalid attribute path format. {attributePath}.",
                    ErrorCodes.SchemaResolutionError,
                    ex);
            }
        }

        /// <summary>
        /// Resolves <paramref name="schemaUri"/> to the corresponding schema instance.
        /// </summary>
        /// <param name="schemaUri">
        /// A canonical constant defined in the specification as follows:
        /// <para>avro://[Namespace]/[Schema Name]</para>
        /// <para>Sample: `avro://application_ns/alert`.</para>
        /// </param>
        /// <returns>
        /// The matching Avro schema instance.
        /// </returns>
        public RecordSchema ResolveSchema(string schemaUri)
        {
            ArgCheck.ThrowIfNullOrWhiteSpace(schemaUri, nameof(schemaUri));

            // Segments[0] is the root "/", so a URI with no schema name has only one segment and
            // is rejected.
            if (Uri.TryCreate(schemaUri, UriKind.Absolute, out var uri) && uri.Segments.Length > 1)
            {
                // The namespace travels as the URI host, so it is read from the authority rather
                // than the path.
                var ns = uri.Authority;

                var name = uri.Segments[1].TrimEnd('/');

                // A name that exists but is not a record, such as an enum, fails here rather than
                // returning null.
                return this.globalSchemaIndex.GetSchema(ns, name) as RecordSchema ??
                       throw new SchemaRegistryException(
                           $"Schema URI does not resolve to a record schema. {schemaUri}", ErrorCodes.SchemaResolutionError);
            }

            throw new SchemaRegistryException(
                $"Schema URI is invalid. {schemaUri}",
                ErrorCodes.SchemaResolutionError);
        }
    }
}
