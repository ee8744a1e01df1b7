/*
 * Severity values rising from Trace (0) to Critical (5), with None (6) last.
 */
namespace Intel.Ccs.Client.Abstractions
{
  public enum LogLevel
  {
    Trace = 0,
    Debug = 1,
    Information = 2,
    Warning = 3,
    Error = 4,
    Critical = 5,
    None = 6,
  }
}
