using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

// The test host has no entry assembly; the log context names its service after the marked root assembly.
[assembly: ServiceRootAssembly]

namespace Agent.Tests.Logging
{
    public class UemLoggingTests
    {
        private sealed class CaptureProvider : ILoggerProvider, ILogger
        {
            public List<IReadOnlyList<KeyValuePair<string, object>>> States { get; } = new List<IReadOnlyList<KeyValuePair<string, object>>>();

            public ILogger CreateLogger(string categoryName) => this;

            public IDisposable BeginScope<TState>(TState state) => null;

            public bool IsEnabled(LogLevel logLevel) => true;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                States.Add((IReadOnlyList<KeyValuePair<string, object>>)state);
            }

            public void Dispose()
            {
            }
        }

        private static ServiceProvider Build(CaptureProvider capture)
        {
            var section = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string>
                {
                    ["Logging:LoggerType"] = "None",
                    ["Logging:LogLevel:Microsoft"] = "Warning"
                })
                .Build()
                .GetSection("Logging");

            return new ServiceCollection().AddUemLogging(section, capture).BuildServiceProvider();
        }

        [Fact]
        public async Task Log_AddsContextAndCutsMessageAtDelimiter()
        {
            var capture = new CaptureProvider();
            using (var services = Build(capture))
            {
                var correlationId = Guid.NewGuid();
                await Task.Run(() =>
                {
                    LogContext.Current = new LogContext(correlationId, new[] { new KeyValuePair<string, object>("device", "d1") });
                    services.GetRequiredService<ILoggerFactory>().CreateLogger("LanvaRen.Agent").LogInformation("Sync {Name}|detail", "inventory");
                });

                var state = capture.States.Single().ToDictionary(p => p.Key, p => p.Value);
                Assert.Equal("Sync {Name}", state["{OriginalFormat}"]);
                Assert.Equal("inventory", state["Name"]);
                Assert.Equal(correlationId, state["$correlation_id"]);
                Assert.Equal("d1", state["device"]);
            }
        }

        [Fact]
        public async Task Filter_FollowsConfiguredCategories_AndVerboseOverride()
        {
            using (var services = Build(new CaptureProvider()))
            {
                var factory = services.GetRequiredService<ILoggerFactory>();
                var uem = factory.CreateLogger("LanvaRen.Agent");
                var other = factory.CreateLogger("Contoso.Agent");
                var listed = factory.CreateLogger("Microsoft.Http");

                Assert.True(uem.IsEnabled(LogLevel.Information));
                Assert.False(uem.IsEnabled(LogLevel.Debug));
                Assert.False(listed.IsEnabled(LogLevel.Error));

                await Task.Run(() =>
                {
                    services.GetRequiredService<IContextOverrideProvider>().CreateEnabled().Apply();

                    Assert.True(uem.IsEnabled(LogLevel.Trace));
                    Assert.False(other.IsEnabled(LogLevel.Debug));
                });

                Assert.False(uem.IsEnabled(LogLevel.Debug));
            }
        }

        [Fact]
        public async Task Override_AppliedTwice_StillDecidesTheLevel()
        {
            using (var services = Build(new CaptureProvider()))
            {
                var uem = services.GetRequiredService<ILoggerFactory>().CreateLogger("LanvaRen.Agent");

                await Task.Run(() =>
                {
                    var overrides = services.GetRequiredService<IContextOverrideProvider>();
                    overrides.CreateEnabled().Apply();
                    overrides.CreateEnabled().Apply();

                    Assert.True(uem.IsEnabled(LogLevel.Trace));
                });
            }
        }

        [Fact]
        public void Parse_ReadsVersionedOverride()
        {
            using (var services = Build(new CaptureProvider()))
            {
                var provider = services.GetRequiredService<IContextOverrideProvider>();

                var verbose = provider.Parse("version=1.0; verbose=True");
                Assert.True(verbose.IsVerboseEnabled("LanvaRen.Agent"));
                Assert.False(verbose.IsVerboseEnabled("Contoso.Agent"));
                Assert.Equal("version=1.0;verbose=true", verbose.ToString());

                Assert.False(provider.Parse("version=1.0;verbose=no").IsVerboseEnabled("LanvaRen.Agent"));
                Assert.False(provider.Parse("version=2.0;verbose=true").IsVerboseEnabled("LanvaRen.Agent"));
                Assert.Equal(string.Empty, provider.Parse(null).ToString());
                Assert.Throws<ArgumentException>(() => provider.Parse("version=1.0;verbose"));
            }
        }
    }
}
