/*
 * Registers the deploy command's services as singletons. Program calls UseDeployCmd, then
 * UseSfdAgent, then AddHealthCheck before building the provider.
 */
using Microsoft.Extensions.DependencyInjection;
using EvviNo.Hub.SfdAgent.Deployment;

namespace EvviNo.Hub.SfdAgent.DeployCmd
{
  public static class ServiceCollectionDeployCmdExtension
  {
    public static IServiceCollection UseDeployCmd(this IServiceCollection serviceCollection)
    {
      serviceCollection.AddSingleton<ISfdAgentService, SfdAgentService>();
      serviceCollection.AddSingleton<IDeploymentUtils, DeploymentUtils>();
      serviceCollection.AddSingleton<IDeploymentStore, DeploymentStore>();

      return serviceCollection;
    }

    public static IServiceCollection AddHealthCheck(this IServiceCollection serviceCollection)
    {
      // Registered as the concrete type, because Program resolves HealthCheck directly.
      serviceCollection.AddSingleton<HealthCheck>();
      return serviceCollection;
    }
  }
}
