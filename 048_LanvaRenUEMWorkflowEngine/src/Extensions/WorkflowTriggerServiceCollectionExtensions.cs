/*
 * Registers the trigger dispatch services with TryAdd, so any earlier registration of the same
 * service type wins and a second call adds nothing. The execution gate is built by a factory that
 * runs StatusCheck and then VersionCheck. The status repository and logger are resolved with
 * GetService and may be absent.
 */
using LanvaRen.UEM.WorkflowEngine.ExecutionChecks;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace LanvaRen.UEM.WorkflowEngine.Extensions;

/// <summary>
/// Registers the trigger dispatch signal coordinator and workflow-owned external trigger flow.
/// </summary>
public static class WorkflowTriggerServiceCollectionExtensions
{
    /// <summary>
    /// Registers execution gate checks (<see cref="StatusCheck"/>, <see cref="VersionCheck"/>, <see cref="WorkflowExecutionGate"/>),
    /// the trigger queue, <see cref="ExternalTriggerEvaluationHandler"/> and <see cref="TriggerInboxDispatcher"/>.
    /// </summary>
    public static IServiceCollection AddWorkflowTriggerDispatch(this IServiceCollection serviceCollection)
    {
        serviceCollection.TryAddSingleton<IWorkflowTriggerDispatchSignal, WorkflowTriggerDispatchCoordinator>();
        serviceCollection.TryAddSingleton<IStatusCheck, StatusCheck>();
        serviceCollection.TryAddSingleton<IVersionCheck, VersionCheck>();
        // If IWorkflowStatusRepository is not registered, the gate gets null and never loads the
        // persisted status. StatusCheck then sees only what callers put into the context.
        serviceCollection.TryAddSingleton<IWorkflowExecutionGate>(sp =>
            new WorkflowExecutionGate(
                [
                    sp.GetRequiredService<IStatusCheck>(),
                    sp.GetRequiredService<IVersionCheck>()
                ],
                sp.GetService<IWorkflowStatusRepository>(),
                sp.GetService<Microsoft.Extensions.Logging.ILogger<WorkflowExecutionGate>>()));
        serviceCollection.TryAddTransient<IWorkflowTriggerQueue, WorkflowTriggerQueue>();
        serviceCollection.TryAddTransient<IExternalTriggerEvaluationHandler, ExternalTriggerEvaluationHandler>();
        serviceCollection.TryAddSingleton<TriggerInboxDispatcher>();
        // The runner is resolved from the concrete singleton, so both service types share one
        // TriggerInboxDispatcher instance.
        serviceCollection.TryAddSingleton<ITriggerInboxDispatcherRunner>(sp => sp.GetRequiredService<TriggerInboxDispatcher>());
        return serviceCollection;
    }
}
