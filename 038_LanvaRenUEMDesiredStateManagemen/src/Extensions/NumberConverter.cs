using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions;

/// <summary>
/// <see cref="JsonConverterRead{T}"/> implementation for primitive numbers.
/// </summary>
/// <typeparam name="T">T.</typeparam>
public class NumberConverter<T> : JsonConverterRead<T>
{
    /// <summary>
    /// Write the number.
    /// </summary>
    /// <param name="writer">Json writer.</param>
    /// <param name="value">Number value.</param>
    /// <param name="options">Options.</param>
    public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
    {
        // Round-trips the value through its string form. A value whose text does not parse as a
        // double, such as a null Nullable<T> with an empty ToString, goes to the branch below.
        if (double.TryParse(value.ToString(), out var parsedValue))
        {
            writer.WriteNumberValue(parsedValue);
        }
        else if (this.IsTypeNullable())
        {
            writer.WriteNullValue();
        }
    }

    internal override T? Parse(string value)
    {
        // Nullable targets go through the TypeDescriptor converter with invariant culture.
        if (this.IsTypeNullable())
        {
            var converter = TypeDescriptor.GetConverter(typeof(T));
            return (T)converter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
        }

        // Non-nullable targets parse as decimal, then convert. "4.7" becomes 5 for int because the
        // decimal-to-int conversion rounds, and "300" for byte throws OverflowException. Text that
        // does not parse yields default, for example 0.
        if (decimal.TryParse(value, out var parsedValue))
        {
            return (T)Convert.ChangeType(parsedValue, typeof(T));
        }

        return default;
    }

    private bool IsTypeNullable()
    {
        return Nullable.GetUnderlyingType(typeof(T)) is not null;
    }
}
