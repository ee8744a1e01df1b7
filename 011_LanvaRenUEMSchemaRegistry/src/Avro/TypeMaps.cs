/*
 * Static lookup tables used by the validators. They map Avro type names to expected JSON token
 * types, UEM logical types to the CLR types a value must parse as, and the two IP address logical
 * types to extra string checks, which run through PassesLogicalTypeValidator. NONE has no CLR
 * entry, so any lookup for it fails.
 */
#region

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Avro;
using Newtonsoft.Json.Linq;
using static Newtonsoft.Json.Linq.JTokenType;

#endregion

namespace LanvaRen.UEM.SchemaRegistry.Avro
{
    internal static class TypeMaps
    {
        internal static bool PassesLogicalTypeValidator(this UemLogicalType uemLogicalType, string value)
        {
            // A logical type with no entry here, such as UUID, returns true. Only IP_ADDRESS_V4
            // and IP_ADDRESS_V6 get an extra check.
            return !UemLogicalTypeValidatorMap.TryGetValue(uemLogicalType, out var validatorFunc)
                   || validatorFunc(value);
        }

        /// <summary>
        /// The validator constructors read this map with the indexer, so a schema name missing here
        /// throws KeyNotFoundException. The "union" entry maps to Undefined, which is not a real
        /// token type.
        /// </summary>
        internal static readonly IReadOnlyDictionary<string, JTokenType> AvroToJsonTypeMap = new Dictionary<string, JTokenType>
        {
            ["null"] = Null,
            ["boolean"] = JTokenType.Boolean,
            ["int"] = Integer,
            ["long"] = Integer,
            ["float"] = Float,
            ["double"] = Float,
            ["bytes"] = JTokenType.Bytes,
            ["string"] = JTokenType.String,
            ["record"] = JTokenType.Object,
            ["enum"] = JTokenType.String, // String/Enum tokens, String/Enum primitives.
            ["array"] = JTokenType.Array,
            ["map"] = JTokenType.Object,
            ["union"] = Undefined
        };

        /// <summary>
        /// Represents a mapping between UEM Logical Types and their corresponding CLR type
        /// </summary>
        internal static readonly IReadOnlyDictionary<UemLogicalType, Type> UemLogicalToTypeMap =
            new Dictionary<UemLogicalType, Type>
            {
                [UemLogicalType.ISO_8601_UTC] = typeof(DateTimeOffset),
                [UemLogicalType.UNIX_EPOCH_MS] = typeof(long),
                [UemLogicalType.VERSION] = typeof(Version),
                [UemLogicalType.UUID] = typeof(Guid),
                [UemLogicalType.IP_ADDRESS_V4] = typeof(IPAddress),
                [UemLogicalType.IP_ADDRESS_V6] = typeof(IPAddress),
                [UemLogicalType.INT_BOOLEAN] = typeof(bool),
                [UemLogicalType.ISO_8601_DATE_ONLY] = typeof(DateTimeOffset)
            };

        /// <summary>
        /// Each entry parses with IPAddress.TryParse and then requires the matching address family,
        /// so an IPv6 literal fails IP_ADDRESS_V4 even though it parses.
        /// </summary>
        private static readonly IReadOnlyDictionary<UemLogicalType, Func<string, bool>> UemLogicalTypeValidatorMap =
            new Dictionary<UemLogicalType, Func<string, bool>>
            {
                [UemLogicalType.IP_ADDRESS_V4] = static value => IPAddress.TryParse(value, out var result) && result.AddressFamily == AddressFamily.InterNetwork,
                [UemLogicalType.IP_ADDRESS_V6] = static value => IPAddress.TryParse(value, out var result) && result.AddressFamily == AddressFamily.InterNetworkV6
            };
    }
}
