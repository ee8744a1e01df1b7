using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reactive.Subjects;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using Core.Provider;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Drive;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Encrypt;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Sample;
using EvviNo.Hub.Win32Agent.DI;
using Google.Protobuf;
using IMessage = System.Runtime.Remoting.Messaging.IMessage;
using LanvaRen.UEM.SamplesDataModel.BitLocker;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using EvviNo.Hub.Win32Agent.Common.Rest;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper.HubBitlockerInput;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.EventAggregator;
using VELVEREN.Win32.Utilities.EventDiagnostics;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.WMI;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using VELVEREN.Win32.Utilities.Pipes;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.MonitorTPMStatus;
using VELVEREN.Win32.Utilities.Platforms.Windows.Environment;
using Xunit;

namespace Agent.Tests.BitlockerBusiness
{
    /// <summary>
    /// The BitLocker business as the agent registers it (AddBitLockerServicesToCollection). The volumes
    /// are the registry-backed device-management mock's (HKLM\SOFTWARE\LANVAREN\Mocks\EncryptableVolume,
    /// switched on by Feature.MockDeviceManagement), the store is hubagent.litedb in a folder of the
    /// test's own, and the server is a recording stand-in for the agent's REST client. The collection
    /// runs alone, as other tests rewrite the same mock keys.
    /// </summary>
    [Collection(nameof(BitLockerBusinessTests))]
    public class BitLockerBusinessTests : IDisposable
    {
        private const string VolumesPath = @"SOFTWARE\LANVAREN\Mocks\EncryptableVolume";
        private readonly RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        private readonly string commonData = Path.Combine(Path.GetTempPath(), "bitlocker_" + Guid.NewGuid().ToString("N"));
        private readonly Server server = new Server();
        private readonly ServiceProvider agent;

        public BitLockerBusinessTests()
        {
            baseKey.DeleteSubKeyTree(VolumesPath, false);
            agent = new ServiceCollection()
                .AddLogging()
                .AddSingleton<IEnvironmentWrapper>(new CommonDataIn(commonData))
                .AddSingleton((IUemSecureRestClient)server.GetTransparentProxy())
                .AddSingleton<IRestClient>(sp => sp.GetService<IUemSecureRestClient>())
                .AddSingleton((IUnifiedHandler)new Answering(typeof(IUnifiedHandler), ("FetchDeviceUdidAsync", Task.FromResult("UDID1"))).GetTransparentProxy())
                // Registered by the command processor (039), which builds on this part; not called by these jobs.
                .AddSingleton((IProfileParserFactory)new Answering(typeof(IProfileParserFactory)).GetTransparentProxy())
                .AddSingleton((IMonitorTPMStatus)new Answering(typeof(IMonitorTPMStatus)).GetTransparentProxy())
                // The event log and volume watches: their types (Windows event log, CIM) don't load under Mono.
                .AddSingleton<IEventListener>(_ => null)
                // Not called by these jobs either: the v2 sample sender (which builds every interrogator sample) and
                // the user's password prompt in the Hub.
                .AddSingleton((ISampleSender)new Answering(typeof(ISampleSender)).GetTransparentProxy())
                .AddSingleton((IHubUserInputHelper)new Answering(typeof(IHubUserInputHelper)).GetTransparentProxy())
                .AddSingleton<IWin32TaskScheduler, Scheduler>()
                .AddSingleton<IEventAggregator, EventAggregator>()
                .AddSingleton<IGenericRegistryHelper, GenericRegistryHelper>()
                // The agent's timer thread: its suspend and resume watch calls Windows' power API.
                .AddSingleton((ITimerTask)new Answering(typeof(ITimerTask), ("UnsubscribeAllEvents", true), ("SubscribeAsyncFromTime", 1)).GetTransparentProxy())
                .AddSingleton<IWmiHelper, WmiHelper>()
                .AddWin32UtilitiesMinimum()
                .AddDeviceManagement()
                .AddProvider()
                .AddInterrogatorToCollection()
                .AddBitLockerServicesToCollection()
                .BuildServiceProvider();
            agent.GetRequiredService<IFeatureHelperInternal>().SetFeatureKeyValue("Feature.MockDeviceManagement", true);
        }

