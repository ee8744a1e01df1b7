using LanvaRen.UEM.DeviceSampling.Models.V2;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V1
{
    /// <summary>
    /// Maps SampleCollection V1.K to SampleCollection V2.
    /// </summary>
    public class SampleCollectionV1ToV2Mapper
    {
        /// <summary>
        /// Gets the singleton instance of <see cref="SampleCollectionV1ToV2Mapper"/>
        /// </summary>
        public static SampleCollectionV1ToV2Mapper Instance { get; } = new SampleCollectionV1ToV2Mapper();

        /// <summary>
        /// The constructor is private so that all callers share the stateless Instance.
        /// </summary>
        private SampleCollectionV1ToV2Mapper()
        {
        }

        /// <summary>
        /// Maps V1.K payload to SampleCollection V2 model. Input payload can be any of the Android/iOS/Windows payload
        /// </summary>
        /// <param name="model"><see cref="JObject"/></param>
        /// <returns>Deserialized <see cref="SampleCollection"/></returns>
        public SampleCollection Map(JObject model)
        {
            // A null input gives null, not an empty collection.
            if (model == null) return null;

            var sampleCollection = model.ToObject<SampleCollection>();
            // Device and tenant identity in a V1 payload is repeated on every sample rather than
            // held at the top level. It is lifted from the first populated mapped array.
            foreach (var kvp in SampleCollection.SampleCollectionMapping)
            {
                // A sample type with no deserialized items is skipped, so identity is never read
                // from an array that produced no samples.
                if (!sampleCollection.Any(kvp.Key))
                {
                    continue;
                }
     
                // Only a non-empty JSON array under the mapped name is used. Missing or non-array
                // nodes fall through to the next mapping.
                if (model[kvp.Value.Name] is JArray {Count: > 0} arrayNode)
                {
                    // First() throws if the array holds no JSON objects (for example, only nulls
                    // or scalars).
                    var firstObjectNode = arrayNode.OfType<JObject>().First();
                    sampleCollection.EnrollmentUserUuid = firstObjectNode["EnrollmentUserUuid"]?.ToObject<Guid?>();
                    // A missing DeviceUuid or TenantUuid becomes Guid.Empty, while the other
                    // identifiers stay null.
                    sampleCollection.DeviceUuid = firstObjectNode["DeviceUuid"]?.ToObject<Guid?>() ?? Guid.Empty;
                    sampleCollection.DeviceType = firstObjectNode["DeviceType"]?.ToObject<string>();
                    sampleCollection.OrganizationGroupUuid = firstObjectNode["OrganizationGroupUuid"]?.ToObject<Guid?>();
                    sampleCollection.ReportedUdid = firstObjectNode["ReportedUdid"]?.ToObject<string?>();
                    sampleCollection.TenantUuid = firstObjectNode["TenantUuid"]?.ToObject<Guid?>() ?? Guid.Empty;
                    // Identity comes from the first matching mapping in SampleCollectionMapping
                    // order; later arrays are never consulted.
                    break;
                }
            }

            return sampleCollection;
        }

        /// <summary>
        /// Maps V1.K payload to SampleCollection V2 model. Input payload can be any of the Android/iOS/Windows payload
        /// </summary>
        /// <param name="model"><see cref="JsonDocument"/></param>
        /// <returns>Deserialized <see cref="SampleCollection"/></returns>
        public SampleCollection Map(JsonDocument model)
        {
            if (model == null) return null;
            // The result is null for a JSON literal null, and the following loop would then fail.
            var sampleCollection = JsonSerializer.Deserialize<SampleCollection>(model);
            foreach (var kvp in SampleCollection.SampleCollectionMapping)
            {
                if (!sampleCollection.Any(kvp.Key)) continue;
                // Same selection rule as the JObject overload: only a non-empty array under the
                // mapped name is used.
                if (model.RootElement.TryGetProperty(kvp.Value.Name, out var arrayNode) &&
                    arrayNode.ValueKind == JsonValueKind.Array && arrayNode.GetArrayLength() > 0)
                {
                    var firstObjectNode = arrayNode.EnumerateArray().OfType<JsonElement>().First();
                    // Unlike the JObject overload, GetProperty throws KeyNotFoundException when a
                    // field is absent. GetGuid and GetString throw on null or wrongly typed
                    // values, so every identity field other than the enrollment user and organization
                    // group ids must be present and well formed.
                    sampleCollection.EnrollmentUserUuid =
                        firstObjectNode.TryGetProperty("EnrollmentUserUuid", out var enrollmentUserNode) &&
                        enrollmentUserNode.ValueKind != JsonValueKind.Null
                            ? enrollmentUserNode.GetGuid()
                            : null;
                    sampleCollection.DeviceUuid = firstObjectNode.GetProperty("DeviceUuid").GetGuid();
                    sampleCollection.DeviceType = firstObjectNode.GetProperty("DeviceType").GetString();
                    sampleCollection.OrganizationGroupUuid =
                        firstObjectNode.TryGetProperty("OrganizationGroupUuid", out var organizationGroupNode) &&
                        organizationGroupNode.ValueKind != JsonValueKind.Null
                            ? organizationGroupNode.GetGuid()
                            : null;
                    sampleCollection.ReportedUdid = firstObjectNode.GetProperty("ReportedUdid").GetString();
                    sampleCollection.TenantUuid = firstObjectNode.GetProperty("TenantUuid").GetGuid();
                    // Stops at the first usable array, as the JObject overload does.
                    break;
                }
            }

            return sampleCollection;
        }
    }
}
