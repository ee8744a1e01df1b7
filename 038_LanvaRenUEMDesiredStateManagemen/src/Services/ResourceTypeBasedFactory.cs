/*
 * Finds the service for a resource type in three steps: look up the resource type's list of
 * concrete classes, keep the one class assignable to TService, and ask the container for that
 * class. A missing map entry and a list with no matching class both end in the same
 * NotSupportedException.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
namespace LanvaRen.UEM.DesiredStateManagement.Services
{
    /// <summary>
    /// Provides the service object of type <c>TService</c> torequired resource type as per resource type to service mapping defined in <see cref="ServiceRegistrations.ResourceTypeServiceMap"/>.
    /// </summary>
    public sealed class ResourceTypeBasedFactory<TService> : IResourceTypeBasedFactory<TService>
    {
        private readonly IServiceProvider serviceProvider;

        public ResourceTypeBasedFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public TService GetInstance(ResourceType resourceType)
        {
            if (!ServiceRegistrations.ResourceTypeServiceMap.TryGetValue(resourceType, out var serviceTypeCollection))
            {
                throw GetNotSupportedException(resourceType);
            }

            // SingleOrDefault throws InvalidOperationException if two classes listed for the same
            // resource type are both assignable to TService, so each entry may hold at most one
            // class per requested interface.
            var requiredServiceType = serviceTypeCollection.SingleOrDefault(type => typeof(TService).IsAssignableFrom(type));

            if (requiredServiceType == null)
            {
                throw GetNotSupportedException(resourceType);
            }

            // Resolution is by concrete class, so that class must be registered under its own
            // type; GetRequiredService throws InvalidOperationException for one that is not.
            return (TService)serviceProvider.GetRequiredService(requiredServiceType);
        }

        private static NotSupportedException GetNotSupportedException(ResourceType resourceType)
        {
            return new NotSupportedException($"Resource type '{resourceType}' does not support '{typeof(TService)}' service.");
        }
    }
}
