using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.UserInfo;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    public class UserInfoTests
    {
        [Fact]
        public async Task HubOnlyEnrollmentWithoutUserSession_KeepsTheServersEnrollmentUserAsActive()
        {
            var userUuid = Guid.NewGuid().ToString();
            var saved = new List<UserMapModel>();
            string asked = null;
            var rest = Fake<IUemSecureRestClient>((name, args) =>
            {
                asked = (string)args[0];
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent($"{{\"UserUuid\":\"{userUuid}\",\"DeviceStagingType\":0}}") });
            });
            var helper = Fake<IHelper>((name, args) => name == nameof(IHelper.GetServerName) ? "uem.test" : (object)Task.FromResult(string.Empty));
            var device = Fake<IUnifiedHandler>((name, args) => name == nameof(IUnifiedHandler.FetchDeviceUdidAsync)
                ? Task.FromResult("DEV-1")
                : (object)Task.FromResult(AgentBehaviourType.HubOnly));
            var users = Fake<IUserMapBusiness>((name, args) =>
            {
                if (name == nameof(IUserMapBusiness.SaveUserMappingAsync))
                {
                    saved.Add((UserMapModel)args[0]);
                    return Task.FromResult(true);
                }

                return Task.FromResult<UserMapModel>(null);
            });
            var settings = Fake<IAgentSettingBusiness>((name, args) => Task.FromResult(true));

            await new FetchUserInfo(rest, helper, device, users, settings, Fake<IDmEnrollmentHandler>((name, args) => null), NullLogger<FetchUserInfo>.Instance)
                .UpdateEnrollmentUserAsync();

            Assert.Equal("https://uem.test/deviceservices/awmdmsdk/v2/platform/12/uid/DEV-1/user", asked);
            var user = Assert.Single(saved);
            Assert.Equal((userUuid, UserState.Active, string.Empty), (user.UserUuid, user.Status, user.UserSid));
        }

        private static T Fake<T>(Func<string, object[], object> answer) => (T)new Proxy(typeof(T), answer).GetTransparentProxy();

        private sealed class Proxy : RealProxy
        {
            private readonly Func<string, object[], object> answer;

            public Proxy(Type type, Func<string, object[], object> answer)
                : base(type) => this.answer = answer;

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return new ReturnMessage(answer(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
