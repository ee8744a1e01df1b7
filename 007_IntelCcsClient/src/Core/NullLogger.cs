/*
 * A logger whose methods discard every call, for use where an ILogger is required but no output is
 * wanted. The CallerMemberName attributes only fill in a source that is then ignored.
 */
using System;
using System.Runtime.CompilerServices;
using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Client.Core
{
    internal class NullLogger : ILogger
    {
        /// <inheritdoc />
        public void LogMessage(LogLevel severity, string message, DateTime timestamp,
            [CallerMemberName] string source = null)
        {
        }

        /// <inheritdoc />
        public void LogMessage(LogLevel severity, string message, [CallerMemberName] string source = null)
        {
        }

        /// <inheritdoc />
        public void LogException(string message, Exception ex, [CallerMemberName] string source = null)
        {
        }
    }
}
