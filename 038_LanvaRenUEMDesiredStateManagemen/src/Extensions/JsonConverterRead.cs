using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions;

/// <summary>
/// JsonConverter extensions which provides read.
/// </summary>
/// <typeparam name="T">Type to convert.</typeparam>
public abstract class JsonConverterRead<T> : JsonConverter<T>
{
    /// <summary>
    /// Gets a value indicating whether handle null.
    /// </summary>
    public override bool HandleNull => true;

    /// <summary>
    /// Read.
    /// </summary>
    /// <param name="reader">reader.</param>
    /// <param name="typeToConvert">typeToConvert.</param>
    /// <param name="options">options.</param>
    /// <returns>The result is nullable value.</returns>
    public override T? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (JsonDocument.TryParseValue(ref reader, out var jsonElement))
        {
            using var document = jsonElement;
            var value = string.Empty;
            if (reader.TokenType == JsonTokenType.String)
            {
                value = jsonElement.RootElement.GetString();
            }
            else
            {
                value = jsonElement.RootElement.GetRawText();
            }

            return this.Parse(value);
        }

        return default;
    }

    internal abstract T? Parse(string? value);
}
