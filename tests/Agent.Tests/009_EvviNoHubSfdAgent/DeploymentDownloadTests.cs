using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.DI;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Deployment.Cache;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Schemas;
using EvviNo.Hub.SfdAgent.Security;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32.SafeHandles;
using Xunit;

namespace Agent.Tests.SfdAgent
{
    /// <summary>
    /// A deployment's download step, as the execution factory makes it: the app's content named by its content manifest
    /// comes from its web source into the app's cache, through the peer-cache downloader (stubs/NomadReference moves the
    /// bytes over HTTP).
    /// </summary>
    public class DeploymentDownloadTests
    {
        [Fact]
        public async Task TheDownloadStepFetchesTheAppContentIntoItsCache()
        {
            var content = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();
            using var server = ContentServer.Start(content);
            using var provider = new ServiceCollection().AddLogging().UseSfdAgent()
                .AddSingleton<IWindowsIdentity>(sp => new ServiceAccountIdentity(sp.GetRequiredService<EvviNo.Hub.SfdAgent.Security.WindowsIdentity>()))
                .AddSingleton<IKernel32>(sp => new PosixLinks(new EvviNo.Hub.SfdAgent.Interop.Wrappers.Kernel32Wrapper()))
                .BuildServiceProvider();

            Guid dmId = Guid.NewGuid(), cmId = Guid.NewGuid();
            var store = ActivatorUtilities.CreateInstance<DeploymentStore>(provider);
            Assert.True(store.AddContentManifestXml(Xml(new ContentManifest
            {
                Identity = new ContentManifestIdentity { Id = cmId.ToString("B") },
                Contents = new[]
                {
                    new ContentManifestContent
                    {
                        LocalName = "setup.bin", FileSize = content.Length.ToString(),
                        SHA256 = Convert.ToBase64String(System.Security.Cryptography.SHA256.Create().ComputeHash(content)),
                        Source = new[] { new ContentManifestContentSource { Type = "CDN", Value = server.Url + "setup.bin" } }
                    }
                }
            })));
            Assert.True(store.AddDeploymentManifestXml(Xml(new DeploymentManifest
            {
                Identity = new DeploymentManifestIdentity { Id = dmId.ToString("B"), Name = "App", Version = "1.0" },
                ContentManifest = new DeploymentManifestContentManifest { Id = cmId.ToString("B") }
            })));
            var cacheUtility = provider.GetRequiredService<ICacheUtility>();
            // The plan's cache step before this one makes the app's cache folder and its content manifest's record; its
            // folder ACLs need Windows, so here the test makes the folder and the record.
            Assert.True(cacheUtility.GetCacheRoot(true, out _));
            Assert.True(cacheUtility.GetCache(cmId, out var cache));
            Directory.CreateDirectory(cache);
            var stateStore = provider.GetRequiredService<IStateStore>();
            Assert.True(stateStore.OpenRecord("ContentManifests", cmId.AsString(), false, true, out var cmRecord));
            cmRecord.Dispose();

            // The operation and its plan as the operation queue makes them (it takes the deployment user's token first).
            using var operation = new OperationContext(dmId, OperationType.Install, stateStore);
            operation.CreateDeploymentServices(null);
            var plan = new DeploymentPlan(dmId, OperationType.Install, operation, null, provider.GetRequiredService<IDeploymentObjectCache>());
            operation.SetExecutionPlan(plan);
            var step = provider.GetRequiredService<IExecutionFactory>().GetExecution(plan, new ExecutionRecord
            {
                ExecutionId = ExecutionGuids.DownloadExecution, ManifestId = dmId, RootManifestId = dmId, Argument = (uint)ContentManifestContentTypes.All
            });

            var (result, _, success) = await step.ExecuteAsync(CancellationToken.None);

            Assert.Equal(0u, result);
            Assert.True(success);
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(cache, "setup.bin")));
            Assert.True(operation.DownloadedTime > DateTime.UtcNow.AddMinutes(-1));
        }

        private static string Xml<T>(T manifest)
        {
            using var writer = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(writer, manifest);
            return writer.ToString();
        }

        /// <summary>Serves one file over HTTP on a free localhost port.</summary>
        private sealed class ContentServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public string Url { get; private set; }

            public static ContentServer Start(byte[] content)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var server = new ContentServer { Url = $"http://localhost:{port}/app/" };
                server.listener.Prefixes.Add(server.Url);
                server.listener.Start();
                Task.Run(async () =>
                {
                    while (server.listener.IsListening)
                    {
                        var context = await server.listener.GetContextAsync();
                        context.Response.ContentLength64 = content.Length;
                        await context.Response.OutputStream.WriteAsync(content, 0, content.Length);
                        context.Response.Close();
                    }
                });
                return server;
            }

            public void Dispose() => listener.Close();
        }
    }


    /// <summary>The process identity as the agent's service has it (SYSTEM): Mono gives no SIDs; the rest goes to the agent's own.</summary>
    internal sealed class ServiceAccountIdentity : IWindowsIdentity
    {
        private readonly IWindowsIdentity host;
        public ServiceAccountIdentity(IWindowsIdentity host) { this.host = host; }
        public bool GetCurrentProcessSid(out SecurityIdentifier sid) { sid = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null); return true; }
        public bool GetCurrentProcessSid(TokenAccessLevels accessLevels, out SecurityIdentifier sid) => GetCurrentProcessSid(out sid);
        public bool IsRunningAsSystem() => true;
        public bool ActiveSessionExists() => host.ActiveSessionExists();
        public bool GetUserOrProcessSid(string sddlForm, out SecurityIdentifier sid) => host.GetUserOrProcessSid(sddlForm, out sid);
        public bool GetUserOrProcessSid(string sddlForm, out SecurityIdentifier sid, out SafeAccessTokenHandle accessTokenHandle) => host.GetUserOrProcessSid(sddlForm, out sid, out accessTokenHandle);
        public bool GetUserOrSystemSid(string sddlForm, out SecurityIdentifier sid) => host.GetUserOrSystemSid(sddlForm, out sid);
        public bool QueryUserLoggedOn(string sddlForm, out SecurityIdentifier sid) => host.QueryUserLoggedOn(sddlForm, out sid);
        public uint GetTokenIntegrityRid(SafeAccessTokenHandle tokenHandle) => host.GetTokenIntegrityRid(tokenHandle);
        public bool GetElevatedTokenForAdmin(SafeAccessTokenHandle tokenHandle, out SafeAccessTokenHandle linkedTokenHandle) => host.GetElevatedTokenForAdmin(tokenHandle, out linkedTokenHandle);
        public SafeAccessTokenHandle CreateElevatedUserTokenUnsafe(SafeAccessTokenHandle hUserToken) => host.CreateElevatedUserTokenUnsafe(hUserToken);
        public bool IsRunningAsAdministrator() => host.IsRunningAsAdministrator();
        public bool GetProcessToken(TokenAccessLevels accessLevels, out SafeAccessTokenHandle tokenHandle) => host.GetProcessToken(accessLevels, out tokenHandle);
        public bool CreateProcessAsUser(SafeAccessTokenHandle hToken, string lpApplicationName, string lpCommandLine, SecurityAttributes lpProcessAttributes, SecurityAttributes lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags, nint lpEnvironment, string lpCurrentDirectory, StartupInfo lpStartupInfo, out ProcessInformation lpProcessInformation)
            => host.CreateProcessAsUser(hToken, lpApplicationName, lpCommandLine, lpProcessAttributes, lpThreadAttributes, bInheritHandles, dwCreationFlags, lpEnvironment, lpCurrentDirectory, lpStartupInfo, out lpProcessInformation);
    }

    /// <summary>The cache's short link made as a POSIX symbolic link; the rest goes to the agent's own.</summary>
    internal sealed class PosixLinks : IKernel32
    {
        private readonly IKernel32 host;
        public PosixLinks(IKernel32 host) { this.host = host; }

        [System.Runtime.InteropServices.DllImport("libc", SetLastError = true)]
        private static extern int symlink(string target, string linkPath);

        public bool CreateSymbolicLink(string symlinkFileName, string targetFileName, SymbolicLinkFlags flags) => symlink(targetFileName, symlinkFileName.TrimEnd('/')) == 0;
        public IntPtr GetCurrentProcess() => host.GetCurrentProcess();
        public bool SafeIsWow64Process2(IntPtr process, out MachineTypes processMachine, out MachineTypes nativeMachine) => host.SafeIsWow64Process2(process, out processMachine, out nativeMachine);
    }
}
