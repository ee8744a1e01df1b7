using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Console.Settings;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.Enums;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.IntelligentHub.App.WinUI.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Logic.DI;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Security;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Services;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Settings;
using EvviNo.IntelligentHub.Storage.Contract;
using EvviNo.IntelligentHub.Storage.LiteDb;
using EvviNo.IntelligentHub.Storage.LiteDb.Wrapper;
using EvviNo.Sdk.Security;
using EvviNo.Sdk.Security.KeyManagement;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using Xunit;

namespace Hub.Tests.InfraLogic
{
    // The hosts open LiteDb contexts, whose repositories configure LiteDB's global mapper as they are
    // built; that is not safe while another test builds one, so these tests run apart from the others.
    [CollectionDefinition(nameof(InfraHost), DisableParallelization = true)]
    public class InfraHostCollection
    {
    }

    [Collection(nameof(InfraHost))]
    public class InfraLogicModuleTests
    {
        [Fact]
        public void Factories_PickTheServicesOfTheConfiguredAuthenticationSource()
        {
            using var host = new InfraHost();
            var settings = host.Get<IAppSettings>();
            var authenticationFactory = host.Get<IAuthenticationServiceFactory>();
            var profileFactory = host.Get<IDeviceProfileFactory>();

            settings.AuthenticationSource = AuthenticationSource.UemAccess;
            Assert.IsType<HubServicesAuthService>(authenticationFactory.GetAuthenticationService());
            Assert.IsType<HubServicesAuthenticationApi>(host.Get<IAuthenticationApiFactory>().GetAuthenticationApi());
            settings.AuthenticationSource = AuthenticationSource.Ws1Access;
            Assert.IsType<VidmAuthenticationService>(authenticationFactory.GetAuthenticationService());
            Assert.IsType<VidmAuthenticationApi>(host.Get<IAuthenticationApiFactory>().GetAuthenticationApi());
            settings.AuthenticationSource = AuthenticationSource.Unknown;
            Assert.Null(authenticationFactory.GetAuthenticationService());

            Assert.IsType<UemAccessService>(profileFactory.GetAcessService(AuthenticationSource.UemAccess));
            Assert.IsType<Ws1AccessService>(profileFactory.GetAcessService(AuthenticationSource.Ws1Access));
        }
    }

    /// <summary>
    /// The Hub app's container as the app builds it: 065's registration, the app's own lines for the
    /// infra types (its AppStartupModule, DbConfigurationModule and EnrollmentModule), a LiteDb file in
    /// a temporary folder, and fakes for what the app's pages, the agent's pipe and Windows provide.
    /// </summary>
    internal sealed class InfraHost : IDisposable
    {
        private readonly bool ownsFolder;

        public InfraHost(string folder = null, Action<IServiceCollection> configure = null)
        {
            ownsFolder = folder == null;
            Folder = folder ?? Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hubinfra-" + Guid.NewGuid().ToString("N"))).FullName;
            Keys = FileKeys(Folder);

            var services = new ServiceCollection();
            services.AddLogging();
            services.AddSingleton<IMessenger>(Messenger);
            services.RegisterInfraLogicTypes();
            services.AddGreenBoxHttpClient();

            services.AddSingleton<IGreenBoxSettings>(p => p.GetService<IAppSettings>());
            services.AddSingleton<IDeviceSettings>(p => p.GetService<IAppSettings>());
            services.AddTransient<IGreenBoxTokenVault, GreenBoxTokenVault>();
            services.AddTransient<IGreenBoxEndpoints, GreenBoxEndpoints>();
            services.AddTransient<IAwEndpoints>(p => new AwEndpoints(p.GetService<ISettingsCache>(), true));
            services.AddSingleton<IVidmAuthenticationApi, VidmAuthenticationApi>();
            services.AddSingleton<IHubServicesAuthenticationApi, HubServicesAuthenticationApi>();
            services.AddSingleton<IAuthenticationApiFactory, AuthenticationApiFactoryMicrosoftDependecyInjection>();
            services.AddSingleton<ITokenValidatorService, TokenValidatorService>();
            services.AddTransient<ITenantCustomizationService, TenantCustomizationService>();
            services.AddTransient<IFeatureCustomizationApi, FeatureCustomizationApi>();
            services.AddTransient<IWebAccountService, WebAccountService>();
            services.AddSingleton<IIntelligentHubDbContextFactory>(p => new IntelligentHubLiteDbContextFactory(
                p.GetService<ILogger<IntelligentHubLiteDbContextFactory>>(), p.GetService<ILoggerFactory>(), p.GetService<IDbConfiguration>(), Keys, new FileSystemWrapper()));
            services.AddSingleton<IDbConfiguration>(p => new LiteDbConfiguration(Keys, p.GetService<ILogger<LiteDbConfiguration>>(), Folder, new FileSystemWrapper(), "IntelligentHub.litedb"));

            services.AddSingleton(MemoryTokenVault());
            services.AddSingleton(Fake<ISystemInfo>.With((m, a) => m.Name == "get_OsName" ? "Windows" : null));
            services.AddSingleton(Fake<IPackageInfo>.With((m, a) => m.Name == "get_ApplicationVersion" ? "24.1.0.0" : null));
            void Stand<T>() where T : class => services.AddSingleton(Fake<T>.With());
            Stand<ITokenService>();
            Stand<IHubClientPlatformCommunicationOperations>();
            Stand<IErrorMessageDialogService>();
            Stand<IHubConfigurationsService>();
            Stand<IBrandingService>();
            Stand<IAccountDetailService>();
            Stand<IStorageOperations>();
            Stand<INavigationService>();
            Stand<IUIDispatcher>();

            configure?.Invoke(services);
            Provider = services.BuildServiceProvider();
        }

