/*
 * Holds an identifier and a name for a source, both as plain strings.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides
{
    [ExcludeFromCodeCoverage]
    public class SourceInfo
    {
        public string Identifier { get; set; }
        public string Name { get; set; }
    }
}
