using System;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Interop.Wrappers;
using EvviNo.Hub.SfdAgent.Security;
using Microsoft.Win32.SafeHandles;
using Xunit;

namespace Agent.Tests.SfdAgentInterop
{
    /// <summary>
    /// The agent's state lives in the registry (Mono's registry here) under its own key; settings,
    /// flags and policies are kept there through the store.
    /// </summary>
    [Collection("AgentRegistry")]
    public class StateStoreTests : IDisposable
    {
        private readonly StateStore store;

        public StateStoreTests()
        {
            var advApi32 = new AdvApi32Wrapper();
            StateStore.SetFirstRun(true);
            store = new StateStore(new AccessControl(advApi32), advApi32, new SystemProcess());
        }

        public void Dispose()
        {
            store.DeleteStore("Common");
            store.DeleteStore("Policy");
            store.DeleteStore("Tests");
            store.DeleteStore("Archive");
        }

        [Fact]
        public void SettingsFeatureFlagsAndPoliciesAreKeptInTheStore()
        {
            var settings = new Settings(store);
            var features = new FeatureFlags(settings, new SfdFlags(store), new SystemProcess());

            Assert.False(features.IsSfxEnabled);
            Assert.True(features.SetSfxEnabled(true));
            Assert.True(features.IsSfxEnabled);
            Assert.True(settings.SetValue("Count", 7u));
            Assert.True(settings.GetValue("Count", out uint count));
            Assert.Equal(7u, count);
            Assert.True(features.ClearFeatureFlag("Feature.Sfx"));
            Assert.False(features.IsFeatureEnabledOrDisabled("Feature.Sfx"));

            var policies = new SfdPolicies(store);
            var app = Guid.NewGuid();
            Assert.True(policies.SetPolicyValue(SfdConstants.PolicyNames.KeepApps, app, true));
            Assert.True(policies.IsPolicySet(SfdConstants.PolicyNames.KeepApps, app));
            Assert.False(policies.IsPolicySet(SfdConstants.PolicyNames.KeepApps));
            Assert.True(policies.ClearPolicy(SfdConstants.PolicyNames.KeepApps, app));
            Assert.False(policies.IsPolicySet(SfdConstants.PolicyNames.KeepApps, app));
        }

        [Fact]
        public void FlagsCarryTheTimeTheyWereSetAndExpire()
        {
            var flags = new SfdFlags(store);

            Assert.False(flags.CheckFlag("TestFlag"));
            Assert.True(flags.ClearFlag("TestFlag"));
            Assert.True(flags.SetFlag("TestFlag"));
            Assert.True(flags.CheckFlag("TestFlag", 60));
            Assert.True(flags.GetFlag("TestFlag", out var created));
            Assert.InRange(DateTime.UtcNow - created, TimeSpan.Zero, TimeSpan.FromMinutes(1));

            Assert.True(flags.SetFlag("TestFlag", DateTime.UtcNow.AddSeconds(-90)));
            Assert.True(flags.CheckFlag("TestFlag", 60, deleteOnTimeout: false));
            Assert.False(flags.CheckFlag("TestFlag", 60));
            Assert.False(flags.HasFlag("TestFlag"));
        }

        [Fact]
        public void StoreOpensForWritingAsTheProcessItRunsIn()
        {
            var advApi32 = new AdvApi32Wrapper();
            StateStore.SetFirstRun(true);
            var processStore = new StateStore(new AccessControl(advApi32), advApi32, new EvviNo.Hub.SfdAgent.Security.WindowsIdentity(advApi32, new NTDllWrapper()));

            Assert.True(processStore.OpenOrCreateRecord("Tests", "App", out var record));
            record.Dispose();
        }

