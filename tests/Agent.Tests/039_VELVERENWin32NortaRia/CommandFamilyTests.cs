using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Xml;
using Agent.Tests.AgentHandler;
using Agent.Tests.DorriVel;
using Core.Business;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using Core.Model;
using Core.Provider;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKey;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.IntelCloudIntegration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.NortaRia;
using VELVEREN.Win32.AgentHandler.Interrogator.Oem;
using VELVEREN.Win32.AppManagerBusiness.Handlers;
using VELVEREN.Win32.NortaRia.CommandHandlers;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.OemUpdate;
using VELVEREN.Win32.NortaRia.ProvisionHandlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.EventDiagnostics;
using VELVEREN.Win32.Utilities.Platforms.Windows.Environment;
using Xunit;
using SampleType = VELVEREN.Win32.Agent.Entity.SampleType;

namespace Agent.Tests.NortaRia
{
    /// <summary>
    /// The command processor's command families through the services its Main registers (Program.RegisterServices):
    /// the server (its HTTP clients) and the IPC to the service and the user's process are recorders; the registry,
    /// the agent's database and the device (108's registry-backed mock) are real.
    /// </summary>
    public class CommandFamilyTests : IDisposable
    {
        private const string LanvaRen = @"SOFTWARE\LANVAREN";
        private const string UserSid = "S-1-5-21-1000";

        private readonly string commonData = Path.Combine(Path.GetTempPath(), "families_" + Guid.NewGuid().ToString("N"));
        private readonly string registryKey = @"SOFTWARE\I20Test\" + Guid.NewGuid().ToString("N");
        private readonly List<(string Method, string Uri, object Body)> sent = new List<(string, string, object)>();
        private readonly List<IpcEntity> ipc = new List<IpcEntity>();
        private readonly System.Net.IWebProxy processProxy = WebRequest.DefaultWebProxy;
        private readonly ServiceProvider services;

        public CommandFamilyTests()
        {
            SetValues(LanvaRen + @"\Feature", ("Feature.MockDeviceManagement", "true"));
            SetValues(LanvaRen + @"\EnrollmentStatus", ("AgentBehaviour", "Windows10WithoutOMADM"));
            SetValues(LanvaRen + @"\Mocks\ComputerSystem", ("Manufacturer", "Contoso"));
            SetValues(LanvaRen + @"\Mocks\ComputerSystemProduct\0", ("Name", "Demo 1"));
            SetValues(LanvaRen + @"\Mocks\Bios", ("SerialNumber", "SN-1"));
            SetValues(LanvaRen + @"\Mocks\OperatingSystem", ("Caption", "Windows 11 Pro"));
            SetValues(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", ("ProductName", "Windows 11 Pro"), ("DisplayVersion", "24H2"));
            SetValues(@"HARDWARE\DESCRIPTION\System\BIOS", ("SystemProductName", "Demo 1"));

            services = Collection().BuildServiceProvider();
            ServiceProviderHandle.ServiceProvider = services;
        }

        /// <summary>The services Main registers, the server and the IPC recorded, the agent's database in the test's folder.</summary>
        private IServiceCollection Collection()
        {
            var collection = new ServiceCollection().AddLogging();
            Program.RegisterServices(collection, new PluginResolver());
            var server = StandIn<IUemSecureRestClient>.Of((name, args) =>
            {
                sent.Add((name, args.OfType<string>().FirstOrDefault(), args.Length > 1 ? args[1] : null));
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"profiles\":[]}") };
            });
            collection.AddSingleton(server);
            collection.AddSingleton<IRestClient>(server);
            collection.AddSingleton(StandIn<IIpcHelper>.Of((name, args) =>
            {
                ipc.AddRange(args.OfType<IpcEntity>());
                return null;
            }));
            collection.AddSingleton<IEnvironmentWrapper>(new CommonDataIn(commonData));
            return collection;
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = processProxy;
            services.DisposeAsync().AsTask().Wait();
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\I20Test", false);
            Registry.LocalMachine.DeleteSubKeyTree(LanvaRen + @"\Mocks", false);
            Registry.LocalMachine.DeleteSubKeyTree(LanvaRen + @"\DSM", false);
            Registry.LocalMachine.DeleteSubKeyTree(LanvaRen + @"\ProfilesMigration", false);
            using (var key = Registry.LocalMachine.CreateSubKey(LanvaRen + @"\EnrollmentStatus"))
            {
                key.DeleteValue("AgentBehaviour", false);
                key.DeleteValue("AgentHostType", false);
            }

            using (var key = Registry.LocalMachine.CreateSubKey(LanvaRen + @"\Feature"))
            {
                key.DeleteValue("DSM", false);
            }

