/*
 * Produces a lowercase hex SHA-256 fingerprint of a HashContext from its customer UUID, resource
 * type, device type and identifier metadata. Each value is converted with Convert.ToString,
 * lowercased, UTF-8 encoded and appended to the hash in order with no separator, so the result
 * ignores case. The 32-byte digest becomes 64 hex characters.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LanvaRen.UEM.DesiredStateManagement.Commons;
using LanvaRen.UEM.DesiredStateManagement.Exception;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public static class ComputeUtility
    {
        public static string Hash(this HashContext hashContext)
        {
            // Metadata pairs are flattened to "key:value" entries joined by commas in enumeration
            // order, so the same pairs enumerated in a different order give a different hash.
            return Hash(
                hashContext.CustomerUuid,
                hashContext.ResourceType,
                hashContext.DeviceType,
                string.Join(",", hashContext.ResourceIdentifierMetadata.Select(kvp => kvp.Key + ":" + kvp.Value))
            );
        }

        private static string Hash(params object[] valuesForCompute)
        {
            // Any value whose runtime type is generic, such as a list, is rejected with a
            // DsmException before hashing; null values pass this check.
            if (ContainsGenericType(valuesForCompute))
            {
                throw new DsmException("Generic type detected in values collection for hash computation.");
            }

            var hashBuilder = new StringBuilder();
            using (var incrementalHash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256))
            {
                foreach (var value in valuesForCompute.Select(System.Convert.ToString)
                    .Select(x => x.ToLowerInvariant())
                    .Select(Encoding.UTF8.GetBytes))
                {
                    incrementalHash.AppendData(value);
                }

                foreach (var hash in incrementalHash.GetHashAndReset())
                {
                    hashBuilder.Append(hash.ToString("x2"));
                }
            }

            return hashBuilder.ToString();
        }

        private static bool ContainsGenericType(object[] objects)
        {
            return objects.Any(obj => obj != null && obj.GetType().IsGenericType);
        }
    }
}
