using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Agent.Tests.DorriVel;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.UpdateManager;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Win32;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Utilities;
using TaskScheduler = VELVEREN.Win32.TaskScheduler.TaskScheduler;
using VELVEREN.Win32.TaskScheduler.DI;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper;
using Xunit;

namespace Agent.Tests.TaskSchedulerEngine
{
    /// <summary>
    /// The service's engine as the service program (028's Startup) registers it.
    /// </summary>
    public class ServiceCollectionTests : IDisposable
    {
        private const string ProfileList = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList";
        private readonly string sid = "S-1-5-21-" + Guid.NewGuid().ToString("N");

        // The engine's named registrations can be made once per process, as in the service.
        private static readonly Lazy<ServiceProvider> Engine = new Lazy<ServiceProvider>(() =>
        {
            var collection = new ServiceCollection().AddLogging();
            collection.AddServicesForTaskScheduler();

            // The engine's scans of the loaded assemblies also meet the stand-ins of the other tests here.
            foreach (var stray in collection.Where(d => d.ImplementationType?.Assembly == typeof(ServiceCollectionTests).Assembly).ToList())
            {
                collection.Remove(stray);
            }

            collection.TryAddSingleton<IServiceWrapper>(sp => sp.GetService<TaskScheduler>());
            return collection.BuildServiceProvider();
        });

        private static IServiceProvider services => Engine.Value;

        public void Dispose()
        {
            using (var profiles = Registry.LocalMachine.OpenSubKey(ProfileList, true))
            {
                foreach (var name in new[] { sid, sid + ".bak", sid + ".bad" })
                {
                    profiles?.DeleteSubKeyTree(name, false);
                }
            }

        }

        [Fact]
        public void TheServiceWrapperTheServiceStartsIsTheEngine()
        {
            var wrapper = services.GetRequiredService<IServiceWrapper>();

            Assert.IsType<TaskScheduler>(wrapper);
            Assert.Same(wrapper, services.GetRequiredService<IWin32TaskScheduler>());
            Assert.NotNull(services.GetRequiredService<PluginResolver>());
            Assert.False(wrapper.ServiceCancellation.IsCancellationRequested);
        }

        [Fact]
        public async Task AServiceWhoseFieldsDoNotLoad_LeavesTheServicesAfterItAndTheEventToTheirRound()
        {
            var engine = services.GetRequiredService<TaskScheduler>();
            var received = new List<Win32AgentEvent>();
            engine.AgentContext.Subscribe(context => received.Add(context.Event));

            // Under Mono the BitLocker start-up does not load (its event listener holds a WMI CimSession); the engine lists
            // the update manager's start-up after it, both without an event of their own.
            Assert.Throws<TypeLoadException>(() => services.GetService<EncryptHelperStartup>());
            var loading = (List<(Type, Win32AgentEvent, bool)>)typeof(TaskScheduler).GetField("autoLoadServices", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(engine);
            loading.Add((typeof(EncryptHelperStartup), Win32AgentEvent.Initialize_PreSetup, false));
            loading.Add((typeof(UpdateManagerStartup), Win32AgentEvent.Initialize_PreSetup, false));
            engine.UnifiedHelper = StandIn<IUnifiedHelper>.Of((name, args) => null);

            await (Task)typeof(TaskScheduler).GetMethod("UpdateAgentContextAsync", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Win32AgentEvent), typeof(bool) }, null)
                .Invoke(engine, new object[] { Win32AgentEvent.Initialize_PreSetup, false });

            Assert.Equal(Win32AgentEvent.Initialize_PreSetup, Assert.Single(received));
            var onEvent = (Delegate)typeof(TaskScheduler).GetField(nameof(TaskScheduler.OnWin32AgentEvent), BindingFlags.Instance | BindingFlags.NonPublic).GetValue(engine);
            Assert.Contains(onEvent.GetInvocationList(), handler => handler.Target is UpdateManagerStartup);
        }

        [Fact]
        public async Task ABadProfileKeyIsMovedAsideAndItsBackupPutBack()
        {
            using (var profiles = Registry.LocalMachine.CreateSubKey(ProfileList))
            {
                using (var temporary = profiles.CreateSubKey(sid))
                {
                    temporary.SetValue("ProfileImagePath", @"C:\Users\TEMP");
                }

                using (var backup = profiles.CreateSubKey(sid + ".bak"))
                {
                    backup.SetValue("ProfileImagePath", @"C:\Users\user");
                    backup.SetValue("State", 0, RegistryValueKind.DWord);
                    backup.CreateSubKey("Extra").SetValue("Kept", "yes");
                }
            }

            await services.GetRequiredService<IHelper>().MoveBadIdentityRegistryKeyAsync();

            using (var profiles = Registry.LocalMachine.OpenSubKey(ProfileList))
            {
                Assert.Null(profiles.OpenSubKey(sid + ".bak"));
                using (var restored = profiles.OpenSubKey(sid))
                {
                    Assert.Equal(@"C:\Users\user", restored.GetValue("ProfileImagePath"));
                    Assert.Equal(RegistryValueKind.DWord, restored.GetValueKind("State"));
                    Assert.Equal("yes", restored.OpenSubKey("Extra").GetValue("Kept"));
                }

                Assert.Equal(@"C:\Users\TEMP", profiles.OpenSubKey(sid + ".bad").GetValue("ProfileImagePath"));
            }
        }
    }
}