            if (Directory.Exists(commonData))
            {
                Directory.Delete(commonData, true);
            }
        }

        [Fact]
        public async Task ProfileCommands_InstallAProfile_ListAndRemoveIt_AndFailAMalformedOne()
        {
            await SignedInBeforeAsync();
            SetValues(LanvaRen + @"\Feature", ("DSM", "true"));
            SetValues(LanvaRen + @"\DSM", ("DsmSupportedTypes", "[\"PROFILES\"]"), ("DsmServerSupportedTypes", "[\"PROFILES\"]"));
            var registryProfile = Guid.NewGuid().ToString();

            var installed = await RunAsync(DeviceQueueCommandType.InstallProfile, Profile(registryProfile, "com.lanvaren.winrt.registryoperation",
                $"<parm RegistryPath=\"HKLM\\{registryKey}\" Action=\"Replace\"><Value Name=\"Color\" Data=\"blue\" Type=\"String\"/></parm>"));
            var settingsInstalled = await RunAsync(DeviceQueueCommandType.InstallProfile, Profile(Guid.NewGuid().ToString(), "com.lanvaren.winrt.agent.settings",
                "<parm name=\"Win32DataSampleInterval\" value=\"120\"/>"));

            Assert.Equal(ExecutionStatus.Success, installed);
            Assert.Equal("blue", Registry.LocalMachine.OpenSubKey(registryKey)?.GetValue("Color"));
            Assert.Equal(ExecutionStatus.Success, settingsInstalled);
            Assert.Equal("120", (await services.GetRequiredService<IAgentSettingBusiness>().GetSettingsAsync("Win32DataSampleInterval")).Value);
            Assert.Contains(ipc, e => e.IpcTypes == IpcTypes.SaveAgentSettings);

            Assert.Equal(ExecutionStatus.Completed, await RunAsync(DeviceQueueCommandType.ProfileList, string.Empty));
            var list = Assert.Single(sent, s => s.Uri.EndsWith("/profiles/status"));
            Assert.Contains(registryProfile, JsonConvert.SerializeObject(list.Body));

            Assert.Equal(ExecutionStatus.Completed, await RunAsync(DeviceQueueCommandType.RemoveProfile, $"<profileUid value=\"{registryProfile}\"/>"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(registryKey)?.GetValue("Color"));

            Assert.Equal(ExecutionStatus.Failure, await RunAsync(DeviceQueueCommandType.InstallProfile, "<wap-provisioningdoc><characteristic/></wap-provisioningdoc>"));
        }

        [Fact]
        public async Task QueryCommands_SendTheirSamplesToTheServer()
        {
            await SignedInBeforeAsync();
            await services.GetRequiredService<IAgentSettingBusiness>().SaveAgentSettingAsync(new AgentSettingModel { Key = "EnabledFeatureFlags", Value = "RegisteredMode" });
            using (var certificate = new X509Certificate2(Convert.FromBase64String(CertificateData)))
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                await UserCertificateProfileAsync(certificate);
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
                try
                {
                    foreach (var query in new[] { DeviceQueueCommandType.DeviceInformation, DeviceQueueCommandType.CertificateListSample, DeviceQueueCommandType.AppListSample, DeviceQueueCommandType.AgentCheckIn })
                    {
                        await RunAsync(query, string.Empty);
                    }
                }
                finally
                {
                    store.Remove(certificate);
                }
            }

            var samples = sent.Where(s => s.Uri.EndsWith("/DeviceServices/Interrogator/InterrogatorHandler.ashx")).Select(s => (int)BitConverter.ToInt16((byte[])s.Body, 16));
            Assert.Equal(new[] { SampleType.DeviceInformationSample, SampleType.CertificateListSample, SampleType.AppList, SampleType.All, SampleType.AppList }.Cast<int>(), samples);
        }

        [Fact]
        public async Task CredentialProfile_RemovedWhileNoUserIsSignedOn_IsNotReportedRemoved()
        {
            using (var certificate = new X509Certificate2(Convert.FromBase64String(CertificateData)))
            {
                var group = await UserCertificateProfileAsync(certificate);
                var handler = services.GetRequiredService<VELVEREN.Win32.NortaRia.Profiles.Handlers.IProfileHandlerFactory>()
                    .CreateObject(new VELVEREN.Win32.Agent.Entity.Profiles.Characteristic { Type = "com.lanvaren.winrt.certificate" });

                Assert.Equal(ExecutionStatus.Failed, (await handler.UnInstallProfileAsync(group)).ExecutionStatus);
            }
        }

