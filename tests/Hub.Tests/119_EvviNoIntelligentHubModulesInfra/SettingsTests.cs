using System;
using System.IO;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using Xunit;

namespace Hub.Tests.InfraLogic
{
    [Collection(nameof(InfraHost))]
    public class SettingsTests
    {
        [Fact]
        public void AppSettings_AreKeptInTheHubDatabase_AndReadBackAfterARestart()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hubinfra-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                using (var host = new InfraHost(folder))
                {
                    var settings = host.Get<IAppSettings>();
                    settings.GroupId = "group-7";
                    settings.IsDeviceEnrolled = true;
                    settings.AuthenticationSource = AuthenticationSource.Ws1Access;
                    settings.AuthenticationProvider = AuthenticationProvider.Mdm;
                    host.Get<IWsEndpoints>().GreenBoxUrl = "https://portal.example/";
                }

                using (var host = new InfraHost(folder))
                {
                    var settings = host.Get<IAppSettings>();
                    Assert.Equal("group-7", settings.GroupId);
                    Assert.True(settings.IsDeviceEnrolled);
                    Assert.Equal(AuthenticationSource.Ws1Access, settings.AuthenticationSource);
                    Assert.Equal(AuthenticationProvider.Mdm, settings.AuthenticationProvider);
                    Assert.Equal("https://portal.example", host.Get<IWsEndpoints>().GreenBoxUrl);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Theory]
        [InlineData("mdm", AuthenticationProvider.Mdm)]
        [InlineData("workspace", AuthenticationProvider.Vidm)]
        public async Task AdapterInfo_StoresTheMdmSection_AndItsIdentityProviderPicksTheAuthenticationProvider(string adapter, AuthenticationProvider expected)
        {
            using var server = new LocalServer(r => (200, $@"{{""idp"":{{""authProviderAdapter"":""{adapter}""}},""mdm"":{{""productName"":""console""}}}}"));
            using var host = new InfraHost();
            Device.SignIn(host, server, new IdmToken { AccessToken = "access-1", RefreshToken = "refresh-1", ExpiresIn = 3600 });

            await host.Get<IServiceConfigurationService>().GetAndSetAdapterInfoAsync();

            var settings = host.Get<IAppSettings>();
            Assert.Equal("/catalog-portal/services/api/user/adapters", Assert.Single(server.Requests).PathAndQuery);
            Assert.Equal(expected, settings.AuthenticationProvider);
            Assert.Equal("console", settings.GreenBoxAdapter.Mdm.ProductName);
        }
    }
}
