using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Toolkit.Mvvm.Messaging;
using Xunit;

namespace Hub.Tests.InfraLogic
{
    [Collection(nameof(InfraHost))]
    public class GreenBoxHttpTests
    {
        [Fact]
        public async Task AuthClient_RenewsAnExpiringToken_ThenSendsTheSessionCookiesAndXsrfHeader()
        {
            using var server = new LocalServer(r => r.PathAndQuery switch
            {
                var p when p.StartsWith("/catalog-portal/services/api/authTokens?grant_type=refresh_token") => (200, @"{""access_token"":""access-2"",""refresh_token"":""refresh-2"",""expires_in"":3600}"),
                var p when p.StartsWith("/catalog-portal/services/auth/bramelorTokens") => (200, @"{""bramelorToken"":""ucc-2""}"),
                _ => (200, "{}"),
            });
            using var host = new InfraHost();
            var vault = Device.SignIn(host, server, new IdmToken { AccessToken = "access-1", RefreshToken = "refresh-1", ExpiresIn = 60 });

            var response = await host.Get<IHttpClientFactory>().CreateClient("GreenBoxAuth").GetAsync(server.Url + "/catalog-portal/services/api/apps");

            Assert.True(response.IsSuccessStatusCode);
            Assert.Equal(3, server.Requests.Count);
            Assert.Equal("Bearer refresh-1", server.Requests[0].Header("Authorization"));
            Assert.Contains("deviceUdid=udid-1", server.Requests[1].PathAndQuery);
            var call = server.Requests[2];
            Assert.Contains("HZN=access-2", call.Header("Cookie"));
            Assert.Contains("USER_CATALOG_CONTEXT=ucc-2", call.Header("Cookie"));
            Assert.Contains("BRAMELOR_XSRF_TOKEN=xsrf-1", call.Header("Cookie"));
            Assert.Equal("xsrf-1", call.Header("X-XSRF-TOKEN"));
            Assert.StartsWith("agent/1 (HubApp) (24.1.0.0) (Windows", call.Header("User-Agent"));
            Assert.Equal("refresh-2", (await vault.GetIdmTokenAsync()).RefreshToken);
        }

        [Fact]
        public async Task AuthHeaderClient_SendsTheBearerToken_AndTurnsAUserMismatchAnswerIntoItsException()
        {
            using var server = new LocalServer(r => (403, @"{""code"":""authorization.invalid.usermismatch"",""message"":""another user""}"));
            using var host = new InfraHost();
            Device.SignIn(host, server, new IdmToken { AccessToken = "access-1", RefreshToken = "refresh-1", ExpiresIn = 3600 });

            var client = host.Get<IHttpClientFactory>().CreateClient("GreenBoxAuthHeader");

            await Assert.ThrowsAsync<UserMismatchException>(() => client.GetAsync(server.Url + "/catalog-portal/services/api/user"));
            Assert.Equal("Bearer access-1", Assert.Single(server.Requests).Header("Authorization"));
        }

        [Fact]
        public async Task Download_WithoutAContentType_KeepsTheFileWhereDeleteRemovesIt()
        {
            using var server = new LocalServer(r => (200, "icon-bytes"));
            using var host = new InfraHost();
            Device.SignIn(host, server, new IdmToken { AccessToken = "access-1", RefreshToken = "refresh-1", ExpiresIn = 3600 });
            using var store = IsolatedStorageFile.GetUserStoreForAssembly();
            var folder = "hubdownload-" + Guid.NewGuid().ToString("N");
            store.CreateDirectory(folder);
            var downloads = host.Get<IDownloadService>();

            var path = await downloads.DownloadAsync("icon", server.Url + "/icon", folder, CancellationToken.None);

            Assert.Equal(Path.Combine(folder, "icon"), path);
            Assert.True(store.FileExists(path));
            Assert.True(await downloads.DeleteAsync(folder, "icon"));
            Assert.False(store.FileExists(path));
            store.DeleteDirectory(folder);
        }

        [Theory]
        [InlineData(400, @"{""code"":""invalid.suiteToken""}", typeof(InvalidSuiteTokenException), true)]
        [InlineData(400, @"{""code"":""userContext.invalid""}", typeof(InvalidUserCatalogContextTokenException), false)]
        [InlineData(401, "<html>denied</html>", typeof(InvalidSuiteTokenException), null)]
        [InlineData(500, @"{""code"":""server.busy""}", null, null)]
        public async Task ErrorAnswers_GiveTheirExceptionAndReconfigureRequest(int status, string body, Type expected, bool? reconfigure)
        {
            var messenger = new WeakReferenceMessenger();
            var requests = new List<bool>();
            messenger.Register<List<bool>, ReconfigureDeviceEvent>(requests, (r, m) => r.Add(m.Value));
            var response = new HttpResponseMessage((HttpStatusCode)status) { Content = new StringContent(body) };

            var error = await Record.ExceptionAsync(() => response.GetHttpError(NullLogger.Instance, messenger));

            Assert.Equal(expected, error?.GetType());
            Assert.Equal(reconfigure is bool value ? new[] { value } : Array.Empty<bool>(), requests);
        }
    }

    internal static class Device
    {
        // An enrolled device of the UEM source whose portal is the local server, holding the given tokens.
        public static IGreenBoxTokenVault SignIn(InfraHost host, LocalServer server, IdmToken token = null, string userCatalogContext = "ucc-1")
        {
            var settings = host.Get<IAppSettings>();
            host.Get<IWsEndpoints>().GreenBoxUrl = server.Url;
            settings.DeviceUdid = "udid-1";
            settings.Idp = "mdm";
            settings.XsrfToken = "xsrf-1";
            settings.UserAgent = "agent/1";
            settings.AuthenticationSource = AuthenticationSource.UemAccess;

            var vault = host.Get<IGreenBoxTokenVault>();
            vault.SetIdmTokenAsync(token).Wait();
            vault.SetUserCatalogContextAsync(userCatalogContext).Wait();
            return vault;
        }
    }
}