        public void Dispose()
        {
            ServiceProviderHandle.ServiceProvider = null;
            agent.Dispose();
            baseKey.DeleteSubKeyTree(VolumesPath, false);
            if (Directory.Exists(commonData))
            {
                Directory.Delete(commonData, true);
            }
        }

        [Fact]
        public void Encryption_EncryptsTheSystemDriveAndDecryptsFixedDrives()
        {
            var system = WriteVolume("0", ("DriveLetter", "C:"), ("VolumeType", "0"));
            var data = WriteVolume("1", ("DriveLetter", "D:"), ("VolumeType", "1"), ("ConversionStatus", "1"), ("EncryptionPercentage", "100"));

            agent.GetRequiredService<IEncryptManager>().EncryptSystemDriveAndDecryptOtherDrives(false,
                new EncryptionDetails { EncryptionType = EncryptionType.OSEncryption, EncryptionMethod = 7, UsedSpaceEncryption = true });

            Assert.Equal("1 1 7", $"{system.GetValue("ConversionStatus")} {system.GetValue("EncryptionFlags")} {system.GetValue("EncryptionMethod")}");
            Assert.Equal("0", $"{data.GetValue("ConversionStatus")}");
        }

        [Fact]
        public async Task Sample_RecoveryKeysAreSentAndCheckedAgainstTheServersAnswer()
        {
            var (protectorId, key) = await SystemVolumeWithPendingKeyAsync();
            server.Answer = Response(protectorId, key);

            var (sent, protectors) = await agent.GetRequiredService<ISampleManager>().SendAndValidateSampleAsync(true);

            Assert.True(sent);
            Assert.Equal(new[] { protectorId }, protectors);
            Assert.EndsWith("/deviceservices/bitlocker/UDID1", Assert.Single(server.Posts));

            server.Answer = Response(protectorId, "000000-111111");
            Assert.False((await agent.GetRequiredService<ISampleManager>().SendAndValidateSampleAsync(true)).success);
        }

        [Fact]
        public async Task Monitoring_DeviceChecksSendPendingRotationKeysOncePerPollingCycle()
        {
            var (protectorId, _) = await SystemVolumeWithPendingKeyAsync();
            await agent.GetRequiredService<Core.Provider.IBitLockerRecoveryKeyRotationProvider>().SaveBitLockerRecoveryKeyRotationAsync(new BitLockerRecoveryKeyRotationModel
            {
                NewProtectorId = protectorId, UsedProtectorId = Guid.NewGuid().ToString(), EscrowStatus = BitLockerRecoveryKeyRotationStatus.NewKeyAdded,
            });
            var scheduler = (Scheduler)agent.GetRequiredService<IWin32TaskScheduler>();
            agent.GetRequiredService<EncryptHelperStartup>();
            server.Status = HttpStatusCode.ServiceUnavailable;

            await scheduler.Raise(Win32AgentEvent.DeviceMonitorChecks);
            await scheduler.Raise(Win32AgentEvent.DeviceMonitorChecks);
            Assert.Single(server.Posts);

            await scheduler.Raise(Win32AgentEvent.CamstoreDevicePollingStarted);
            await scheduler.Raise(Win32AgentEvent.DeviceMonitorChecks);
            Assert.Equal(2, server.Posts.Count);
        }

        [Fact]
        public async Task BitlockerToGo_StoredDriveKeysAreDroppedOnceTheServerHoldsThem()
        {
            var drives = agent.GetRequiredService<IBitlockerRemovableDriveBusiness>();
            await drives.SaveBitLockerRemovableDriveProtectorAsync(new BitlockerRemovableDriveModel
            {
                VolumeIdentifier = "vol-1", KeyProtectorId = "kp-1", RecoveryKey = "123456-654321", FriendlyName = "USB Drive", BitlockerVersion = "2", IdentificationField = string.Empty,
                ConversionStatus = nameof(ConversionStatusType.FullyEncrypted), EncryptionMethod = nameof(EncryptionMethodType.XtsAes256),
            });
            var answer = new RemovableDrivesSampleResponse();
            answer.BitlockerDriveDetails.Add(new RemovableDrivesSampleResponse.Types.BitLockerDriveDetail { VolumeIdentifier = "vol-1", KeyProtectors = { new KeyProtector { KeyProtectorId = "kp-1" } } });
            server.Answer = answer.ToByteArray();
            await EnhancedSamplesAsync();

            Assert.True(await agent.GetRequiredService<IRemovableDriveManager>().SendAndValidateRemovableDriveSampleAsync());

            Assert.EndsWith("/deviceservices/bitlockertogo/UDID1", Assert.Single(server.Posts));
            Assert.Empty(await drives.GetAllBitLockerRemovableDrivesAsync());
        }

