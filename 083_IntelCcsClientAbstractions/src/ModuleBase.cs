/*
 * Abstract base for modules that bundles the four shared services (HTTP, storage, logging and
 * settings) and leaves Id, Name and ExecuteAsync to subclasses. The constructor requires every
 * dependency, so a constructed instance always holds non-null services.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.Abstractions
{
  public abstract class ModuleBase : IModule
  {
    public abstract Guid Id { get; }
    public abstract string Name { get; }
    public IService Service { get; }
    public IStorage Storage { get; }
    public ILogger Logger { get; }
    public ISettingsProvider SettingsProvider { get; }

    /// <summary>
    /// Throws ArgumentNullException naming the first null argument, checked in parameter order.
    /// </summary>
    protected ModuleBase(IService service, IStorage storage, ILogger logger, ISettingsProvider settingsProvider)
    {
      Service = service ?? throw new ArgumentNullException(nameof(service));
      Storage = storage ?? throw new ArgumentNullException(nameof(storage));
      Logger = logger ?? throw new ArgumentNullException(nameof(logger));
      SettingsProvider = settingsProvider ?? throw new ArgumentNullException(nameof(settingsProvider));
    }

    public abstract Task<ModuleExecutionResult> ExecuteAsync(IModuleArgs moduleArgs, CancellationToken cancellationToken);
  }
}
