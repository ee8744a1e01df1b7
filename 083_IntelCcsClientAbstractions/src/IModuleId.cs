/*
 * Identifies a module by a Guid; base of IModuleInfo and IModule.
 */
using System;

namespace Intel.Ccs.Client.Abstractions
{
  public interface IModuleId
  {
    Guid Id { get; }
  }
}