        [Fact]
        public async Task Removal_AReplacedKeyStaysUntilItsRotationAndGracePeriodsHavePassed()
        {
            var protectors = agent.GetRequiredService<IBitLockerProtectorBusiness>();
            foreach (var (id, daysAgo) in new[] { ("due", 40), ("kept", 10) })
            {
                await protectors.SaveBitLockerProtectorAsync(new BitLockerProtectorModel
                {
                    ProtectorId = id, Status = nameof(BitlockerProtectorStatus.PendingRemoval), GracePeriod = 7, RotationPeriod = 30,
                    GenerationTime = DateTime.UtcNow.AddDays(-daysAgo).ToString("o"),
                });
            }

            var helper = (EncryptHelper)agent.GetRequiredService<IEncryptHelper>();
            await helper.AddTimerEventToRemoveGracePeriodBitlockerProtectorAsync(agent.GetRequiredService<ITimerTask>());
            await helper.RemoveExpiredBitlockerProtectorAsync();

            Assert.Equal("kept", Assert.Single(await protectors.GetBitLockerProtectorModelAsync(BitlockerProtectorStatus.PendingRemoval)).ProtectorId);
        }

        [Fact]
        public async Task Prompt_APasswordPromptThatDoesNotStartGivesNoPassword()
        {
            ServiceProviderHandle.ServiceProvider = new ServiceCollection().AddSingleton((IPipeServer)new ListeningPipe().GetTransparentProxy()).BuildServiceProvider();
            // Only the native prompt's members are used: the process start in the user's session (here no user
            // is signed on, so nothing starts) and the agent's folder.
            var prompt = new HubUserInputHelper(null, agent.GetRequiredService<IHelper>(), null, null, null, null,
                agent.GetRequiredService<ICreateProcessAsUserWrapper>(), agent.GetRequiredService<ILogger<HubUserInputHelper>>());

            var password = prompt.GetInputFromUserAsync(8, ProtectorType.Passphrase, false, true, "E:");

            Assert.Same(password, await Task.WhenAny(password, Task.Delay(TimeSpan.FromSeconds(20))));
            Assert.Empty(await password);
        }

