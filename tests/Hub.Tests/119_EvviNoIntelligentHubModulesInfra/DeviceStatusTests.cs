using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Hub.Tests.InfraLogic
{
    [Collection(nameof(InfraHost))]
    public class DeviceStatusTests
    {
        [Theory]
        [InlineData(true, ToggleValueType.ForceEnabled, AuthenticationSource.Ws1Access, "workspace", true)]
        [InlineData(true, ToggleValueType.ContextDisabled, AuthenticationSource.UemAccess, "workspace", false)]
        [InlineData(false, ToggleValueType.ForceEnabled, AuthenticationSource.UemAccess, "mdm", true)]
        public async Task AgentStatus_IsStored_AndTheAccessServiceOfItsSourceConfiguresTheDevice(bool vidm, ToggleValueType hubServices, AuthenticationSource source, string idp, bool keepsTenant)
        {
            using var server = new LocalServer(r => (404, string.Empty));
            var status = new DeviceStatus { IsDeviceEnrolled = true, Udid = "udid-9", TenantUrl = server.Url + "/", IsVidmConfigured = vidm, HubServices = hubServices };
            var configured = new List<(AuthenticationSource, DeviceStatus)>();
            using var host = new InfraHost(configure: s =>
            {
                s.AddSingleton(Fake<IHubClientPlatformCommunicationOperations>.With((m, a) => m.ReturnType == typeof(Task<DeviceStatus>) ? Task.FromResult(status) : null));
                s.AddSingleton(Fake<IDeviceProfileFactory>.With((m, a) => Fake<IDeviceAccessService>.With((c, d) =>
                {
                    configured.Add(((AuthenticationSource)a[0], (DeviceStatus)d[0]));
                    return Task.CompletedTask;
                })));
            });

            Assert.True(await host.Get<IDeviceStatusService>().GetDeviceStatus());

            var settings = host.Get<IAppSettings>();
            Assert.True(settings.IsDeviceEnrolled);
            Assert.Equal("udid-9", settings.MdmUdid);
            Assert.Equal(idp, settings.Idp);
            Assert.Equal(keepsTenant ? server.Url : string.Empty, host.Get<IWsEndpoints>().GreenBoxUrl);
            Assert.Equal(source, Assert.Single(configured).Item1);
        }

        [Fact]
        public async Task AgentWithoutStatus_GivesFalse_AndAnUnenrolledDeviceKeepsItsPortal()
        {
            DeviceStatus status = null;
            using var host = new InfraHost(configure: s => s.AddSingleton(Fake<IHubClientPlatformCommunicationOperations>.With((m, a) => m.ReturnType == typeof(Task<DeviceStatus>) ? Task.FromResult(status) : null)));
            host.Get<IWsEndpoints>().GreenBoxUrl = "https://portal.example";

            Assert.False(await host.Get<IDeviceStatusService>().GetDeviceStatus());

            status = new DeviceStatus { IsDeviceEnrolled = false, Udid = "udid-9", TenantUrl = "https://other.example" };
            Assert.True(await host.Get<IDeviceStatusService>().GetDeviceStatus());
            Assert.False(host.Get<IAppSettings>().IsDeviceEnrolled);
            Assert.Equal("udid-9", host.Get<IAppSettings>().MdmUdid);
            Assert.Equal("https://portal.example", host.Get<IWsEndpoints>().GreenBoxUrl);
        }
    }
}
