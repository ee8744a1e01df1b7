using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.NativeEnrollment;
using VELVEREN.Win32.NativeEnrollment.Helper;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.MDMRegistration;
using Xunit;

namespace Agent.Tests.NativeEnrollment
{
    /// <summary>
    /// The native enrollment program's jobs as its Main joins them: the MDM enrollment through the
    /// registered enrollment handler (a recording stand-in for Windows' MDM registration) and the
    /// BitLocker To Go PIN rules of its password page.
    /// </summary>
    public class NativeEnrollmentTests
    {
        private readonly List<(string Upn, string Uri, string Token)> registrations = new List<(string, string, string)>();

        private void Register(Func<DmEnrollmentCode> answer)
        {
            var handler = StandIn<IDmEnrollmentHandler>.Of((name, args) =>
            {
                registrations.Add(((string)args[0], (string)args[1], (string)args[2]));
                return answer();
            });
            ServiceProviderHandle.ServiceProvider = new ServiceCollection()
                .AddLogging()
                .AddSingleton(handler)
                .AddNativeEnrollmentDependencies()
                .BuildServiceProvider();
        }

        [Fact]
        public void EnrollDm_RegistersTheDeviceWithTheStagingAddressWhenNoEmailIsGiven()
        {
            Register(() => DmEnrollmentCode.Success);

            var code = NativeDmEnrollmentHelper.HandleDmClientEnrollment("token", "https://uem.test/discovery", " ");

            Assert.Equal(DmEnrollmentCode.Success, code);
            Assert.Equal(("staging@enrollment.example", "https://uem.test/discovery", "token"), Assert.Single(registrations));
        }

        [Fact]
        public void EnrollDm_AFailingRegistration_GivesTheCustomRegistrationErrorCode()
        {
            Register(() => throw new InvalidOperationException("mdmregistration unavailable"));

            var code = NativeDmEnrollmentHelper.HandleDmClientEnrollment("token", "https://uem.test/discovery", "user@uem.test");

            Assert.Equal(DmEnrollmentCode.CustomMDMServiceRegistrationError, code);
            Assert.Equal("user@uem.test", Assert.Single(registrations).Upn);
        }

        [Fact]
        public void BitlockerToGoPin_RefusesRepeatedGroupsAndRuns_AndTakesOthers()
        {
            Assert.False(BitlockerToGoHelper.HasValidPattern("121212"));
            Assert.False(BitlockerToGoHelper.HasValidPattern("1234"));
            Assert.False(BitlockerToGoHelper.HasValidPattern("4321"));
            Assert.False(BitlockerToGoHelper.HasValidPattern("112233"));
            Assert.True(BitlockerToGoHelper.HasValidPattern("1213"));
            Assert.True(BitlockerToGoHelper.HasValidPattern("135790"));
        }

        /// <summary>
        /// Answers an interface's calls by member name.
        /// </summary>
        private class StandIn<T> : RealProxy
        {
            private readonly Func<string, object[], object> answer;

            private StandIn(Func<string, object[], object> answer) : base(typeof(T)) => this.answer = answer;

            public static T Of(Func<string, object[], object> answer) => (T)new StandIn<T>(answer).GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                try
                {
                    return new ReturnMessage(answer(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
                }
                catch (Exception e)
                {
                    return new ReturnMessage(e, call);
                }
            }
        }
    }
}
