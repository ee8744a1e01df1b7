/*
 * Defines two log retention choices: a default one and a long one.
 */
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Core;

namespace EvviNo.Hub.Logging
{
    public enum LogRetentionType
    {
        Default = 0,
        Long = 1
    }
}
