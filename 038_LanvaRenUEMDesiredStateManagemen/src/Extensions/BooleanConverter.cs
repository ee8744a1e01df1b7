/*
 * JSON converter for boolean-like values of type T that supplies the Parse and Write overrides for
 * JsonConverterRead<T>. Write emits a JSON boolean when the value's string form parses as a bool.
 * Otherwise it writes null for a nullable T, and writes nothing for any other T.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    using System;
    using System.ComponentModel;
    using System.Text.Json;
    using System.Text.Json.Serialization;

    public class BooleanConverter<T> : JsonConverterRead<T>
    {
        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            bool parsedResult;

            if (Boolean.TryParse(value.ToString(), out parsedResult))
            {
                writer.WriteBooleanValue(parsedResult);
            }
            else if (this.IsTypeNullable())
            {
                writer.WriteNullValue();
            }
        }

        internal override T Parse(string value)
        {
            if (this.IsTypeNullable())
            {
                // A nullable T goes through its TypeDescriptor converter rather than
                // Boolean.TryParse, so the fallback to default below does not apply.
                return (T)(TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(value));
            }

            bool parsedResult;

            if (Boolean.TryParse(value, out parsedResult))
            {
                return (T)Convert.ChangeType(parsedResult, typeof(T));
            }

            // Text that does not parse yields default(T), for example false when T is bool.
            return default(T);
        }

        private bool IsTypeNullable()
        {
            return Nullable.GetUnderlyingType(typeof(T)) != null;
        }
    }
}
