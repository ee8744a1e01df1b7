using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Logging;

namespace Hub.Tests.AppLogic
{
    /// <summary>
    /// A fake of any interface the pages' services need from the app shell (dialogs, dispatcher,
    /// settings): each call is recorded, and answers come from <see cref="On"/> or default to
    /// the return type's empty value (a completed task, false, null).
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        private readonly ConcurrentDictionary<string, Func<object[], object>> answers = new();

        public List<(string Name, object[] Args)> Calls { get; } = new();

        public T Object => (T)(object)this;

        public static Fake<T> Create() => (Fake<T>)(object)DispatchProxy.Create<T, Fake<T>>();

        public Fake<T> On(string method, Func<object[], object> answer)
        {
            answers[method] = answer;
            return this;
        }

        public IEnumerable<object[]> CallsTo(string method) => Calls.Where(c => c.Name == method).Select(c => c.Args);

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            lock (Calls)
            {
                Calls.Add((targetMethod.Name, args));
            }

            var type = targetMethod.ReturnType;
            if (answers.TryGetValue(targetMethod.Name, out var answer) || (targetMethod.Name.StartsWith("get_") && answers.TryGetValue(targetMethod.Name.Substring(4), out answer)))
            {
                var value = answer(args);
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>) && value is not Task)
                {
                    return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new[] { value });
                }

                return value;
            }

            // An action handed to a dispatcher-like call runs at once, as on the UI thread.
            if (args != null && args.Length > 0 && args[0] is Action action && targetMethod.Name.StartsWith("SafeAction"))
            {
                action();
            }

            if (type == typeof(void))
            {
                return null;
            }

            if (type == typeof(Task))
            {
                return Task.CompletedTask;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var inner = type.GetGenericArguments()[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(inner).Invoke(null, new[] { inner.IsValueType ? Activator.CreateInstance(inner) : null });
            }

            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }

    internal static class Log
    {
        public static ILogger<T> For<T>() => NullLogger<T>.Instance;
    }
}

namespace Hub.Tests.AppLogic
{
    using EvviNo.IntelligentHub.App.Logic.DI;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.DependencyInjection.Extensions;
    using Microsoft.Toolkit.Mvvm.Messaging;

    /// <summary>
    /// The app logic's container as the app joins it: the four logic modules of 072, a messenger,
    /// logging, the fakes a test hands in for what the app shell provides, and a plain
    /// <see cref="Fake{T}"/> for every other shell interface a registered type asks for.
    /// </summary>
    internal sealed class AppLogicHost
    {
        private readonly ServiceProvider provider;

        public AppLogicHost(params object[] shellFakes)
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddSingleton<IMessenger>(new WeakReferenceMessenger());
            services.RegisterAppCatalogLogicModuleType();
            services.RegisterEnrollmentLogicModuleType();
            services.RegisterNotificationsLogicModuleTypes();
            services.RegisterSupportAndPreferencesLogicTypes();
            foreach (var fake in shellFakes)
            {
                var type = fake.GetType().BaseType.GetGenericArguments()[0];
                services.AddSingleton(type, (object)fake.GetType().GetProperty("Object").GetValue(fake));
            }

            var pending = new Queue<Type>(services.Where(d => d.ImplementationType != null).Select(d => d.ImplementationType));
            while (pending.Count > 0)
            {
                foreach (var parameter in pending.Dequeue().GetConstructors().SelectMany(c => c.GetParameters()))
                {
                    var type = parameter.ParameterType;
                    if (type.IsInterface && !type.IsGenericType && !services.Any(d => d.ServiceType == type))
                    {
                        var fake = typeof(Fake<>).MakeGenericType(type).GetMethod("Create").Invoke(null, null);
                        services.TryAdd(ServiceDescriptor.Singleton(type, fake.GetType().GetProperty("Object").GetValue(fake)));
                    }
                }
            }

            provider = services.BuildServiceProvider();
        }

        public T Get<T>() => provider.GetRequiredService<T>();
    }
}
