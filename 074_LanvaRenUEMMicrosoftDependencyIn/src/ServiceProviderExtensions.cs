/*
 * Resolves services registered by name. The name is looked up in InstanceStore and checked against
 * the requested type, then the provider is asked for the recorded implementation type. An unknown
 * name throws KeyNotFoundException, an incompatible type throws InvalidCastException, and an
 * implementation type the provider does not know yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace LanvaRen.UEM.Microsoft.DependencyInjection.Extensions
{
    public static class ServiceProviderExtensions
    {
        public static object GetService(this IServiceProvider provider, string name, Type serviceType)
        {
            return provider.GetService(LookupImplementationType(name, serviceType));
        }

        public static T GetService<T>(this IServiceProvider provider, string name) where T : class
        {
            LookupImplementationType(name, typeof(T));
            // Using as T gives null rather than an exception when the resolved object is not a T.
            return provider.GetService(LookupImplementationType(name, typeof(T))) as T;
        }

        private static Type LookupImplementationType(string name, Type serviceType)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (!InstanceStore.Store.ContainsKey(name))
            {
                throw new KeyNotFoundException("service with name: " + name + " is not registered.");
            }

            var t = InstanceStore.Store[name];
            // Accepts the registered service type or any base of it, or an open generic definition
            // that the implementation implements in closed form. For example, a record of (ICache,
            // MemCache) accepts ICache and object.
            if (!serviceType.IsAssignableFrom(t.ServiceType) &&
                !t.ImplementationType.GetInterfaces().Any(i =>
                    i.IsGenericType && i.GetGenericTypeDefinition() == serviceType))
            {
                throw new InvalidCastException("serviceType " + serviceType.FullName +
                                               " is incompatible with the registration against name " + name);
            }

            return t.ImplementationType;
        }
    }
}