        public string Folder { get; }

        public IKeyManager2 Keys { get; }

        public WeakReferenceMessenger Messenger { get; } = new WeakReferenceMessenger();

        public ServiceProvider Provider { get; }

        public T Get<T>() => Provider.GetRequiredService<T>();

        public void Dispose()
        {
            Provider.Dispose();
            if (ownsFolder)
            {
                Directory.Delete(Folder, true);
            }
        }

        // The key store, in the file the app's KeyManager uses (the database counts as lost without
        // it): that KeyManager protects the file with DPAPI, which .NET has on Windows only.
        private static IKeyManager2 FileKeys(string folder)
        {
            var file = Path.Combine(folder, "KSAFJLEF");
            return Fake<IKeyManager2>.With((m, a) => m.Name switch
            {
                "RetrieveKeySetAsync" => Task.FromResult<IKeySet>(File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split(' ')).Where(f => f[0] == (string)a[0]).Select(f => new KeySet { KeyAsString = f[1], IvAsString = f[2] }).FirstOrDefault() : null),
                "StoreKeyAsync" => File.AppendAllLinesAsync(file, new[] { $"{a[0]} {((IKeySet)a[1]).KeyAsString} {((IKeySet)a[1]).IvAsString}" }),
                "GenerateKey" => RandomNumberGenerator.GetBytes((int)(uint)a[0]),
                _ => null,
            });
        }

        // The token vault: the app's SecureTokenVault keeps its keys in the same DPAPI key store.
        private static ITokenVault MemoryTokenVault()
        {
            var values = new ConcurrentDictionary<string, string>();
            return Fake<ITokenVault>.With((m, a) => m.Name switch
            {
                "GetAsync" => Task.FromResult(values.TryGetValue((string)a[0], out var v) ? v : string.Empty),
                "InsertAsync" or "UpdateAsync" => Task.FromResult((values[(string)a[0]] = (string)a[1]) != null),
                "RemoveAsync" => Task.FromResult(values.TryRemove((string)a[0], out _)),
                _ => null,
            });
        }
    }

    /// <summary>
    /// An interface whose members answer through the given function, or with their type's default
    /// (a completed task for async members).
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        private Func<MethodInfo, object[], object> answer;

        public static T With(Func<MethodInfo, object[], object> answer = null)
        {
            var proxy = Create<T, Fake<T>>();
            ((Fake<T>)(object)proxy).answer = answer;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var result = answer?.Invoke(method, args);
            var type = method.ReturnType;
            if (result != null || type == typeof(void))
            {
                return result;
            }

            if (type == typeof(Task))
            {
                return Task.CompletedTask;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var inner = type.GenericTypeArguments[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(inner)
                    .Invoke(null, new[] { inner.IsValueType ? Activator.CreateInstance(inner) : null });
            }

            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }

    /// <summary>
    /// A plain HTTP server on the loopback address that answers every request through the given
    /// function and keeps what it received.
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Func<Received, (int Status, string Body)> answer;

        public LocalServer(Func<Received, (int Status, string Body)> answer)
        {
            this.answer = answer;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
            probe.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            _ = Task.Run(ServeAsync);
        }

        public string Url { get; }

        public List<Received> Requests { get; } = new List<Received>();

        public void Dispose() => listener.Close();

        private async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }

                var request = context.Request;
                using var reader = new StreamReader(request.InputStream);
                var received = new Received(request.HttpMethod, request.Url.PathAndQuery, request.Headers.AllKeys.ToDictionary(k => k, k => request.Headers[k], StringComparer.OrdinalIgnoreCase), await reader.ReadToEndAsync());
                lock (Requests)
                {
                    Requests.Add(received);
                }

                var (status, body) = answer(received);
                context.Response.StatusCode = status;
                var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        }

        public sealed record Received(string Method, string PathAndQuery, Dictionary<string, string> Headers, string Body)
        {
            public string Header(string name) => Headers.TryGetValue(name, out var value) ? value : null;
        }
    }
}