        [Fact]
        public async Task FileActions_FetchTheirFilesThroughTheDownloadHandler()
        {
            var product = new ProvisionProduct
            {
                ProductType = ProvisionProductEnum.InstallFileDirectory,
                ProductId = Guid.NewGuid().ToString(),
                ExecuteDetached = true,
                Payload = "<parms><product><files><file src=\"http://localhost/app.msi\" dst=\"Q:\\Apps\\app.msi\" fileversion=\"1\"/></files></product></parms>"
            };

            var result = await services.GetRequiredService<IProvisionHandlerFactory>().CreateObject(ProvisionProductEnum.InstallFileDirectory).ProcessCommandAsync(product);

            // The download handler takes the file step: here it refuses the target drive, which the machine lacks.
            Assert.Equal(DownloadFileHandler.RM.GetString("DownloadFileCommand") + " : " + DownloadFileHandler.RM.GetString("TargetDriveNotExist"), result.Logs);
        }

        [Fact]
        public async Task UninstallJob_RemovingTheLastProfile_Succeeds()
        {
            var profile = Guid.NewGuid().ToString();
            Assert.Equal(ExecutionStatus.Success, await RunAsync(DeviceQueueCommandType.InstallProfile, Profile(profile, "com.lanvaren.winrt.registryoperation",
                $"<parm RegistryPath=\"HKLM\\{registryKey}\" Action=\"Replace\"><Value Name=\"Color\" Data=\"blue\" Type=\"String\"/></parm>")));

            var result = await services.GetRequiredService<IProvisionHandlerFactory>().CreateObject(ProvisionProductEnum.InstallJobFile)
                .ProcessCommandAsync(new ProvisionProduct { Payload = $"<parms><profileUid value=\"{profile}\"/></parms>" });

            Assert.Equal(ExecutionStatus.Success, result.ExecutionStatus);
            Assert.Null(Registry.LocalMachine.OpenSubKey(registryKey)?.GetValue("Color"));
        }

        [Fact]
        public async Task HostType_IsReadAsEnrollmentStoredIt()
        {
            SetValues(LanvaRen + @"\EnrollmentStatus", ("AgentHostType", "Server"));

            Assert.Equal(AgentHostType.Server, await services.GetRequiredService<VELVEREN.Win32.Utilities.EnrollmentStatusManager.IEnrollmentStatusManager>().GetAgentHostTypeAsync());
        }

        [Fact]
        public async Task DeviceLock_ReachesTheUserProcessThroughTheServicesMainGivesItsHelpers()
        {
            ServiceProviderHandle.ServiceProvider = null;
            using (var key = Registry.LocalMachine.CreateSubKey(LanvaRen))
            {
                key.DeleteValue("awsecureV2", false);
            }

            Assert.Equal(0, await Program.Main(new string[0]));

            Assert.NotNull(ServiceProviderHandle.ServiceProvider);
        }

        [Fact]
        public async Task DeviceLock_ReportsWhetherTheUserProcessLockedTheDevice()
        {
            foreach (var locked in new[] { true, false })
            {
                // The user process's answer (IsFailed, Response: whether LockWorkStation worked) as it comes over the Hub.
                var answer = new IpcResponse(!locked, locked).ToHubData().ExtractValue<IpcResponse>();
                using (var provider = Collection().AddSingleton(StandIn<IIpcHelper>.Of((name, args) => answer)).BuildServiceProvider())
                {
                    var result = await provider.GetRequiredService<ICommandHandlerFactory>().CreateObject(DeviceQueueCommandType.DeviceLock).ProcessCommandAsync(Command((int)DeviceQueueCommandType.DeviceLock, string.Empty));
                    Assert.Equal(locked ? ExecutionStatus.Success : ExecutionStatus.Failure, result.ExecutionStatus);
                    await provider.DisposeAsync();
                }
            }
        }

        [Fact]
        public async Task SyncWorkflows_ReportsWhetherTheSystemProcessTookTheRequest()
        {
            // The system process's answer as it comes over the Hub: taken, refused, or none (the service not reached).
            foreach (var (sent, expected) in new[] { (new IpcResponse { Response = "Success" }, ExecutionStatus.Completed), (new IpcResponse(true), ExecutionStatus.Failed), (null, ExecutionStatus.Failed) })
            {
                var answer = sent?.ToHubData().ExtractValue<IpcResponse>();
                using (var provider = Collection().AddSingleton(StandIn<IIpcHelper>.Of((name, args) => answer)).BuildServiceProvider())
                {
                    var result = await provider.GetRequiredService<ICommandHandlerFactory>().CreateObject(DeviceQueueCommandType.SyncWorkflows).ProcessCommandAsync(Command((int)DeviceQueueCommandType.SyncWorkflows, string.Empty));
                    Assert.Equal(expected, result.ExecutionStatus);
                    await provider.DisposeAsync();
                }
            }
        }

