/*
 * Diagnostics request of packages to collect plus log settings, both created non-null at
 * construction.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Request
{
    public sealed class DiagnosticsOption
    {
        public List<Package> Packages { get; set; } = new List<Package>();
        public LogRequest LogRequest { get; set; } = new LogRequest();
    }
}
