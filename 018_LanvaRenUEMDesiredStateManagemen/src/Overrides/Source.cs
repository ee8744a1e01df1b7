/*
 * Pairs a source type string with the identifier and name of that source.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides
{
    [ExcludeFromCodeCoverage]
    public class Source
    {
        public string Type { get; set; }
        public SourceInfo SourceInfo { get; set; }
    }
}
