using System;
using System.Linq;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Agent.Tests.ClientPlatformPluginResolver
{
    public interface ISamplePlugin
    {
    }

    public class FirstSamplePlugin : ISamplePlugin
    {
    }

    public class SecondSamplePlugin : ISamplePlugin
    {
    }

    public abstract class AbstractSamplePlugin : ISamplePlugin
    {
    }

    public class PluginResolverTests
    {
        [Fact]
        public void ThePluginClassesOfATypeAreServedFromTheNamedContainer()
        {
            var resolver = new PluginResolver(typeof(PluginResolverTests).Assembly);
            resolver.AddServiceCollection(nameof(ISamplePlugin), new ServiceCollection());

            // Registering twice adds each class once.
            resolver.AddServicesToCollection<ISamplePlugin>(nameof(ISamplePlugin), false);
            resolver.AddServicesToCollection<ISamplePlugin>(nameof(ISamplePlugin), false);

            var provider = resolver.GetServiceProvider(nameof(ISamplePlugin));
            Assert.Equal(new[] { nameof(FirstSamplePlugin), nameof(SecondSamplePlugin) }, provider.GetServices<ISamplePlugin>().Select(x => x.GetType().Name).OrderBy(x => x));
            Assert.Same(provider, resolver.GetServiceProvider(nameof(ISamplePlugin)));
            Assert.Null(resolver.GetServiceProvider("Unknown"));

            // A provider the program hands over is served instead.
            IServiceProvider own = new ServiceCollection().BuildServiceProvider();
            resolver.AddServiceProvider(nameof(ISamplePlugin), own);
            Assert.Same(own, resolver.GetServiceProvider(nameof(ISamplePlugin)));
        }
    }
}
