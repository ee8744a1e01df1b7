/*
 * Exposes only a file's full path and its name, so callers can list files without touching
 * FileInfo directly.
 */
using System.Diagnostics.CodeAnalysis;

namespace Intel.Ccs.Client.Wrappers
{
    /// <summary>
    /// Provides safe interface for FileInfo.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "Private/public ordering")]
    internal interface IFileInfoWrapper
    {
        string FullName { get; }

        string Name { get; }
    }
}
