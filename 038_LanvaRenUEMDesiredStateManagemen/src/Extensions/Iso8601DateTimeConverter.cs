using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions;

/// <summary>
/// Iso 8601 systemtextjson datetime converter.
/// </summary>
public sealed class Iso8601DateTimeConverter : JsonConverter<DateTime>
{
    // List of supported date formats for deserialization
    private readonly string[] dateFormats = new string[]
    {
            "O", // ISO 8601 format preferred
            "ddd, dd MMM yyyy HH:mm:ss 'GMT'", // Common date converter format in JavaScript used in Android manifest source
            "MM/dd/yyyy HH:mm:ss", // common format using US locale
            "yyyy-MM-dd HH:mm:ss" // source v1 format for db purpose, needed only for db.
    };

    /// <summary>
    /// Read date time.
    /// </summary>
    /// <param name="reader">reader.</param>
    /// <param name="typeToConvert">type.</param>
    /// <param name="options">option.</param>
    /// <returns>Datetime.</returns>
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // read null or empty string value and return null/default
        if (reader.TokenType == JsonTokenType.Null)
        {
            return default;
        }

        if (reader.TokenType == JsonTokenType.String && DateTime.TryParseExact(reader.GetString(), this.dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var parsedDate))
        {
            return (parsedDate.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(parsedDate, DateTimeKind.Utc) : parsedDate).ToUniversalTime();
        }
        else
        {
            // unsupported date format, fallback to default deserialization
            return reader.GetDateTime();
        }
    }

    /// <summary>
    /// Write datetime in iso 8601 format.
    /// </summary>
    /// <param name="writer">writer.</param>
    /// <param name="value">value.</param>
    /// <param name="options">option.</param>
    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
    {
        var utcValue = value.ToUniversalTime();
        writer.WriteStringValue(utcValue.ToString("O"));
    }
}
