/*
 * Outcome of one module run: a success flag, the delay until the next run and optional details.
 */
using System;

namespace Intel.Ccs.Client.Abstractions
{
  public class ModuleExecutionResult
  {
    /// <summary>
    /// Neither constructor sets this, so it keeps its default value unless a derived class assigns
    /// it.
    /// </summary>
    public Guid ModuleId { get; protected set; }
    public bool Success { get; }
    public TimeSpan NextExecution { get; }
    public string ResultDetails { get; }

    /// <summary>
    /// ResultDetails stays null with this overload.
    /// </summary>
    public ModuleExecutionResult(bool success, TimeSpan nextExecution)
    {
      Success = success;
      NextExecution = nextExecution;
    }

    public ModuleExecutionResult(bool success, string resultDetails, TimeSpan nextExecution) :
      this(success, nextExecution)
    {
      ResultDetails = resultDetails;
    }
  }
}
