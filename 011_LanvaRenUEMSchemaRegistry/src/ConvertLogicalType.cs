using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Net;
using System.Net.Sockets;

#nullable enable

namespace LanvaRen.UEM.SchemaRegistry;

[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
public static class ConvertLogicalType
{
    internal static int? FromSerializedIntBoolean(bool? value)
    {
        return ConvertFromStruct<bool, int?>(value, static v => v ? 1 : 0);
    }

    internal static IPAddress? FromSerializedIpAddressV4(string? value)
    {
        return ConvertFromClass(value, static v =>
        {
            var address = IPAddress.Parse(v);
            if (address.AddressFamily != AddressFamily.InterNetwork)
            {
                throw new FormatException($"Expected an IPv4 address but got '{v}'.");
            }

            return address;
        });
    }

    internal static IPAddress? FromSerializedIpAddressV6(string? value)
    {
        return ConvertFromClass(value, static v =>
        {
            var address = IPAddress.Parse(v);
            if (address.AddressFamily != AddressFamily.InterNetworkV6)
            {
                throw new FormatException($"Expected an IPv6 address but got '{v}'.");
            }

            return address;
        });
    }

    internal static DateTimeOffset? FromSerializedIso8601Utc(string? value)
    {
        return ConvertFromClass<string, DateTimeOffset?>(value, static v =>
        {
            return DateTimeOffset.Parse(v, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        });
    }

    internal static DateTimeOffset? FromSerializedIso8601DateOnly(string? value)
    {
        return ConvertFromClass<string, DateTimeOffset?>(value, static v =>
        {
            return DateTimeOffset.Parse(v, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        });
    }

    internal static DateTimeOffset? FromSerializedUnixEpochMs(long? value)
    {
        return ConvertFromStruct<long, DateTimeOffset?>(value, static v =>
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(v);
        });
    }

    internal static Guid? FromSerializedUuid(this string? value)
    {
        return ConvertFromClass<string, Guid?>(value, static v =>
        {
            return Guid.Parse(v);
        });
    }

    internal static Version? FromSerializedVersion(this string? value)
    {
        return ConvertFromClass(value, Version.Parse);
    }

    internal static bool? ToSerializedIntBoolean(int? value)
    {
        return ConvertFromStruct<int, bool?>(value, static v => v == 1);
    }

    internal static string? ToSerializedIpAddressV4(IPAddress? value)
    {
        if (value != null && value.AddressFamily != AddressFamily.InterNetwork)
        {
            throw new ArgumentException("Expected an IPv4 address.", nameof(value));
        }

        return ConvertFromClass(value, static v => v.ToString());
    }

    internal static string? ToSerializedIpAddressV6(IPAddress? value)
    {
        if (value != null && value.AddressFamily != AddressFamily.InterNetworkV6)
        {
            throw new ArgumentException("Expected an IPv6 address.", nameof(value));
        }

        return ConvertFromClass(value, static v => v.ToString());
    }

    internal static string? ToSerializedIso8601Utc(DateTimeOffset? value)
    {
        return ConvertFromStruct<DateTimeOffset, string?>(value, static v => v.UtcDateTime.ToString("O"));
    }

    internal static string? ToSerializedIso8601DateOnly(DateTimeOffset? value)
    {
        return ConvertFromStruct<DateTimeOffset, string?>(value, static v => v.UtcDateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
    }

    internal static long? ToSerializedUnixEpochMs(DateTimeOffset? value)
    {
        return ConvertFromStruct<DateTimeOffset, long?>(value, static v => v.ToUnixTimeMilliseconds());
    }

    internal static string? ToSerializedUuid(this Guid? value)
    {
        return ConvertFromStruct<Guid, string?>(value, static v => v.ToString("D"));
    }

    internal static string? ToSerializedVersion(this Version? value)
    {
        return ConvertFromClass<Version, string?>(value, static v => v.ToString());
    }

    private static TTo? ConvertFromStruct<TFrom, TTo>(TFrom? value, Func<TFrom, TTo?> convert)
        where TFrom : struct
    {
        return value.HasValue ? convert(value.Value) : default;
    }

    private static TTo? ConvertFromClass<TFrom, TTo>(TFrom? value, Func<TFrom, TTo?> convert)
        where TFrom : class
    {
        return value != null ? convert(value) : default;
    }
}
