using LanvaRen.UEM.TimeWindow.Services;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.TimeWindow.Extensions;

/// <summary>
/// Service Collection Extensions
/// </summary>
[ExcludeFromCodeCoverage]
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers Time Window , Time Window Evaluation & Time Window Schedule Evaluation services
    /// </summary>
    public static IServiceCollection AddTimeWindowDefaults(this IServiceCollection serviceCollection)
    {
        // All three services are transient. TimeWindowService and TimeWindowEvaluationService also
        // need an ITimeWindowRepository registered elsewhere.
        serviceCollection.AddTransient<ITimeWindowService, TimeWindowService>();
        serviceCollection.AddTransient<ITimeWindowScheduleEvaluationService, TimeWindowScheduleEvaluationService>();
        serviceCollection.AddTransient<ITimeWindowEvaluationService, TimeWindowEvaluationService>();
        return serviceCollection;
    }
}