        [Fact]
        public void OemUpdatePolicy_ListsEveryCatalogOfTheProfileInOneValueList()
        {
            var dcu = StandIn<IDcuHelper>.Of((name, args) => name == nameof(IDcuHelper.GetVersionOfDcu) ? new Version(4, 0) : (object)@"C:\Program Files\Updater");
            var handler = new DcuV31And40FileHandler(dcu, services.GetRequiredService<ILogger<DcuV31And40FileHandler>>());

            Assert.True(handler.CreatePolicyXml(new OemUpdateProfileEntity { Catalog = @"\\share\dcu\catalog.xml;https://updates.contoso.com/catalog.xml", ScheduledFrequency = 1, AutomationMode = 1 }));

            var list = Assert.Single(handler.XmlDoc.SelectNodes("//Property[@Name='CustomCatalogPaths']/ValueList").Cast<XmlNode>());
            Assert.Equal(new[] { @"\\share\dcu\catalog.xml", "https://updates.contoso.com/catalog.xml" }, list.ChildNodes.Cast<XmlNode>().Select(value => value.InnerText));
        }

        [Fact]
        public async Task QueuedJob_DeferredPastItsRetries_IsSavedAsFailed()
        {
            var jobs = services.GetRequiredService<IProvisionJobBusiness>();
            await jobs.SaveProvisionJobAsync(new ProvisionJobModel { PolicyJobId = 7, Name = "job", Status = (int)ResultType.State.Deferred, PauseResume = (int)ControlType.ControlCommand.Resume, RetryCount = 16 });

            Assert.True(await ((ProvisionJobHandler)services.GetRequiredService<ICommandHandlerFactory>().CreateObject(DeviceQueueCommandType.RunProvisionJob)).ProcessQueuedCommandsAsync());
            Assert.Equal((int)ResultType.State.Failed, (await jobs.SelectProvisionJobAsync(7)).Status);
        }

        [Fact]
        public async Task IntelProfile_ProvisionsAgainstTheCloudTheProfileNames()
        {
            var intel = new IntelRecorder();
            var collection = new ServiceCollection().AddLogging();
            Program.RegisterServices(collection, new PluginResolver());
            collection.AddSingleton<IIntelClientWrapperFactory>(intel);
            collection.AddSingleton<IEnvironmentWrapper>(new CommonDataIn(commonData));
            using (var provider = collection.BuildServiceProvider())
            {
                await provider.GetRequiredService<ICommandHandlerFactory>().CreateObject(DeviceQueueCommandType.InstallProfile).ProcessCommandAsync(Command(7, Profile(Guid.NewGuid().ToString(), "com.lanvaren.winrt.intelcloud",
                    "<parm name=\"ClientId\" value=\"hub-client\"/><parm name=\"UserName\" value=\"device-user\"/><parm name=\"Password\" value=\"s3cret\"/><parm name=\"DeviceId\" value=\"tenant.device.001\"/><parm name=\"IntelCloudUrl\" value=\"https://intel-cloud.example/tenant\"/>")));
                await provider.DisposeAsync();
            }

            Assert.Equal("https://intel-cloud.example/tenant", Assert.Single(intel.Provisioned).ApiUrl);
        }

        [Fact]
        public async Task BitLockerCommands_SuspendAndResumeTheSystemDrive()
        {
            SetValues(LanvaRen + @"\Mocks\EncryptableVolume\0", ("DriveLetter", "C:"), ("VolumeType", "0"), ("ProtectionStatus", "1"));
            await services.GetRequiredService<IProfileGroupBusiness>().SaveProfileGroupBusinessAsync(
                new ProfileGroupModel { Id = Guid.NewGuid().ToString(), Name = "Encryption", Type = "com.lanvaren.winrt.encryption", ProfileId = "encryption" });

            // The event log and volume watcher's types (Windows event log, CIM) don't load under Mono; these commands don't call it.
            using (var provider = Collection().AddSingleton<IEventListener>(_ => null).BuildServiceProvider())
            {
                var factory = provider.GetRequiredService<ICommandHandlerFactory>();
                await factory.CreateObject(DeviceQueueCommandType.SuspendBitLocker).ProcessCommandAsync(Command(163, "<rebootCount value=\"2\"/>"));
                Assert.Equal("2", $"{Registry.LocalMachine.OpenSubKey(LanvaRen + @"\Mocks\EncryptableVolume\0").GetValue("DisableKeyProtectors")}");

                await factory.CreateObject(DeviceQueueCommandType.ResumeBitLocker).ProcessCommandAsync(Command(164, string.Empty));
                Assert.Equal("True", $"{Registry.LocalMachine.OpenSubKey(LanvaRen + @"\Mocks\EncryptableVolume\0").GetValue("EnableKeyProtectors")}");
                await provider.DisposeAsync();
            }
        }

