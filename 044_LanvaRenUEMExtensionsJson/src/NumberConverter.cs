/*
 * Reads T from any JSON token's text through the base class, and writes T as a JSON number by way
 * of double.
 */
using System;
using System.Globalization;
using System.Text.Json;

namespace LanvaRen.UEM.Extensions.Json
{
    public sealed class NumberConverter<T> : JsonConverterReadBase<T>
    {
        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            // The value goes through its ToString text and back to double. A null value fails the
            // parse, and null is written only when T is Nullable<T>.
            if (double.TryParse(value?.ToString(), out var doubleValue))
            {
                writer.WriteNumberValue(doubleValue);
            }
            else if (TypeExtensions.IsTypeNullable(typeof(T)))
            {
                writer.WriteNullValue();
            }
        }

        internal override T Parse(string value)
        {
            // Whitespace, empty text and the null token all give default, so a null token reads as
            // 0 for a plain numeric T.
            if (string.IsNullOrWhiteSpace(value) || value == "null")
            {
                return default;
            }

            if (TypeExtensions.IsTypeNullable(typeof(T)))
            {
                // Nullable<T> goes through its TypeDescriptor converter with the invariant
                // culture, so "1.5" reads the same on any machine.
                return (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(null, CultureInfo.InvariantCulture, value);
            }

            // Decimal is tried first to keep exact digits. Convert.ChangeType then narrows with
            // half-to-even rounding, so "1.5" and "2.5" both give int 2.
            if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var number))
            {
                return (T)Convert.ChangeType(number, typeof(T));
            }

            // Text too large for decimal, such as 1e300, is retried as double, but only when T is
            // double or float.
            if ((typeof(T) == typeof(double) || typeof(T) == typeof(float))
                && double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var doubleNumber))
            {
                return (T)Convert.ChangeType(doubleNumber, typeof(T), CultureInfo.InvariantCulture);
            }

            throw new ArgumentException("Unsupported value: " + value, nameof(value));
        }
    }
}
