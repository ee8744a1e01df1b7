using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Interop.Wrappers;
using EvviNo.Hub.SfdAgent.Security;
using Xunit;
using WindowsIdentity = EvviNo.Hub.SfdAgent.Security.WindowsIdentity;

namespace Agent.Tests.SfdAgentInterop
{
    public class SecurityTests
    {
        private static readonly SecurityIdentifier User = new SecurityIdentifier("S-1-5-21-1-2-3-1001");

        [Fact]
        public void StoresAreOpenedToTheirUsersOnly()
        {
            Assert.True(new AccessControl(new AdvApi32Wrapper()).GetRegistrySecurity(User, true, out var security));

            var rules = security.GetAccessRules(true, false, typeof(SecurityIdentifier)).Cast<RegistryAccessRule>().ToList();
            Assert.True(security.AreAccessRulesProtected);
            Assert.Equal(new[] { Sids.Administrators, Sids.System, Sids.CreatorOwner, User }.Select(s => s.Value).OrderBy(v => v), rules.Select(r => r.IdentityReference.Value).OrderBy(v => v));
            Assert.Equal(RegistryRights.ExecuteKey, rules.Single(r => r.IdentityReference == User).RegistryRights);

            Assert.Equal("S-1-5-21-1-2-3-1001", StateStore.GetStoreName(@"Software\LanvaRenMDM\AppDeploymentAgent\S-1-5-21-1-2-3-1001\Apps"));
            Assert.Equal(string.Empty, StateStore.GetStoreName(@"Software\Other\AppDeploymentAgent\Queue"));
            Assert.True(StateStore.GetAclUser("Queue", out var sid));
            Assert.Equal(Sids.Interactive, sid);
            Assert.True(StateStore.GetAclUser(User.Value, out sid));
            Assert.Equal(User, sid);
            Assert.False(StateStore.GetAclUser("Common", out sid));
            Assert.False(StateStore.GetAclUser("S-not-a-sid", out sid));
        }

        [Fact]
        public void UserSidsFallBackToTheSystem()
        {
            var identity = new WindowsIdentity(new AdvApi32Wrapper(), new NTDllWrapper());

            Assert.True(identity.GetUserOrSystemSid(null, out var sid));
            Assert.Equal(Sids.System, sid);
            Assert.True(identity.GetUserOrSystemSid(User.Value, out sid));
            Assert.Equal(User, sid);
            Assert.True(identity.GetUserOrProcessSid(User.Value, out sid));
            Assert.Equal(User, sid);
            Assert.False(identity.GetUserOrProcessSid("user", out sid));
            Assert.False(identity.QueryUserLoggedOn("user", out _));
        }

        [Fact]
        public void NativeStructuresHaveTheWindowsLayout()
        {
            var pointer = IntPtr.Size;
            Assert.Equal(pointer == 8 ? 104 : 68, Marshal.SizeOf(typeof(StartupInfo)));
            Assert.Equal(2 * pointer + 8, Marshal.SizeOf(typeof(ProcessInformation)));
            Assert.Equal(3 * pointer, Marshal.SizeOf(typeof(SecurityAttributes)));
            Assert.Equal(16u, TokenPrivilege.Size);
            Assert.Equal(pointer * 2, Marshal.SizeOf(typeof(TokenUser)));

            using (var startup = new StartupInfo())
            {
                startup.Desktop = @"winsta0\default";
                Assert.Equal(@"winsta0\default", startup.Desktop);
            }
        }
    }
}