        [Fact]
        public void RecordsKeepTypedValuesAndChildren()
        {
            Assert.False(store.OpenRecord("Tests", "Missing", true, out _));
            Assert.True(store.OpenOrCreateRecord("Tests", "App", out var record));
            using (record)
            {
                Assert.True(record.SetValue("Status", OperationStatusValue.Large));
                Assert.True(record.SetValue("Size", 5000000000L));
                Assert.True(record.SetValue("Name", "app"));
                using (record.GetOrCreateRecord("Child"))
                {
                }
            }

            Assert.True(store.OpenRecord("Tests", "App", true, out record));
            using (record)
            {
                Assert.Equal(OperationStatusValue.Large, record.GetValue<OperationStatusValue>("Status"));
                Assert.Equal(5000000000L, record.GetValue<long>("Size"));
                Assert.Equal("app", record.GetValue<string>("Name"));
                Assert.False(record.HasValue("Other"));
                // Registry names are case-insensitive (Mono's registry lower-cases key names).
                Assert.Equal("Child", record.GetRecords(true).Single().Name, ignoreCase: true);
            }

            Assert.True(store.DeleteRecord("Tests", "App"));
            Assert.False(store.OpenRecord("Tests", "App", true, out _));
        }

        [Fact]
        public void ADeletedRecordIsGoneAndStaysGone()
        {
            Assert.True(store.OpenOrCreateRecord("Tests", "App", out var record));
            record.Dispose();
            Assert.True(store.OpenRecord("Tests", "App", false, out record));
            using (record)
            {
                Assert.True(record.Delete());
                Assert.False(record.Exists());
            }

            // A record opened to be created is not created again when it is disposed after its delete.
            Assert.True(store.OpenOrCreateRecord("Tests", "App", out record));
            using (record)
            {
                Assert.True(record.Delete());
            }

            Assert.False(store.OpenRecord("Tests", "App", true, out _));
        }

        [Fact]
        public void AMovedRecordIsInOneOfTheStores()
        {
            Assert.True(store.OpenOrCreateRecord("Tests", "App", out var record));
            using (record)
            {
                Assert.True(record.SetValue("Name", "app"));
            }

            Assert.True(store.OpenStore("Tests", false, false, out var source));
            using (source)
            {
                // Where the copy fails (Mono has no RegCopyTree) the record stays where it was.
                var moved = store.MoveRecord(source, "Archive", "App");

                Assert.Equal(!moved, store.OpenRecord("Tests", "App", true, out record));
                record?.Dispose();
                Assert.Equal(moved, store.OpenRecord("Archive", "App", true, out record) && record.HasValue("Name"));
                record?.Dispose();
            }
        }

        private enum OperationStatusValue : uint
        {
            Large = 0x80000902,
        }

        private sealed class SystemProcess : IWindowsIdentity
        {
            public bool GetCurrentProcessSid(out SecurityIdentifier sid) { sid = Sids.System; return true; }
            public bool IsRunningAsAdministrator() => true;
            public bool ActiveSessionExists() => throw new NotSupportedException();
            public bool GetUserOrProcessSid(string sddlForm, out SecurityIdentifier sid) => throw new NotSupportedException();
            public bool GetUserOrProcessSid(string sddlForm, out SecurityIdentifier sid, out SafeAccessTokenHandle accessTokenHandle) => throw new NotSupportedException();
            public bool GetUserOrSystemSid(string sddlForm, out SecurityIdentifier sid) => throw new NotSupportedException();
            public bool QueryUserLoggedOn(string sddlForm, out SecurityIdentifier sid) => throw new NotSupportedException();
            public bool GetCurrentProcessSid(TokenAccessLevels accessLevels, out SecurityIdentifier sid) => throw new NotSupportedException();
            public uint GetTokenIntegrityRid(SafeAccessTokenHandle tokenHandle) => throw new NotSupportedException();
            public bool GetElevatedTokenForAdmin(SafeAccessTokenHandle tokenHandle, out SafeAccessTokenHandle linkedTokenHandle) => throw new NotSupportedException();
            public SafeAccessTokenHandle CreateElevatedUserTokenUnsafe(SafeAccessTokenHandle hUserToken) => throw new NotSupportedException();
            public bool IsRunningAsSystem() => true;
            public bool GetProcessToken(TokenAccessLevels accessLevels, out SafeAccessTokenHandle tokenHandle) => throw new NotSupportedException();
            public bool CreateProcessAsUser(SafeAccessTokenHandle hToken, string lpApplicationName, string lpCommandLine, SecurityAttributes lpProcessAttributes, SecurityAttributes lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags, nint lpEnvironment, string lpCurrentDirectory, StartupInfo lpStartupInfo, out ProcessInformation lpProcessInformation) => throw new NotSupportedException();
        }
    }
}
