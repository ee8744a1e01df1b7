using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Agent.Tests.DorriVel;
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
            var rest = StandIn<IUemSecureRestClient>.Of((name, args) =>
            {
                asked = (string)args[0];
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent($"{{\"UserUuid\":\"{userUuid}\",\"DeviceStagingType\":0}}") });
            });
            var helper = StandIn<IHelper>.Of((name, args) => name == nameof(IHelper.GetServerName) ? "uem.test" : (object)Task.FromResult(string.Empty));
            var device = StandIn<IUnifiedHandler>.Of((name, args) => name == nameof(IUnifiedHandler.FetchDeviceUdidAsync)
                ? Task.FromResult("DEV-1")
                : (object)Task.FromResult(AgentBehaviourType.HubOnly));
            var users = StandIn<IUserMapBusiness>.Of((name, args) =>
            {
                if (name == nameof(IUserMapBusiness.SaveUserMappingAsync))
                {
                    saved.Add((UserMapModel)args[0]);
                    return Task.FromResult(true);
                }

                return Task.FromResult<UserMapModel>(null);
            });
            var settings = StandIn<IAgentSettingBusiness>.Of((name, args) => Task.FromResult(true));

            await new FetchUserInfo(rest, helper, device, users, settings, StandIn<IDmEnrollmentHandler>.Of((name, args) => null), NullLogger<FetchUserInfo>.Instance)
                .UpdateEnrollmentUserAsync();

            Assert.Equal("https://uem.test/deviceservices/awmdmsdk/v2/platform/12/uid/DEV-1/user", asked);
            var user = Assert.Single(saved);
            Assert.Equal((userUuid, UserState.Active, string.Empty), (user.UserUuid, user.Status, user.UserSid));
        }
    }
}
