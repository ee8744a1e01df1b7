/*
 * Converts Newtonsoft JSON tokens into the scalar and array types the rules engine compares, with
 * one method per type and each one delegating to ToObject. The null-conditional call makes every
 * method return null when it is given a null token.
 */
using Newtonsoft.Json.Linq;
using System;

using LanvaRen.UEM.Primitives;

namespace LanvaRen.UEM.RulesEngine.ExpressionTrees
{
    public class JTokenDeserializer : IDeserializer<JToken>
    {
        /// <summary>
        /// This is the single shared instance, and the private constructor keeps outside code from
        /// creating others.
        /// </summary>
        public static IDeserializer<JToken> Instance { get; } = new JTokenDeserializer();

        private JTokenDeserializer()
        {
        }

        public string? ToString(JToken a) => a?.ToObject<string>();

        public string?[]? ToStringArray(JToken a) => a?.ToObject<string?[]>();

        public double? ToDouble(JToken a) => a?.ToObject<double?>();

        public double?[]? ToDoubleArray(JToken a) => a?.ToObject<double?[]>();

        public DateTimeOffset? ToDateTimeOffset(JToken a) => a?.ToObject<DateTimeOffset?>();

        public DateTimeOffset?[]? ToDateTimeOffsetArray(JToken a) => a?.ToObject<DateTimeOffset?[]>();

        public Guid? ToGuid(JToken a) => a?.ToObject<Guid?>();

        public Guid?[]? ToGuidArray(JToken a) => a?.ToObject<Guid?[]>();

        /// <summary>
        /// No custom converters are passed here, so ToObject converts UemVersion and IpV4 with its
        /// default serializer settings.
        /// </summary>
        public UemVersion? ToUemVersion(JToken a) => a?.ToObject<UemVersion?>();

        public UemVersion?[]? ToUemVersionArray(JToken a) => a?.ToObject<UemVersion?[]>();

        public IpV4? ToIpV4(JToken a) => a?.ToObject<IpV4?>();

        public IpV4?[]? ToIpV4Array(JToken a) => a?.ToObject<IpV4?[]>();

        public bool? ToBool(JToken a) => a?.ToObject<bool?>();

        public bool?[]? ToBoolArray(JToken a) => a?.ToObject<bool?[]>();
    }
}
