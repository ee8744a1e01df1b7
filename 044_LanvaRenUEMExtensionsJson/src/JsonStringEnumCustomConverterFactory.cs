/*
 * Hands each enum type to a JsonStringEnumMemberConverter closed over that enum, passing on the
 * naming policy given at construction.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.Extensions.Json
{
    public sealed class JsonStringEnumCustomConverterFactory : JsonConverterFactory
    {
        /// <summary>
        /// Shared by every converter this factory creates. When null, names stay as declared unless
        /// an EnumMember attribute sets them.
        /// </summary>
        private readonly System.Text.Json.JsonNamingPolicy? jsonNamingPolicy;

        public JsonStringEnumCustomConverterFactory(System.Text.Json.JsonNamingPolicy? namingPolicy = null)
        {
            this.jsonNamingPolicy = namingPolicy;
        }

        public override bool CanConvert(Type typeToConvert)
        {
            // Nullable<TEnum> is not itself an enum, so CanConvert is false for it.
            return typeToConvert.IsEnum;
        }

        public override JsonConverter CreateConverter(
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            // The one-element argument array selects the converter's single-parameter constructor,
            // even when the policy is null.
            var converter = Activator.CreateInstance(
                type: typeof(JsonStringEnumMemberConverter<>).MakeGenericType(typeToConvert),
                args: new object?[] { this.jsonNamingPolicy })!;

            return (JsonConverter)converter;
        }
    }
}
