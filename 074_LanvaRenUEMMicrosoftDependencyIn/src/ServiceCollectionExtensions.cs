/*
 * Registers services under a name. Each method first adds a descriptor keyed by the implementation
 * type, or by the instance's runtime type, to the service collection. It then records the name
 * together with the requested service type and that implementation type in the shared
 * InstanceStore. Resolving by name later reads that record and asks the provider for the
 * implementation type, which is why the collection is keyed by implementation rather than by
 * service type. RegisterType works differently: it scans assemblies and adds ordinary unnamed
 * descriptors without touching InstanceStore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace LanvaRen.UEM.Microsoft.DependencyInjection.Extensions
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// This call adds no descriptor for serviceType itself; only the name maps to it. Example:
        /// AddTransient("fast", typeof(ICache), typeof(MemCache)) adds MemCache as transient and
        /// stores "fast" -&gt; (ICache, MemCache). This overload does not check that
        /// implementationType actually derives from serviceType.
        /// </summary>
        public static IServiceCollection AddTransient(
            this IServiceCollection services,
            string name,
            Type serviceType,
            Type implementationType,
            bool overwriteExistingMapping = true)
        {
            Validate.NotNull(services, nameof(services));
            Validate.NotNull(serviceType, nameof(serviceType));
            Validate.NotNull(implementationType, nameof(implementationType));

            // The descriptor is added before the name is recorded, so when Add throws for a
            // duplicate name the collection already holds the new descriptor.
            var retVal = services.AddTransient(implementationType);
            Add(name, new RegistrationInfo(serviceType, implementationType), overwriteExistingMapping);

            return retVal;
        }

        /// <summary>
        /// Same flow as the Type-based overload, but the generic constraints guarantee at compile
        /// time that TImplementation derives from TService.
        /// </summary>
        public static IServiceCollection AddTransient<TService, TImplementation>(
            this IServiceCollection services,
            string name,
            bool overwriteExistingMapping = true)
            where TService : class
            where TImplementation : class, TService

        {
            Validate.NotNull(services, nameof(services));

            var implementationType = typeof(TImplementation);
            var retVal = services.AddTransient(implementationType);
            Add(name, new RegistrationInfo(typeof(TService), implementationType), overwriteExistingMapping);

            return retVal;
        }

        public static IServiceCollection AddTransient<TService, TImplementation>(
            this IServiceCollection services,
            string name,
            Func<IServiceProvider, TImplementation> factory,
            bool overwriteExistingMapping = true)
            where TService : class
            where TImplementation : class, TService
        {
            Validate.NotNull(services, nameof(services));
            Validate.NotNull(factory, nameof(factory));

            var implementationType = typeof(TImplementation);
            // The cast relies on delegate covariance, which is valid because TImplementation is
            // constrained to a reference type. Each time the container needs a TImplementation,
            // the factory's result becomes that instance.
            var retVal = services.AddTransient(implementationType, (Func<IServiceProvider, object>) factory);
            Add(name, new RegistrationInfo(typeof(TService), implementationType), overwriteExistingMapping);

            return retVal;
        }

        /// <summary>
        /// Registers a concrete type as both the service and the implementation for the name, so
        /// the container must be able to construct serviceType directly.
        /// </summary>
        public static IServiceCollection AddTransient(
            this IServiceCollection services,
            string name,
            Type serviceType,
            bool overwriteExistingMapping = true)
        {
            Validate.NotNull(services, nameof(services));
            Validate.NotNull(serviceType, nameof(serviceType));

            var retVal = services.AddTransient(serviceType);
            Add(name, new RegistrationInfo(serviceType, serviceType), overwriteExistingMapping);

            return retVal;
        }

        /// <summary>
        /// Generic self-registration: the name maps TService to itself.
        /// </summary>
        public static IServiceCollection AddTransient<TService>(
            this IServiceCollection services,
            string name,
            bool overwriteExistingMapping = true)
            where TService : class

        {
            Validate.NotNull(services, nameof(services));

            var implementationType = typeof(TService);
            var retVal = services.AddTransient(implementationType);
            Add(name, new RegistrationInfo(implementationType, implementationType), overwriteExistingMapping);

            return retVal;
        }

        /// <summary>
        /// Scoped counterpart of the Type-based transient overload. Names that map to the same
        /// implementation type resolve to the same instance within one scope.
        /// </summary>
        public static IServiceCollection AddScoped(
            this IServiceCollection services,
            string name,
            Type serviceType,
            Type implementationType,
            bool overwriteExistingMapping = true)
        {
            Validate.NotNull(services, nameof(services));
            Validate.NotNull(serviceType, nameof(serviceType));
            Validate.NotNull(implementationType, nameof(implementationType));

            var retVal = services.AddScoped(implementationType);
            Add(name, new RegistrationInfo(serviceType, implementationType), overwriteExistingMapping);

            return retVal;
        }

        public static IServiceCollection AddScoped<TService, TImplementation>(
            this IServiceCollection services,
            string name,
            bool overwriteExistingMapping = true)
            where TService : class
            where TImplementation : class, TService

        {
            Validate.NotNull(services, nameof(services));

            var implementationType = typeof(TImplementation);
            var retVal = services.AddScoped(implementationType);
            Add(name, new RegistrationInfo(typeof(TService), implementationType), overwriteExistingMapping);

            return retVal;
        }

        public static IServiceCollection AddScoped<TService, TImplementation>(
            this IServiceCollection services,
            string name,
            Func<IServiceProvider, TImplementation> factory,
            bool overwriteExistingMapping = true)
            where TService : class
            where TImplementation : class, TService
        {
            Validate.NotNull(services, nameof(services));
            Validate.NotNull(factory, nameof(factory));

            var implementationType = typeof(TImplementation);
            // The factory runs at most once per scope, and its result is the scoped instance of
            // TImplementation.
            var retVal = services.AddScoped(implementationType, (Func<IServiceProvider, object>) factory);
            Add(name, new RegistrationInfo(typeof(TService), implementationType), overwriteExistingMapping);

            return retVal;
        }

        public static IServiceCollection AddScoped(
            this IServiceCollection services,
            string name,
            Type serviceType,
            bool overwriteExistingMapping = true)
        {
            Validate.NotNull(services, nameof(services));
            Validate.NotNull(serviceType, nameof(serviceType));

            var retVal = services.AddScoped(serviceType);
            Add(name, new RegistrationInfo(serviceType, serviceType), overwriteExistingMapping);

            return retVal;
        }

        public static IServiceCollection AddScoped<TService>(
            this IServiceCollection services,
            string name,
            bool overwriteExistingMapping = true)
            where TService : class

        {
            Validate.NotNull(services, nameof(services));

            var implementationType = typeof(TService);
            var retVal = services.AddScoped(implementationType);
            Add(name, new RegistrationInfo(implementationType, implementationType), overwriteExistingMapping);

            return retVal;
        }

        /// <summary>
        /// Singleton counterpart: every name mapping to implementationType receives the one
        /// instance the provider creates.
        /// </summary>
        public static IServiceCollection AddSingleton(
            this IServiceCollection services,
            string name,
            Type serviceType,
            Type implementationType,
            bool overwriteExistingMapping = true)
        {
            Validate.NotNull(services, nameof(services));
            Validate.NotNull(serviceType, nameof(serviceType));
            Validate.NotNull(implementationType, nameof(implementationType));

            var retVal = services.AddSingleton(implementationType);
            Add(name, new RegistrationInfo(serviceType, implementationType), overwriteExistingMapping);

            return retVal;
        }

        public static IServiceCollection AddSingleton<TService, TImplementation>(
            this IServiceCollection services,
            string name,
            bool overwriteExistingMapping = true)
            where TService : class
            where TImplementation : class, TService

        {
            Validate.NotNull(services, nameof(services));

            var implementationType = typeof(TImplementation);
            var retVal = services.AddSingleton(implementationType);
            Add(name, new RegistrationInfo(typeof(TService), implementationType), overwriteExistingMapping);

            return retVal;
        }

        public static IServiceCollection AddSingleton<TService, TImplementation>(
            this IServiceCollection services,
            string name,
            Func<IServiceProvider, TImplementation> factory,
            bool overwriteExistingMapping = true)
            where TService : class
            where TImplementation : class, TService
        {
            Validate.NotNull(services, nameof(services));
            Validate.NotNull(factory, nameof(factory));

            var implementationType = typeof(TImplementation);
            // The factory runs once, on the first resolution of TImplementation, and that result
            // is kept for every later request.
            var retVal = services.AddSingleton(implementationType, (Func<IServiceProvider, object>) factory);
            Add(name, new RegistrationInfo(typeof(TService), implementationType), overwriteExistingMapping);

            return retVal;
        }

        public static IServiceCollection AddSingleton(
            this IServiceCollection services,
            string name,
            Type serviceType,
            bool overwriteExistingMapping = true)
        {
            Validate.NotNull(services, nameof(services));
            Validate.NotNull(serviceType, nameof(serviceType));

            var retVal = services.AddSingleton(serviceType);
            Add(name, new RegistrationInfo(serviceType, serviceType), overwriteExistingMapping);

            return retVal;
        }

        public static IServiceCollection AddSingleton<TService>(
            this IServiceCollection services,
            string name,
            bool overwriteExistingMapping = true)
            where TService : class

        {
            Validate.NotNull(services, nameof(services));

            var implementationType = typeof(TService);
            var retVal = services.AddSingleton(implementationType);
            Add(name, new RegistrationInfo(implementationType, implementationType), overwriteExistingMapping);

            return retVal;
        }

        /// <summary>
        /// The instance is registered under its runtime type rather than serviceType, and the name
        /// records that runtime type, so lookup returns this same object. Example:
        /// AddSingleton("main", typeof(IClock), new SystemClock()) adds SystemClock -&gt; that
        /// instance and stores "main" -&gt; (IClock, SystemClock).
        /// </summary>
        public static IServiceCollection AddSingleton(
            this IServiceCollection services,
            string name,
            Type serviceType,
            object implementationInstance,
            bool overwriteExistingMapping = true)
        {
            Validate.NotNull(services, nameof(services));
            Validate.NotNull(serviceType, nameof(serviceType));
            Validate.NotNull(implementationInstance, nameof(implementationInstance));

            var implementationType = implementationInstance.GetType();
            var retVal = services.AddSingleton(implementationType, implementationInstance);
            Add(name, new RegistrationInfo(serviceType, implementationType), overwriteExistingMapping);

            return retVal;
        }

        /// <summary>
        /// TService only feeds the name record. The descriptor again uses the instance's runtime
        /// type, so a subclass instance is stored under the subclass.
        /// </summary>
        public static IServiceCollection AddSingleton<TService>(
            this IServiceCollection services,
            string name,
            TService implementationInstance,
            bool overwriteExistingMapping = true)
            where TService : class
        {
            Validate.NotNull(services, nameof(services));
            Validate.NotNull(implementationInstance, nameof(implementationInstance));

            var implementationType = implementationInstance.GetType();
            var retVal = services.AddSingleton(implementationType, implementationInstance);
            Add(name, new RegistrationInfo(typeof(TService), implementationType), overwriteExistingMapping);

            return retVal;
        }

        /// <summary>
        /// Scans each assembly's concrete classes and adds unnamed descriptors with the given
        /// lifetime. Classes assignable to serviceType are registered against serviceType. When
        /// serviceType is an open generic interface definition, a class implementing a closed form
        /// of it is registered against that closed interface. System and dynamic assemblies are
        /// skipped through the defaults of TypesFromLoadedAssemblies.
        /// </summary>
        public static IServiceCollection RegisterType(
            this IServiceCollection services,
            Type serviceType,
            IEnumerable<Assembly> assemblies,
            ServiceLifetime lifetime = ServiceLifetime.Transient,
            bool skipOnError = true,
            Predicate<Type> match = null)
        {
            // The query is lazy, so types are read as the loop runs. With skipOnError false, a
            // type-load failure surfaces inside the loop, after earlier descriptors have already
            // been added.
            var implementationTypes = assemblies
                .SelectMany(a => AllAssemblies
                    .TypesFromLoadedAssemblies(a, skipOnError));
            foreach (var impType in implementationTypes)
            {
                // A null match accepts every type; otherwise any class the predicate rejects is
                // skipped.
                if (match != null && impType.IsClass && !match(impType))
                {
                    continue;
                }

                if (impType.IsInterface || impType.IsAbstract)
                {
                    continue;
                }

                bool assignable;
                try
                {
                    assignable = serviceType.IsAssignableFrom(impType);
                }
                catch (TypeLoadException) when (skipOnError)
                {
                    // Mono loads a class's field types here: a class whose fields name an assembly that isn't there is skipped.
                    continue;
                }

                // Each assignable class gets its own descriptor, so all implementations of
                // serviceType end up in the collection, and resolving a single serviceType yields
                // the last one added.
                if (assignable)
                {
                    services.Add(new ServiceDescriptor(serviceType, impType, lifetime));
                    continue;
                }

                // Only interfaces are checked, not generic base classes, and only the first match
                // in GetInterfaces order is used. Example: with serviceType IRepository<>, a class
                // implementing IRepository<Order> and IRepository<Invoice> is registered against
                // just one of them.
                var isOpenGeneric = impType.GetInterfaces()
                    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == serviceType);
                if (isOpenGeneric != null)
                {
                    services.Add(new ServiceDescriptor(isOpenGeneric, impType, lifetime));
                }
            }

            return services;
        }

        /// <summary>
        /// The name is trimmed before it is stored, so " cache " and "cache" share one entry. With
        /// overwriteExistingMapping the last registration for a name replaces earlier ones. Without
        /// it, any existing name, even one with identical types, makes TryAdd fail and an
        /// ArgumentException is thrown.
        /// </summary>
        private static void Add(string name, RegistrationInfo registrationInfo, bool overwriteExistingMapping)
        {
            Validate.NotNull(name, "name cannot be null.");

            name = name.Trim();

            if (overwriteExistingMapping)
            {
                InstanceStore.Store.AddOrUpdate(name, s => registrationInfo, (s, type) => registrationInfo);
                return;
            }

            if (!InstanceStore.Store.TryAdd(name, registrationInfo))
            {
                throw new ArgumentException("unable to add mapping " + name + ": " +
                                            registrationInfo.ImplementationType.FullName + " for service registration.");
            }
        }
    }
}
