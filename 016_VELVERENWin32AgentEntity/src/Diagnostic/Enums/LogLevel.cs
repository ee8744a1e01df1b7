/*
 * Log severity rising from Verbose, 0, to Error, 4, with lower-case Description text; BASIC, 5,
 * has none, and Info is an alias of Information.
 */
using System.ComponentModel;

namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Enums
{
    public enum LogLevel
    {
        [Description("verbose")]
        Verbose = 0,
        [Description("debug")]
        Debug = 1,
        [Description("information")]
        Information = 2,
        [Description("warning")]
        Warning = 3,
        [Description("error")]
        Error = 4,
        BASIC = 5,
        // Names the callers use for the members above.
        [Description("information")]
        Info = Information,
    }
}