        [Fact]
        public async Task StaticRecoveryKey_ThatNoVolumeTakes_LeavesTheOldKeyActive()
        {
            SetValues(LanvaRen + @"\Mocks\EncryptableVolume\0", ("DriveLetter", "C:"), ("VolumeType", "0"), ("ProtectionStatus", "1"));
            var group = new ProfileGroupModel { Id = Guid.NewGuid().ToString(), Name = "Encryption", Type = "com.lanvaren.winrt.encryption", ProfileId = "encryption" };
            await services.GetRequiredService<IProfileGroupBusiness>().SaveProfileGroupBusinessAsync(group);
            await services.GetRequiredService<IProfileGroupSettingBusiness>().SaveProfileGroupSettingsBusinessAsync(
                new ProfileGroupSettingModel { Id = Guid.NewGuid().ToString(), ProfileGroupId = group.Id, Name = "EncryptedVolume", Value = "SystemDrive" });
            var protectors = services.GetRequiredService<IBitLockerProtectorProvider>();
            var oldKey = Guid.NewGuid().ToString();
            await protectors.SaveBitLockerProtectorAsync(new BitLockerProtectorModel { ProtectorId = oldKey, GracePeriod = 7, RotationPeriod = 30, Type = "Passphrase", Status = "Active", GenerationTime = "2026-01-01T00:00:00Z" });

            // The volume takes no new key: adding it gives no protector id.
            using (var provider = Collection().AddSingleton<IEventListener>(_ => null).AddSingleton(StandIn<IRecoveryKeyManager>.Of((name, args) => null)).BuildServiceProvider())
            {
                var result = await provider.GetRequiredService<ICommandHandlerFactory>().CreateObject(DeviceQueueCommandType.GetBitLockerKeyCommand).ProcessCommandAsync(
                    Command((int)DeviceQueueCommandType.GetBitLockerKeyCommand, "<BitLockerStaticRecoveryKey value=\"111111-222222-333333-444444-555555-666666-777777-888888\"/><GenerationTimestamp value=\"2026-12-20T10:00:00Z\"/>"));

                Assert.Equal(ExecutionStatus.Failure, result.ExecutionStatus);
                Assert.Contains(await protectors.GetBitLockerProtectorModelAsync(BitlockerProtectorStatus.Active), p => p.ProtectorId == oldKey);
                Assert.DoesNotContain(ipc, e => e.IpcTypes == IpcTypes.BitlockerRecoveryRemoval);
                await provider.DisposeAsync();
            }
        }

        [Fact]
        public async Task RequestLog_UploadsThePackagesDiagnosticsXmlNames()
        {
            // The agent's folder is the test's own (no install folder stored), where the build puts Diagnostics.xml.
            using (var key = Registry.LocalMachine.CreateSubKey(LanvaRen))
            {
                key.DeleteValue("INSTALLDIR", false);
            }

            Assert.Equal(ExecutionStatus.Completed, await RunAsync(DeviceQueueCommandType.RequestLog, "<LogLevel value=\"BASIC\"/><LogAction value=\"Start\"/><LogType value=\"Agents\"/>"));
            Assert.Contains(sent, s => s.Uri.Contains("/deviceservices/Logging.aspx?UDID="));
        }

        [Fact]
        public async Task SilentEnroll_HandsTheArgumentsItsParmsCarryToTheService()
        {
            var requests = new List<SilentEnrollmentRequest>();
            var service = StandIn<IHandleCommunication>.Of((name, args) =>
            {
                requests.AddRange(args.OfType<SilentEnrollmentRequest>());
                return name == nameof(IHandleCommunication.PublishRequestAsync) ? new SilentEnrollmentResponse { IsOperationSuccessful = true } : null;
            });
            using (var provider = Collection().AddSingleton(service).BuildServiceProvider())
            {
                await provider.GetRequiredService<ICommandHandlerFactory>().CreateObject(DeviceQueueCommandType.SilentEnroll).ProcessCommandAsync(
                    Command(174, "{\"server\":\"https://localhost:26001\",\"lgname\":\"GROUP1\",\"username\":\"user1\",\"password\":\"secret1\"}"));
                await provider.DisposeAsync();
            }

            var request = Assert.Single(requests);
            Assert.Equal("https://localhost:26001 GROUP1 user1 secret1", $"{request.Server} {request.LgName} {request.Username} {request.Password}");
        }

