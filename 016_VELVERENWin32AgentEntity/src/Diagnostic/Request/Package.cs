/*
 * Named group of package items; the list starts empty, never null.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Request
{
    public sealed class Package
    {
        public string Name { get; set; }
        public List<PackageItem> PackageItems { get; set; } = new List<PackageItem>();
    }
}