        /// <summary>
        /// A system volume holding a recovery password the agent added and has not yet sent; its drive is
        /// Mono's root, as the drive details read the drive's size and label.
        /// </summary>
        private async Task<(string protectorId, string key)> SystemVolumeWithPendingKeyAsync()
        {
            var protectorId = Guid.NewGuid().ToString();
            const string key = "111111-222222-333333";
            WriteVolume("0", ("DriveLetter", "/"), ("VolumeType", "0"), ("DeviceID", @"\\?\Volume{0a1b}\"), ("ProtectorType3", protectorId), (protectorId, key));
            await EnhancedSamplesAsync();
            await agent.GetRequiredService<IBitLockerProtectorBusiness>().SaveBitLockerProtectorAsync(new BitLockerProtectorModel
            {
                ProtectorId = protectorId, Status = nameof(BitlockerProtectorStatus.NotYetUploaded), Type = "NumericalPassword",
            });
            return (protectorId, key);
        }

        /// <summary>The server's feature flag and version that switch the BitLocker samples to their enhanced (v3) form.</summary>
        private async Task EnhancedSamplesAsync()
        {
            var settings = agent.GetRequiredService<IAgentSettingsProvider>();
            await settings.SaveAgentSettingAsync(new AgentSettingModel { Key = "EnabledFeatureFlags", Value = "BitlockerEnhancementMode" });
            await settings.SaveAgentSettingAsync(new AgentSettingModel { Key = "ServerVersion", Value = "24.10.0.0" });
        }

        private static byte[] Response(string protectorId, string key)
        {
            var response = new DiskEncryptionSampleResponse();
            response.BitlockerDriveDetails.Add(new DiskEncryptionSampleResponse.Types.BitLockerDriveDetail
            {
                VolumeIdentifier = "0a1b",
                KeyProtectors = { new KeyProtector { KeyProtectorId = protectorId, RecoveryKey = key, KeyProtectorType = KeyProtectorType.NumericalPassword } },
            });
            return response.ToByteArray();
        }

        private RegistryKey WriteVolume(string name, params (string name, string value)[] values)
        {
            var key = baseKey.CreateSubKey(VolumesPath + "\\" + name);
            foreach (var (valueName, value) in values)
            {
                key.SetValue(valueName, value);
            }

            return key;
        }

        /// <summary>The agent's REST client towards the management server: keeps the address of each post and answers it.</summary>
        private sealed class Server : RealProxy
        {
            public Server() : base(typeof(IUemSecureRestClient)) { }

            public List<string> Posts { get; } = new List<string>();

            public byte[] Answer { get; set; } = Array.Empty<byte>();

            public HttpStatusCode Status { get; set; } = HttpStatusCode.OK;

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName == nameof(IDisposable.Dispose))
                {
                    return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                }

                if (call.MethodName != nameof(IUemSecureRestClient.PostAsByteArrayAsync))
                {
                    return new ReturnMessage(new NotSupportedException(call.MethodName), call);
                }

                Posts.Add((string)call.Args[0]);
                var response = new HttpResponseMessage(Status) { Content = new ByteArrayContent(Answer) };
                return new ReturnMessage(Task.FromResult(response), null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>Answers the named members with the given values; any other member throws.</summary>
        private sealed class Answering : RealProxy
        {
            private readonly Dictionary<string, object> answers;

            public Answering(Type type, params (string member, object value)[] answers) : base(type) =>
                this.answers = answers.ToDictionary(a => a.member, a => a.value);

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return answers.TryGetValue(call.MethodName, out var value)
                    ? new ReturnMessage(value, null, 0, call.LogicalCallContext, call)
                    : new ReturnMessage(new NotSupportedException(call.MethodName), call);
            }
        }

        /// <summary>
        /// The prompt's pipe as it listens on Windows: until the prompt replies or the wait is cancelled (under Mono a
        /// pipe's wait for a client goes on when it is cancelled).
        /// </summary>
        private sealed class ListeningPipe : RealProxy
        {
            public ListeningPipe() : base(typeof(IPipeServer)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var answer = call.MethodName == nameof(IPipeServer.StartAsync)
                    ? Task.Delay(Timeout.Infinite, (CancellationToken)call.Args[4]).ContinueWith(_ => { })
                    : null;
                return new ReturnMessage(answer, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>The machine's common application data folder, moved to a folder of the test's own.</summary>
        private sealed class CommonDataIn : IEnvironmentWrapper
        {
            private readonly string folder;

            public CommonDataIn(string folder) => this.folder = folder;

            public string GetFolderPath(Environment.SpecialFolder specialFolder) =>
                specialFolder == Environment.SpecialFolder.CommonApplicationData ? folder : Environment.GetFolderPath(specialFolder);
        }

        private sealed class Scheduler : IWin32TaskScheduler
        {
            public event Func<Win32AgentContext, Task> OnWin32AgentEvent;
            public event Func<Task> ResetBusinessThreads;
            public IObservable<Win32AgentContext> AgentContext { get; } = new Subject<Win32AgentContext>();
            public CancellationToken Cancellation => CancellationToken.None;
            public ManualResetEvent ContinueUpgradeEvent { get; } = new ManualResetEvent(true);
            public ManualResetEvent AgentEnrolledEvent { get; } = new ManualResetEvent(true);
            public Task Raise(Win32AgentEvent agentEvent) => OnWin32AgentEvent(new Win32AgentContext { Event = agentEvent });
        }
    }

    [CollectionDefinition(nameof(BitLockerBusinessTests), DisableParallelization = true)]
    public sealed class BitLockerBusinessCollection
    {
    }
}