        [Fact]
        public async Task QueryWindowsUpdateSample_SendsTheUpdatesItsSourcesReadFromPowerShell()
        {
            await services.GetRequiredService<IAgentSettingBusiness>().SaveAgentSettingAsync(new AgentSettingModel { Key = "EnabledFeatureFlags", Value = "CipherWindowsUpdateSampleFeatureFlag" });
            // It answers as Windows PowerShell writes the helper's output: package servicing (DISM) knows one update, the hotfix list another.
            await RunWithPowerShellAsync(@"case ""$(echo $6 | base64 -d | tr -d '\0')"" in
*PackageName*) printf %s '{""PackageName"":""Package_for_RollupFix~31bf3856ad364e35~amd64~~KB5030219.1.6"",""DisplayName"":""Security Update"",""PackageState"":""Installed"",""ReleaseType"":""SecurityUpdate"",""InstallTime"":""\/Date(1764583200000)\/""}' ;;
*Get-WindowsPackage*) printf %s '{""PackageName"":""Package_for_RollupFix~31bf3856ad364e35~amd64~~KB5030219.1.6""}' ;;
*Get-Hotfix*) printf %s '{""HotFixID"":""KB5031354"",""Description"":""Update"",""InstalledOn"":{""value"":""\/Date(1764547200000)\/""}}' ;;
esac", DeviceQueueCommandType.QueryWindowsUpdateSample, string.Empty);

            var sample = System.Text.Encoding.UTF8.GetString((byte[])Assert.Single(sent, s => s.Uri.Contains("/devicesgateway/device-samples/v1/devices/")).Body);
            Assert.Contains("KB5030219", sample);
            Assert.Contains("KB5031354", sample);
            Assert.Contains($"\"installed_at\":\"{DateTimeOffset.FromUnixTimeMilliseconds(1764583200000).ToLocalTime():yyyy-MM-dd'T'HH:mm:sszzz}\"", sample);
        }

        [Fact]
        public async Task BranchCacheProfile_RunsItsCommandThroughPowerShell()
        {
            // PowerShell writes a warning, no JSON, and succeeds.
            var status = await RunWithPowerShellAsync($"echo $6 | base64 -d | tr -d '\\0' > {commonData}/script.txt; echo 'WARNING: BranchCache is configured.'", DeviceQueueCommandType.InstallProfile,
                Profile(Guid.NewGuid().ToString(), "com.lanvaren.windowsdesktop.p2p.branchcache", "<parm name=\"Mode\" value=\"1\"/><parm name=\"CacheAgeDays\" value=\"30\"/>"));

            Assert.Equal(ExecutionStatus.Success, status);
            Assert.Matches(@"'Stop'\s+Enable-BCDistributed -Force\s+Set-BCDataCacheEntryMaxAge -TimeDays 30", File.ReadAllText(Path.Combine(commonData, "script.txt")));
        }

        /// <summary>
        /// Runs the command with PowerShell, absent under Mono, standing where the helper starts it: Mono runs
        /// System32/WindowsPowerShell/v1.0/powershell.exe in the working folder once the backslashed name stands there too (made
        /// by ln: Mono's file calls read the backslashes as folders).
        /// </summary>
        private async Task<ExecutionStatus> RunWithPowerShellAsync(string answers, DeviceQueueCommandType type, string parms)
        {
            var standIn = Path.Combine(Directory.CreateDirectory(Path.Combine(commonData, "System32", "WindowsPowerShell", "v1.0")).FullName, "powershell.exe");
            File.WriteAllText(standIn, "#!/bin/sh\n" + answers + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + standIn).WaitForExit();
            System.Diagnostics.Process.Start("ln", $@"-s {standIn} '{commonData}/System32\WindowsPowerShell\v1.0\powershell.exe'").WaitForExit();
            var workingFolder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = commonData;
            try
            {
                return await RunAsync(type, parms);
            }
            finally
            {
                Environment.CurrentDirectory = workingFolder;
            }
        }

        [Fact]
        public async Task PowershellCommandProfile_TakesTheExecutorsSystemPath()
        {
            // Any architecture passes on a 64-bit OS; the system path then waits for a signed-on user, whom Mono does not have.
            Assert.Equal(ExecutionStatus.Completed, await RunAsync(DeviceQueueCommandType.InstallProfile, Profile(Guid.NewGuid().ToString(), "com.lanvaren.winrt.powershellcommand",
                "<parm name=\"PowershellCommand\" value=\"Write-Output 1\"/>")));
        }

        [Fact]
        public async Task CustomQueryProfile_InTheSystemContext_TakesTheExecutorsSystemPath()
        {
            Assert.Equal(ExecutionStatus.Completed, await RunAsync(DeviceQueueCommandType.InstallProfile, Profile(Guid.NewGuid().ToString(), "com.lanvaren.windowsdesktop.customquery",
                "<parm name=\"Id\" value=\"1\"/><parm name=\"MaxLength\" value=\"255\"/><parm name=\"Timeout\" value=\"60\"/><parm name=\"CommandDefinition\" value=\"Write-Output 1\"/><parm name=\"ExecutionContext\" value=\"UserLoggedInAndSystem\"/>")));
        }

        [Fact]
        public async Task OutlookProfile_WritesThePrfFromTheShippedTemplate()
        {
            // The agent's folder is the test's own (no install folder stored), where the build puts the template.
            using (var key = Registry.LocalMachine.CreateSubKey(LanvaRen))
            {
                key.DeleteValue("INSTALLDIR", false);
            }

            var prf = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProfileTemplate.prf");
            try
            {
                // No user is signed on here, so Outlook cannot be started for one and the install fails; the PRF is written first.
                Assert.Equal(ExecutionStatus.Failure, await RunAsync(DeviceQueueCommandType.InstallProfile, Profile(Guid.NewGuid().ToString(), "com.lanvaren.windows.exchangewebservices",
                    "<parm name=\"EmailAddress\" value=\"user1@contoso.com\"/><parm name=\"MailServer\" value=\"mail.contoso.com\"/>")));
                var text = File.ReadAllText(prf);
                Assert.Contains("ProfileName=DefaultServer\r\n", text);
                Assert.Contains("[ServiceEGS1]\r\nMailboxName=user1@contoso.com\r\nHomeServer=mail.contoso.com\r\n", text);
            }
            finally
            {
                File.Delete(prf);
            }
        }

        [Fact]
        public async Task DemProfile_UnpacksItsPackage_AndDeletesTheDownload()
        {
            // The download goes to the fixed C:\ProgramData\Lanvaren\, under MONO_IOMAP the folder C:/ProgramData/Lanvaren of the working
            // folder. Mono maps that path only where it opens a file and deletes the file of the backslashed name: a link there lets
            // the download land in the file the handler deletes.
            var downloads = Directory.CreateDirectory(Path.Combine(commonData, "C:", "ProgramData", "Lanvaren")).FullName;
            System.Diagnostics.Process.Start("ln", $@"-s '../../../C:\ProgramData\Lanvaren\demo.DEMConfig' {downloads}/demo.DEMConfig").WaitForExit();
            var package = Path.Combine(commonData, "package.zip");
            using (var zip = System.IO.Compression.ZipFile.Open(package, System.IO.Compression.ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("settings.xml").Open()))
            {
                writer.Write("<settings/>");
            }

            var hash = BitConverter.ToString(System.Security.Cryptography.SHA256.Create().ComputeHash(File.ReadAllBytes(package))).Replace("-", string.Empty);
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add($"http://localhost:{port}/");
                server.Start();
                _ = server.GetContextAsync().ContinueWith(t =>
                {
                    var bytes = File.ReadAllBytes(package);
                    t.Result.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    t.Result.Response.Close();
                });
                var workingFolder = Environment.CurrentDirectory;
                Environment.CurrentDirectory = commonData;
                try
                {
                    Assert.Equal(ExecutionStatus.Completed, await RunAsync(DeviceQueueCommandType.InstallProfile, Profile(Guid.NewGuid().ToString(), "com.lanvaren.windowsdesktop.dem",
                        $"<parm name=\"Source\" value=\"http://localhost:{port}/demo.DEMConfig\"/><parm name=\"Destination\" value=\"{commonData}/dem\"/><parm name=\"FileHash\" value=\"{hash}\"/>")));
                }
                finally
                {
                    Environment.CurrentDirectory = workingFolder;
                }
            }

            Assert.True(File.Exists(Path.Combine(commonData, "dem", "settings.xml")));
            Assert.DoesNotContain(Directory.GetFiles(commonData), file => file.EndsWith("demo.DEMConfig"));
        }

        private static string Profile(string id, string type, string parms) =>
            $"<wap-provisioningdoc id=\"{id}\" profile-uuid=\"{id}\" name=\"Demo\" version=\"1\"><characteristic type=\"{type}\" uuid=\"{Guid.NewGuid()}\">{parms}</characteristic></wap-provisioningdoc>";

        private static ProcessCommandEntity Command(int type, string parms) => new ProcessCommandEntity
        {
            CommandType = (DeviceQueueCommandType)type,
            CommandUdid = Guid.NewGuid().ToString(),
            CommandPayload = $"<cmd><id>{Guid.NewGuid()}</id><type>{type}</type><parms>{parms}</parms></cmd>"
        };

        private static void SetValues(string path, params (string Name, string Value)[] values)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(path))
            {
                foreach (var (name, value) in values)
                {
                    key.SetValue(name, value);
                }
            }
        }

        private async Task<ExecutionStatus> RunAsync(DeviceQueueCommandType type, string parms) =>
            (await services.GetRequiredService<ICommandHandlerFactory>().CreateObject(type).ProcessCommandAsync(Command((int)type, parms))).ExecutionStatus;

        /// <summary>The user the device was enrolled for, signed on before (the samples go to the server for them).</summary>
        private Task SignedInBeforeAsync() => services.GetRequiredService<IUserMapBusiness>().SaveUserMappingAsync(new UserMapModel
        {
            UserId = "1",
            UserSid = UserSid,
            UserUuid = Guid.NewGuid().ToString(),
            Status = UserState.Active
        });

        /// <summary>A credential profile the signed-on user got earlier, its certificate in the user's store; gives its group's id.</summary>
        private async Task<string> UserCertificateProfileAsync(X509Certificate2 certificate)
        {
            var profile = new ProfilexModel { Name = "Certificate", UniqueId = Guid.NewGuid().ToString(), Status = "Success", ProfileContext = "USER", Version = "1" };
            profile.SetUserSidIfUserContextProfileOrDefault(UserSid);
            var group = new ProfileGroupModel { Id = Guid.NewGuid().ToString(), Name = "Certificate", Type = "com.lanvaren.winrt.certificate", ProfileId = profile.CompositeKey, ProfileExecutionContext = ProfileExecutionContext.User };
            await services.GetRequiredService<IProfilexBusiness>().SaveProfilexBusinessAsync(profile);
            await services.GetRequiredService<IProfileGroupBusiness>().SaveProfileGroupBusinessAsync(group);
            foreach (var (name, value) in new[] { ("CertificateThumbprint", certificate.Thumbprint), ("CertificateStore", "MY"), ("StoreLocation", "1"), ("CertificateData", CertificateData) })
            {
                await services.GetRequiredService<IProfileGroupSettingBusiness>().SaveProfileGroupSettingsBusinessAsync(
                    new ProfileGroupSettingModel { Id = Guid.NewGuid().ToString(), ProfileGroupId = group.Id, Name = name, Value = value });
            }

            return group.Id;
        }

        private const string CertificateData =
            "MIICAjCCAWugAwIBAgIUIsRfokUgnSe0O9mc0nQB46XvzE4wDQYJKoZIhvcNAQELBQAwEzERMA8GA1UEAwwIaTIwIGRlbW8wHhcNMjYxMjE5MDgzNzA1WhcNMzYxMjE2MDgzNzA1WjATMREwDwYDVQQDDAhpMjAgZGVtbzCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAv1gJxuRON3e7y7+hftxcWS0vEoZJ7owupMeyQRNK3cWvHWiv51C1P7+b282iTuY55xGstVQlB/tEcM3gfv/0Rf/wSiPlao40gIB3HQ840bYBQWmCc9sPBydnLgj6uYldsuPoTTaJAgZUPGCfgwFEJr0ukJWg2nbf5gQ6lE/3EbUCAwEAAaNTMFEwHQYDVR0OBBYEFJIMyeJaScZidZ+spuwt+Rv6MZm0MB8GA1UdIwQYMBaAFJIMyeJaScZidZ+spuwt+Rv6MZm0MA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADgYEAR2Z1B21PzY+uLXuUZXRVY1HPTziXeRw5bf0GD/n51N9QeJGa/bqzkwBjSpnVyETCobdiUtp+vewIx0rlNNYb20FtI14Bz6kI+WBWYruN8yj7cDgW2hjQzSYeoBwfu/LqcyyITTbEHRcBQRWKEBoCIXpev2ECXXe/ngqB0o+C8n0=";

        /// <summary>The Intel client: the device meets the manageability requirements; provisioning is refused after it is recorded.</summary>
        private sealed class IntelRecorder : IIntelClientWrapperFactory, IIntelClientWrapper
        {
            public List<IntelProvisioningParameters> Provisioned { get; } = new List<IntelProvisioningParameters>();

            public IIntelClientWrapper CreateIntelClientWrapper() => this;

            public Task<IntelExecutionResult> ExecuteAsync() => Task.FromResult<IntelExecutionResult>(null);

            public Task<IntelExecutionResult> ExecuteAsync(Intel.Ccs.Client.Modules.ExecuteParameters executeParameters) => Task.FromResult<IntelExecutionResult>(null);

            public Task<string> GetJsonAsync() => Task.FromResult("{\"Amt\":{\"AMTEnabled\":true,\"StdManageability\":true}}");

            public Task<bool> ProvisionAsync(IntelProvisioningParameters parameter)
            {
                Provisioned.Add(parameter);
                return Task.FromResult(false);
            }

            public Task<bool> UnprovisionAsync() => Task.FromResult(true);
        }
    }
}
