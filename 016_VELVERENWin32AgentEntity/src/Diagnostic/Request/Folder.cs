/*
 * Selects a folder to collect, with a file filter, a log level and a flag marking user paths.
 */
using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;

namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Request
{
    public sealed class Folder
    {
        public string Path { get; set; }
        public string FileFilter { get; set; }
        public LogLevel LogLevel { get; set; }
        public bool IsUserPath { get; set; }
    }
}
