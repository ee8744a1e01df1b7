/*
 * A version 1.0 context override that holds a single verbose flag, which enables verbose logging
 * only for categories starting with LanvaRen. The Create overloads read the flag from parsed pairs
 * and build the stored string through a formatter the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.Logging;

internal sealed class ContextOverrideV1 : IContextOverride
{
    internal const string Version = "1.0";
    private const string VerboseKey = "verbose";

    private readonly bool isVerbose;
    private readonly string contextOverrideString;

    private ContextOverrideV1(bool isVerbose, string contextOverrideString)
    {
        this.isVerbose = isVerbose;
        this.contextOverrideString = contextOverrideString;
    }

    public bool IsVerboseEnabled(string category)
    {
        return category.StartsWith("LanvaRen.", StringComparison.Ordinal) && isVerbose;
    }

    public override string ToString()
    {
        return contextOverrideString;
    }

    internal static ContextOverrideV1 Create(IReadOnlyList<KeyValuePair<string, string>> data, Func<IReadOnlyList<KeyValuePair<string, string>>, string> toString)
    {
        // A missing verbose pair gives a null value, which is replaced by False. TryParse ignores
        // case, so TRUE enables verbose logging and any unparsable text disables it. More than one
        // verbose pair makes SingleOrDefault throw.
        return Create(bool.TryParse(data.SingleOrDefault(p => p.Key == VerboseKey).Value ?? bool.FalseString, out var isVerbose) && isVerbose, toString);
    }

    internal static ContextOverrideV1 Create(bool isVerbose, Func<IReadOnlyList<KeyValuePair<string, string>>, string> toString)
    {
        // Only the lowercased verbose pair is passed to the formatter, so no other input pair
        // survives into ToString.
        var contextOverrideString = toString(new[] { new KeyValuePair<string, string>(VerboseKey, isVerbose.ToString().ToLowerInvariant()) });

        return new ContextOverrideV1(isVerbose, contextOverrideString);
    }
}
