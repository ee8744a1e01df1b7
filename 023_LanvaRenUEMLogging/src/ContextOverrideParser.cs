/*
 * Converts context overrides to and from a text form of key=value pairs separated by semicolons,
 * with the version carried as a pair keyed version. Join writes the version pair first and then
 * the given pairs, without escaping. Split reads them back and treats a version pair as both the
 * version and an ordinary data pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LanvaRen.UEM.Logging;

internal static class ContextOverrideParser
{
    private const StringSplitOptions DefaultStringSplitOptions = StringSplitOptions.RemoveEmptyEntries;
    private const string VersionKey = "version";
    private const char SegmentDelimiter = ';';
    private const char PairDelimiter = '=';

    /// <summary>
    /// Keys and values are written exactly as given, so one containing ; or = will not split back
    /// into the same pairs. Version 1.0 with the single pair verbose=true gives
    /// version=1.0;verbose=true.
    /// </summary>
    internal static string Join(string version, IReadOnlyList<KeyValuePair<string, string>> data)
    {
        if (string.IsNullOrEmpty(version))
        {
            throw new ArgumentException("Invalid log context override version");
        }

        var stringBuilder = new StringBuilder()
            .Append(VersionKey)
            .Append(PairDelimiter)
            .Append(version);

        foreach (var contextOverride in data)
        {
            stringBuilder = stringBuilder.Append(SegmentDelimiter).Append(contextOverride.Key).Append(PairDelimiter).Append(contextOverride.Value);
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Empty segments are skipped and surrounding spaces trimmed, so " version=1.0 ;; verbose=true"
    /// gives version 1.0 and two data pairs, the version pair included. A missing version yields an
    /// empty string, and a repeated one keeps its last value.
    /// </summary>
    internal static (string version, IReadOnlyList<KeyValuePair<string, string>> data) Split(string contextOverrideString)
    {
        if (string.IsNullOrEmpty(contextOverrideString))
        {
            return (string.Empty, Array.Empty<KeyValuePair<string, string>>());
        }

        var version = string.Empty;
        var data = new List<KeyValuePair<string, string>>();
        var pairs = contextOverrideString.Split(new[] { SegmentDelimiter }, DefaultStringSplitOptions);

        foreach (var pair in pairs)
        {
            var parsed = pair.Trim()
                .Split(new[] { PairDelimiter }, DefaultStringSplitOptions);

            // Each segment must split into exactly two non-empty parts, so a=, =b and a=b=c all
            // throw.
            if (parsed.Length != 2)
            {
                throw new ArgumentException($"Invalid log context override: {pair}", nameof(contextOverrideString));
            }

            var parsedKey = parsed[0].Trim();
            var parsedValue = parsed[1].Trim();

            if (parsedKey == VersionKey)
            {
                version = parsedValue;
            }

            data.Add(new KeyValuePair<string, string>(parsedKey, parsedValue));
        }

        return (version, data);
    }
}
