using System;
using System.Collections.Generic;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace LanvaRen.UEM.WorkflowEngine.Factories
{
    /// <summary>
    /// Resolves step processors, executors, value providers and handlers from the container,
    /// by the name they were registered under or by their service type.
    /// </summary>
    public class ServiceFactory : IServiceFactory
    {
        private readonly IServiceProvider serviceProvider;

        public ServiceFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public T GetInstance<T>(string key) where T : class
        {
            return serviceProvider.GetService<T>(key);
        }

        public T GetInstance<T>() where T : class
        {
            return serviceProvider.GetService<T>();
        }

        public IEnumerable<T> GetInstances<T>() where T : class
        {
            return serviceProvider.GetServices<T>();
        }
    }
}
