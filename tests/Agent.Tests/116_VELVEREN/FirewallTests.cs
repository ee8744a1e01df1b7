using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using VELVEREN.Windows.SystemAndSecurity.Firewall;
using Xunit;

namespace Agent.Tests.SystemAndSecurity
{
    /// <summary>
    /// The firewall status of each network profile, as the firewall profile switches it.
    /// </summary>
    public class FirewallTests
    {
        [Fact]
        public void UpdateStatus_SwitchesTheFirewallOfTheMatchingProfile()
        {
            var policy = new RecordingPolicy();
            var firewall = policy.CreateFirewallUtil();

            firewall.UpdateStatus(FirewallProfileType.Private, true, needToRefresh: false);
            firewall.UpdateStatus(FirewallProfileType.Public, false, needToRefresh: false);
            firewall.UpdateStatus(FirewallProfileType.Domain, true, needToRefresh: false);

            // NET_FW_PROFILE2_PRIVATE = 2, NET_FW_PROFILE2_PUBLIC = 4, NET_FW_PROFILE2_DOMAIN = 1.
            Assert.Equal(new[] { (2, true), (4, false), (1, true) }, policy.Switched);
        }

        [Fact]
        public void UpdateStatus_WithRefresh_UsesTheSystemPolicy_NotAStaleOne()
        {
            var stale = new RecordingPolicy();

            // Here no system firewall policy can be created: nothing is switched and nothing is thrown.
            stale.CreateFirewallUtil().UpdateStatus(FirewallProfileType.Private, true);

            Assert.Empty(stale.Switched);
        }

        /// <summary>
        /// Records what is set on the firewall policy. The policy interface is an embedded interop type of the part,
        /// which other assemblies cannot name, so it is taken from the constructor that accepts it.
        /// </summary>
        private sealed class RecordingPolicy : RealProxy
        {
            private static readonly System.Reflection.ConstructorInfo Constructor =
                typeof(FirewallUtil).GetConstructors().Single(c => c.GetParameters().Length == 2);

            public RecordingPolicy()
                : base(Constructor.GetParameters()[1].ParameterType)
            {
            }

            public List<(int, bool)> Switched { get; } = new List<(int, bool)>();

            public FirewallUtil CreateFirewallUtil() =>
                (FirewallUtil)Constructor.Invoke(new object[] { Microsoft.Extensions.Logging.Abstractions.NullLogger<FirewallUtil>.Instance, GetTransparentProxy() });

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Switched.Add(((int)call.Args[0], (bool)call.Args[1]));
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
