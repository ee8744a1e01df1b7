/*
 * Logging contract taking a severity, a message and an optional timestamp or exception;
 * CallerMemberName fills source with the calling member's name unless given.
 */
using System;
using System.Runtime.CompilerServices;

namespace Intel.Ccs.Client.Abstractions
{
  public interface ILogger
  {
    void LogMessage(LogLevel severity, string message, DateTime timestamp, [CallerMemberName] string source = null);
    void LogMessage(LogLevel severity, string message, [CallerMemberName] string source = null);
    void LogException(string message, Exception ex, [CallerMemberName] string source = null);
  }
}
