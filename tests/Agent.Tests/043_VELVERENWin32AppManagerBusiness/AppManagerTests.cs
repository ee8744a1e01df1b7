using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Win32Agent.DI;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using Newtonsoft.Json;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AppManagerBusiness.DI;
using VELVEREN.Win32.AppManagerBusiness.Handlers;
using VELVEREN.Win32.AppManagerBusiness.Helpers;
using VELVEREN.Win32.AppManagerBusiness.Parsers;
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Xunit;

namespace Agent.Tests.AppManagerBusiness
{
    /// <summary>
    /// The product provisioning actions and conditions as the agent registers them. The actions check
    /// that a path's drive ("D:") is there: the test's folder holds a folder named "D:" standing for it.
    /// </summary>
    public class AppManagerTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "appmgr-" + Guid.NewGuid().ToString("N"));
        private readonly string folder;
        private const string EncryptionKey = @"SOFTWARE\LANVAREN\Encryption";
        private readonly ServiceProvider provider;

        public AppManagerTests()
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.TryAddSingleton<IProcessCancellationProvider>(new CancellationWrapper());
            services.AddWin32UtilitiesMinimum();
            services.AddDeviceManagement();
            services.AddAppManagerProvisionHandlers();
            // The error files go under the system drive's root, which Mono does not name (Environment.SystemDirectory is empty).
            services.AddSingleton<IFileExecutionHelper>(new ErrorFileInTheTestsFolder(root));
            services.AddFileExecutionHandlers();
            services.AddConditionHandlers();
            provider = services.BuildServiceProvider();
            folder = Path.Combine(Directory.CreateDirectory(Path.Combine(root, "D:")).FullName, "work");
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(EncryptionKey, false);
            provider.Dispose();
            Directory.Delete(root, true);
        }

        [Fact]
        public async Task ProvisionHandlers_CreateAFolderCopyAFileIntoItAndDeleteIt()
        {
            var handlers = provider.GetService<IAppManagerProvisionHandlerFactory>();
            var source = Path.Combine(folder, "source.txt");
            var target = Path.Combine(folder, "sub", "target.txt");

            var created = await handlers.CreateObject(ProvisionEnum.CreateFolder).ProcessCommandAsync(new CreateFolderEntity { Path = folder });
            Assert.True(created.Success, created.Description);
            File.WriteAllText(source, "payload");
            var copied = await handlers.CreateObject(ProvisionEnum.CopyFiles).ProcessCommandAsync(new CopyFilesEntity { Source = source, Target = target });
            Assert.True(copied.Success, copied.Description);
            Assert.Equal("payload", File.ReadAllText(target));

            Assert.True((await handlers.CreateObject(ProvisionEnum.DeleteFiles).ProcessCommandAsync(new DeleteFileEntity { Path = target })).Success);
            Assert.False(File.Exists(target));
            Assert.False((await handlers.CreateObject(ProvisionEnum.DeleteFiles).ProcessCommandAsync(new DeleteFileEntity { Path = target })).Success);
        }

        [Fact]
        public async Task ScheduleCondition_PassesOnlyOnceItsTimeHasCome()
        {
            var conditions = provider.GetService<IConditionHandlerFactory>();

            Assert.Equal(ConditionResultStatus.Success, (await conditions.CreateObject(ConditionsEnum.Recurrence).ProcessConditionAsync(Schedule(DateTime.UtcNow.AddHours(-1)))).ConditionStatus);
            Assert.Equal(ConditionResultStatus.Failed, (await conditions.CreateObject(ConditionsEnum.Recurrence).ProcessConditionAsync(Schedule(DateTime.UtcNow.AddDays(2)))).ConditionStatus);
        }

        [Fact]
        public async Task RunCommandInTheUsersSessionThatWaits_EndsAfterTheCommand()
        {
            var marker = Path.Combine(root, "ran");
            var handler = new RunCommandHandler((IHelper)new SignedInUser().GetTransparentProxy(), (IIpcHelper)new Tray().GetTransparentProxy(),
                provider.GetService<IFilePathHandler>(), provider.GetService<IFileSystemWrapper>(), provider.GetService<IFileExecutionFactory>(),
                (ICreateProcessAsUserWrapper)new UserSessionLauncher().GetTransparentProxy(), NullLogger<RunCommandHandler>.Instance);

            var response = await handler.ProcessCommandAsync(new RunCommandEntity { Command = $"/bin/sh -c \"sleep 1; touch '{marker}'\"", Context = ProvisionJobExecutionContext.CurrentUser, Wait = true });

            Assert.True(response.Success, response.Description);
            Assert.True(File.Exists(marker));
        }

        [Fact]
        public async Task BatchFileRunWithoutTimeOut_RunsToItsEndWhateverItWrites()
        {
            var marker = Path.Combine(root, "ran");
            var script = Path.Combine(root, "job.bat");
            File.WriteAllText(script, $"#!/bin/sh\nseq 1 20000\ntouch '{marker}'\n");
            Process.Start("chmod", $"+x '{script}'").WaitForExit();

            var result = await provider.GetService<IFileExecutionFactory>().GetHandler(FileType.Batch).ExecuteAsync(script, null);

            Assert.Equal(ExecutionStatus.Success, result.ExecutionStatus);
            for (var i = 0; i < 100 && !File.Exists(marker); i++)
            {
                await Task.Delay(100);
            }

            Assert.True(File.Exists(marker));
        }

        [Fact]
        public async Task OnErrorActionAfterASuccess_IsSkippedWithoutFailingTheProduct()
        {
            var store = new PackageStore();
            var product = new ProductProvisionEntity
            {
                Name = "p",
                Version = "1",
                ExistingProvisionPackage = new ProductProvisionModel(),
                ActionRequests = new BaseProvisionEntity[]
                {
                    new CreateFolderEntity { ProvisionEnum = ProvisionEnum.CreateFolder, Path = folder },
                    new DeleteFileEntity { ProvisionEnum = ProvisionEnum.DeleteFiles, Critical = CriticalActionEnum.OnErrorContinue, Path = Path.Combine(folder, "absent.txt") },
                    new CreateFolderEntity { ProvisionEnum = ProvisionEnum.CreateFolder, Critical = CriticalActionEnum.OnSuccessContinue, Path = Path.Combine(folder, "next") },
                },
            };
            var helper = new ProvisionHandlerHelper(store, provider.GetService<IAppManagerProvisionHandlerFactory>(), null, NullLogger<ProvisionHandlerHelper>.Instance);

            await helper.ProcessAllProvisionsAsync(new ManifestEntity(null, null) { ProductProvisionEntities = new[] { product } });

            Assert.True(Directory.Exists(Path.Combine(folder, "next")));
            Assert.Equal(1, store.Saved.Status);
            Assert.Equal(string.Empty, store.Saved.FailureDescription);
        }

        [Fact]
        public void EncryptedDriveMount_EndsWhenThePromptClosesWithoutAnAnswer()
        {
            File.WriteAllText(Path.Combine(root, "NativeEnrollment.exe"), "#!/bin/sh\nexit 0\n");
            Process.Start("chmod", $"+x '{Path.Combine(root, "NativeEnrollment.exe")}'").WaitForExit();

            Assert.True(Mount(signedIn: false, userProcess: null).Wait(TimeSpan.FromSeconds(30)));
        }

        [Fact]
        public void EncryptedDriveMount_KeepsTheAnswerOfThePromptInTheUsersSession()
        {
            var registryHelper = provider.GetService<IRegistryHelper>();

            Assert.True(Mount(signedIn: true, new AnsweringPrompt(registryHelper)).Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal("1", registryHelper.GetFileEncryptionRegistry("DriveMounted"));
        }

        private Task Mount(bool signedIn, IUserProcessWrapper userProcess)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(EncryptionKey))
            {
                key.SetValue("EncryptedVirtualDrive", "E");
            }

            var handler = new FilePathHandler((IHelper)new AgentFolder(root, signedIn).GetTransparentProxy(), provider.GetService<IRegistryManager>(),
                provider.GetService<IRegistryHelper>(), provider.GetService<IFileSystemWrapper>(), new AwProcess(), userProcess, NullLogger<FilePathHandler>.Instance);
            return Task.Run(() => handler.EncryptedDriveMount("E"));
        }

        [Fact]
        public void RunAction_TakesItsContextByName()
        {
            var parsed = new RunCommandParser(NullLogger<RunCommandParser>.Instance).ParseXml(
                "<action type=\"Run\"><param name=\"Command\">C:\\Scripts\\setup.ps1</param><param name=\"Context\">System</param></action>");

            Assert.Equal(ProvisionJobExecutionContext.System, Assert.IsType<RunCommandEntity>(Assert.Single(parsed)).Context);
        }

        /// <summary>A user is signed on: the helper hands out the user's token.</summary>
        private sealed class SignedInUser : RealProxy
        {
            public SignedInUser() : base(typeof(IHelper))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Assert.Equal(nameof(IHelper.GetLoggedInUserToken), call.MethodName);
                return new ReturnMessage(new SafeAccessTokenHandle(new IntPtr(1)), null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>The agent's binaries are in the test's folder; a user is signed on or not.</summary>
        private sealed class AgentFolder : RealProxy
        {
            private readonly string path;
            private readonly bool signedIn;

            public AgentFolder(string path, bool signedIn) : base(typeof(IHelper))
            {
                this.path = path;
                this.signedIn = signedIn;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result = call.MethodName == nameof(IHelper.GetLoggedInUserToken)
                    ? new SafeAccessTokenHandle(signedIn ? new IntPtr(1) : IntPtr.Zero)
                    : (object)path;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>The prompt in the user's session answers that the drive is mounted and closes.</summary>
        private sealed class AnsweringPrompt : IUserProcessWrapper
        {
            private readonly IRegistryHelper registryHelper;

            public AnsweringPrompt(IRegistryHelper registryHelper) => this.registryHelper = registryHelper;

            public bool CreateProcessAsUser(string commandLine, string workingDirectory, string userAppName, out StringBuilder output)
            {
                registryHelper.UpdateFileEncryptionRegistry("DriveMounted", "1");
                output = new StringBuilder();
                return true;
            }

            public string GetLoggedInUserName() => throw new NotSupportedException();

            public bool CreateHiddenProcessAsUser(string commandLine, string workingDirectory, string userAppName, out StringBuilder output) => throw new NotSupportedException();

            public bool CreateProcessAsUserGeneric(string commandLine, string workingDirectory, string userAppName, out StringBuilder output, bool hidden = false) => throw new NotSupportedException();
        }

        private sealed class PackageStore : IProductProvisionBusiness
        {
            public ProductProvisionModel Saved { get; private set; }

            public Task<List<ProductProvisionModel>> GetAllPackagesAsync() => throw new NotSupportedException();

            public Task SaveProductProvisionPackageAsync(ProductProvisionModel productProvisionModel)
            {
                Saved = productProvisionModel;
                return Task.CompletedTask;
            }
        }

        /// <summary>Starts the command in the user's session and returns once it has started.</summary>
        private sealed class UserSessionLauncher : RealProxy
        {
            public UserSessionLauncher() : base(typeof(ICreateProcessAsUserWrapper))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Process.Start((string)call.Args[0], (string)call.Args[2]);
                return new ReturnMessage(true, null, 0, call.LogicalCallContext, call);
            }
        }

        private sealed class ErrorFileInTheTestsFolder : IFileExecutionHelper
        {
            private readonly string root;

            public ErrorFileInTheTestsFolder(string root) => this.root = root;

            public string CreateErrorFilePath() => Path.Combine(root, Guid.NewGuid() + ".txt");
        }

        /// <summary>The request crosses the pipe as JSON to the user's process, which runs it with the handler it registers for it.</summary>
        private sealed class Tray : RealProxy
        {
            public Tray() : base(typeof(IIpcHelper))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var request = JsonConvert.DeserializeObject<IpcEntity>(JsonConvert.SerializeObject(call.Args[0]));
                Assert.Equal(IpcTypes.ProcessLaunch, request.IpcTypes);
                var response = new ProcessLaunchHandler(NullLogger<ProcessLaunchHandler>.Instance).ProcessRequestAsync(request)
                    .ContinueWith(t => JsonConvert.DeserializeObject<IpcResponse>(JsonConvert.SerializeObject(t.Result)));
                return new ReturnMessage(response, null, 0, call.LogicalCallContext, call);
            }
        }

        private static BaseCondition Schedule(DateTime at) => new BaseCondition
        {
            Condition = ConditionsEnum.Recurrence,
            PayLoad = $"<condition><parms><parm name=\"1\" value=\"{at.Month}\" /><parm name=\"2\" value=\"{at.Day}\" /><parm name=\"3\" value=\"{at.Year}\" /><parm name=\"4\" value=\"{at.Hour}\" /><parm name=\"5\" value=\"{at.Minute}\" /></parms></condition>",
        };
    }
}
