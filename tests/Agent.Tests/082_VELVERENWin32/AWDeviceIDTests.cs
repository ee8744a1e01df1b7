using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Win32;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.Platforms.Windows.DeferredEnrollment;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.UDID;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The device's UDID (<see cref="AWDeviceID"/>), kept in the registry's 64-bit or 32-bit view.
    /// </summary>
    public class AWDeviceIDTests : IDisposable
    {
        private readonly string testKey = @"SOFTWARE\LANVAREN\Tests-" + Guid.NewGuid().ToString("N");
        private readonly ServiceProvider services = new ServiceCollection().AddLogging().AddWin32UtilitiesCore().BuildServiceProvider();

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(testKey, false);
            services.Dispose();
        }

        /// <summary>
        /// Mono's registry has one view: the registry manager here gives each view (and the user's hive) a key of its own
        /// under the test key, and does the rest as the agent's does.
        /// </summary>
        private class RegistryViews : RealProxy
        {
            private readonly IRegistryManager registry;
            private readonly string root;
            private readonly bool writable;

            public RegistryViews(IRegistryManager registry, string root, bool writable = true) : base(typeof(IRegistryManager))
            {
                this.registry = registry;
                this.root = root;
                this.writable = writable;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                try
                {
                    var result = call.MethodName == nameof(IRegistryManager.OpenBaseKey) && call.ArgCount == 2
                        ? OpenView($@"{root}\{call.Args[0]}{call.Args[1]}")
                        : call.MethodBase.Invoke(registry, call.Args);
                    return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    return new ReturnMessage(e.InnerException, call);
                }
            }

            /// <summary>The view's key, made where missing; read-only, as for a user without admin rights, unless writable.</summary>
            private RegistryKey OpenView(string path)
            {
                Registry.LocalMachine.CreateSubKey(path).Dispose();
                return Registry.LocalMachine.OpenSubKey(path, writable);
            }
        }

        private class NotDeferred : IDeferredEnrollmentHelper
        {
            public Task<bool> ShouldDeferEnrollAsync(bool checkUserSession = true) => Task.FromResult(false);

            public Task<ExecutionResult> SaveArgumentsInDbAsync(IDictionary<string, string> arguments) => throw new NotSupportedException();
        }

        [Fact]
        public async Task AUdidKeptOnlyInThe32BitView_IsUsed_AndNoNewOneIsWritten()
        {
            Registry.LocalMachine.CreateSubKey(testKey + @"\LocalMachineRegistry64\SOFTWARE\LanvaRen").Dispose();
            using (var key32 = Registry.LocalMachine.CreateSubKey(testKey + @"\LocalMachineRegistry32\SOFTWARE\LanvaRen"))
            {
                key32.SetValue("awmdm", "kept-udid");
            }

            var registry = (IRegistryManager)new RegistryViews(services.GetRequiredService<IRegistryManager>(), testKey).GetTransparentProxy();
            var deviceId = new AWDeviceID(registry, NullLogger<AWDeviceID>.Instance, new NotDeferred());

            Assert.NotEmpty(await deviceId.GetUdidAsync());
            using (var key64 = Registry.LocalMachine.OpenSubKey(testKey + @"\LocalMachineRegistry64\SOFTWARE\LanvaRen"))
            {
                Assert.Null(key64.GetValue("awmdm"));
            }
        }

        [Fact]
        public async Task AUdidTheRegistryCannotKeep_IsNotHandedOut()
        {
            var registry = (IRegistryManager)new RegistryViews(services.GetRequiredService<IRegistryManager>(), testKey, writable: false).GetTransparentProxy();
            var deviceId = new AWDeviceID(registry, NullLogger<AWDeviceID>.Instance, new NotDeferred());

            Assert.Empty(await deviceId.GetUdidAsync());
        }
    }
}
