#region

using System.Linq;
using Avro;
using Newtonsoft.Json.Linq;

#endregion

namespace LanvaRen.UEM.SchemaRegistry.Avro
{
    public static class NamedSchemaEx
    {
        /// <summary>
        /// Allows you to zoom into the child nodes of the complex types to get to the intended property.
        /// </summary>
        /// <param name="recordSchema">Record schema to perform the lookup on.</param>
        /// <param name="attributePath">
        /// Dot notated path to navigate complex types.
        /// examples:
        ///      this method can be used to lookup Baseline Assignment Violation payload by navigating through generated payload from attribute value like 'baseline.metadata'.
        ///      this method also works for attribute path like payload.registration.telephonyData.cellularServiceConfigUuid.value
        /// </param>
        /// <returns>
        /// The schema node indicated by the dot notation,
        /// for example for "payload.entityType", this method will return the entityType schema node.
        /// </returns>
        public static Field GetFieldByAttributePath(this RecordSchema recordSchema, string attributePath)
        {
            // Splitting never yields an empty array, so the Length == 0 check is defensive; empty
            // segments from "a..b" simply fail the field lookup.
            ArgCheck.ThrowIfNullOrWhiteSpace(attributePath, nameof(attributePath));

            var attributePaths = attributePath.Split('.');

            // A missing first segment returns null rather than throwing, so callers must handle
            // null.
            if (attributePaths.Length == 0 || !recordSchema.TryGetField(attributePaths[0], out var currentField))
            {
                return null;
            }

            if (attributePaths.Length == 1)
            {
                return currentField;
            }

            // Each nested step recurses on the remaining path; "payload.entityType" looks up
            // "payload", then "entityType" inside it.
            var recordSchemaType = currentField.Schema as RecordSchema;
            if (recordSchemaType != null)
            {
                return recordSchemaType.GetFieldByAttributePath(string.Join(".", attributePaths.Skip(1)));
            }

            switch (currentField.Schema)
            {
                case UnionSchema unionSchema:
                    // Only the first record branch is followed, else the first array-of-record
                    // branch; other union branches are never searched.
                    var unionRecordSchema = unionSchema.Schemas.OfType<RecordSchema>().FirstOrDefault();
                    unionRecordSchema ??= (unionSchema.Schemas.OfType<ArraySchema>().FirstOrDefault()?.ItemSchema) as RecordSchema;
                    // When no record is reachable, the remaining segments are ignored and the
                    // union field itself is returned.
                    return unionRecordSchema is null
                               ? currentField
                               : unionRecordSchema.GetFieldByAttributePath(string.Join(".", attributePaths.Skip(1)));
                case ArraySchema arraySchema when arraySchema.ItemSchema is RecordSchema itemRecordSchema:
                    return itemRecordSchema.GetFieldByAttributePath(string.Join(".", attributePaths.Skip(1)));
            }

            // A primitive field reached before the path ends is returned as-is; trailing segments
            // are ignored.
            return currentField;
        }

        public static bool IsJSonValid(this RecordSchema recordSchema, JObject jObject)
        {
            ArgCheck.ThrowIfNull(recordSchema, nameof(recordSchema));
            ArgCheck.ThrowIfNull(jObject, nameof(jObject));

            return ValidatorFactory.CreateValidator(recordSchema).IsValid(jObject);
        }
    }
}
