/*
 * Holds one process-wide, thread-safe map from registration names to the service and
 * implementation types recorded under them. Every service collection and provider in the process
 * shares these names.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;

namespace LanvaRen.UEM.Microsoft.DependencyInjection.Extensions
{
    internal static class InstanceStore
    {
        internal static readonly ConcurrentDictionary<string, RegistrationInfo> Store =
            new ConcurrentDictionary<string, RegistrationInfo>();
    }

    internal sealed class RegistrationInfo
    {
        internal RegistrationInfo(Type serviceType, Type implementationType)
        {
            this.ServiceType = serviceType;
            this.ImplementationType = implementationType;
        }

        internal Type ServiceType { get; }
        internal Type ImplementationType { get; }
    }
}
