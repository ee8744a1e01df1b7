using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Holds auto and on-demand desired resources in two lists, each starting empty so callers can
    /// add without null checks.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DesiredResources
    {
        public List<DesiredResource> AutoResources { get; set; } = new();

        public List<DesiredResource> OnDemandResources { get; set; } = new();
    }
}
