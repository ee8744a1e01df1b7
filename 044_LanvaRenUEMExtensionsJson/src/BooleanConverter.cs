/*
 * Reads and writes T as a JSON boolean. Reading goes through the base class, which hands Parse the
 * token's text. Writing turns the value's ToString text into a JSON true or false.
 */
using System;
using System.Text.Json;

namespace LanvaRen.UEM.Extensions.Json
{
    public sealed class BooleanConverter<T> : JsonConverterReadBase<T>
    {
        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            // Boolean.TryParse ignores case, so a value whose text is "False" or "false" writes
            // false.
            if (Boolean.TryParse(value?.ToString(), out var booleanValue))
            {
                writer.WriteBooleanValue(booleanValue);
            }
            else if (TypeExtensions.IsTypeNullable(typeof(T)))
            {
                writer.WriteNullValue();
            }
        }

        internal override T Parse(string value)
        {
            if (TypeExtensions.IsTypeNullable(typeof(T)))
            {
                // For Nullable<T>, empty text or the literal null from a null token yields null.
                // Any other text goes to the TypeDescriptor converter for T.
                if (String.IsNullOrEmpty(value) || value == "null")
                    return default;
                return (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(value);
            }

            // Matching ignores case, so "TRUE" gives true. Null text and any other word throw
            // ArgumentException.
            switch (value?.ToLowerInvariant())
            {
                case "true":
                    return (T)Convert.ChangeType(true, typeof(T));

                case "false":
                    return (T)Convert.ChangeType(false, typeof(T));

                default:
                    throw new ArgumentException("Unsupported value: " + value, nameof(value));
            }
        }
    }
}
