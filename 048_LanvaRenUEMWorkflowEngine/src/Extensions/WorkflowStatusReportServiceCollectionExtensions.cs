using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Services;
using LanvaRen.UEM.WorkflowEngine.Timer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace LanvaRen.UEM.WorkflowEngine.Extensions;

/// <summary>
/// Registers the scheduler that reports workflow step statuses in bulk on its timer.
/// </summary>
public static class WorkflowStatusReportServiceCollectionExtensions
{
    /// <summary>
    /// Registers <see cref="WorkflowStepStatusReportingScheduler"/> with its timer; the host registers the
    /// <see cref="IWorkflowStatusReporter"/> it reports through.
    /// </summary>
    public static IServiceCollection AddStatusReport(this IServiceCollection serviceCollection)
    {
        serviceCollection.TryAddSingleton<IScheduleTimerTask, ScheduleTimerTask>();
        serviceCollection.TryAddSingleton<IWorkflowStepStatusReportingScheduler, WorkflowStepStatusReportingScheduler>();
        return serviceCollection;
    }
}
