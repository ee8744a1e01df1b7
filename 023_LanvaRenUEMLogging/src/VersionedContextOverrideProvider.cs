/*
 * A singleton provider that builds context overrides according to a version tag. Only strings
 * tagged "1.0" parse into ContextOverrideV1, and any other tag yields the shared no-op override.
 * The current override is read from TargetedLoggingExtensions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.Logging;

internal sealed class VersionedContextOverrideProvider : IContextOverrideProvider
{
    public static VersionedContextOverrideProvider Instance { get; } = new();

    private VersionedContextOverrideProvider()
    {
    }

    IContextOverride IContextOverrideProvider.CreateEnabled()
    {
        // The delegate joins the override's data with the "1.0" tag through
        // ContextOverrideParser.Join.
        return ContextOverrideV1.Create(true, d => ContextOverrideParser.Join("1.0", d));
    }

    IContextOverride IContextOverrideProvider.GetCurrent()
    {
        return TargetedLoggingExtensions.GetCurrent();
    }

    IContextOverride IContextOverrideProvider.Parse(string contextOverrideString)
    {
        (var version, IReadOnlyList<KeyValuePair<string, string>> properties) = ContextOverrideParser.Split(contextOverrideString);

        // This is an exact string match, so for example "1.1" falls through to
        // NoOpContextOverride.
        if (version == "1.0")
        {
            return ContextOverrideV1.Create(properties, d => ContextOverrideParser.Join(version, d));
        }

        return NoOpContextOverride.Instance;
    }
}
