/*
 * A runnable module: identity from IModuleInfo plus an asynchronous execution returning a result.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.Abstractions
{
  public interface IModule : IModuleInfo
  {
    Task<ModuleExecutionResult> ExecuteAsync(IModuleArgs moduleArgs, CancellationToken cancellationToken);
  }
}
