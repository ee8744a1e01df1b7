using System;
using System.Collections.Generic;
using System.IO;
using EvviNo.Hub.UpdateManager;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.FileAction;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Implementation;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity.Service;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.DI;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Implementation;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Win32;
using IRegistryManager = VELVEREN.Win32.Utilities.RegistryManager.IRegistryManager;
using Xunit;

namespace Agent.Tests.HealthMonitoringBusiness
{
    /// <summary>
    /// The health monitoring business as its service program registers it (AddHealthMonitoringBusiness),
    /// over the real registry (Mono's under Linux); the service control manager and the Hub repair
    /// stand behind recording fakes registered first.
    /// </summary>
    public class HealthMonitoringBusinessTests : IDisposable
    {
        private const string AgentKey = @"SOFTWARE\LANVAREN";
        private readonly FakeServiceInstallHelper serviceHelper = new FakeServiceInstallHelper();
        private readonly FakeTriggerRepair repair = new FakeTriggerRepair();
        private readonly ServiceProvider services;

        public HealthMonitoringBusinessTests()
        {
            services = new ServiceCollection()
                .AddLogging()
                .AddSingleton<IServiceInstallHelper>(serviceHelper)
                .AddSingleton<ITriggerRepair>(repair)
                .AddHealthMonitoringBusiness()
                .BuildServiceProvider();
            Registry.DeleteValue(AgentKey, "awsecureV2", false);
            Registry.DeleteValue(AgentKey, Constants.Upgrade, false);
            services.GetRequiredService<IUpdateContextProvider>().SetState(UpdateState.None);
        }

        private IRegistryManager Registry => services.GetRequiredService<IRegistryManager>();

        public void Dispose()
        {
            Registry.DeleteValue(AgentKey, "awsecureV2", false);
            Registry.DeleteValue(AgentKey, Constants.Upgrade, false);
            services.Dispose();
        }

        [Theory]
        [InlineData(UpdateState.None, true, true)]
        [InlineData(UpdateState.Executing, true, false)]
        [InlineData(UpdateState.None, false, false)]
        public void StoppedAgentServiceIsStartedUnlessUpdatingOrUnregistered(UpdateState state, bool registered, bool started)
        {
            serviceHelper.Status = ServiceInstallState.Stopped;
            services.GetRequiredService<IUpdateContextProvider>().SetState(state);
            if (registered)
            {
                Registry.SetValue<string>(AgentKey, "awsecureV2", "x");
            }

            services.GetRequiredService<IMonitorService>().RestartLanvaRenService();

            Assert.Equal(started, serviceHelper.Started.Contains("LanvarenService"));
        }

        [Fact]
        public void RunningMsiKeepsAgentServiceStopped()
        {
            serviceHelper.Status = ServiceInstallState.Stopped;
            Registry.SetValue<string>(AgentKey, "awsecureV2", "x");
            Registry.SetValue<string>(AgentKey, Constants.Upgrade, "True");

            services.GetRequiredService<IMonitorService>().RestartLanvaRenService();

            Assert.Empty(serviceHelper.Started);
        }

        [Fact]
        public void RepairRequestTriggersRepairOnceAndIsCleared()
        {
            var monitor = services.GetRequiredService<IMonitorForCommand>();
            Registry.SetValue<int>(Constants.HealthMonitoringRegistryPath, Constants.RepairHub, 1);

            monitor.CheckRegistryForRepairAction();
            monitor.CheckRegistryForRepairAction();

            Assert.Equal(1, repair.Count);
            Assert.False(Registry.HasValue(Constants.HealthMonitoringRegistryPath, Constants.RepairHub));
        }

        [Fact]
        public void MissingMonitorServiceIsRestoredFromShadowAndInstalled()
        {
            var root = Path.Combine(Path.GetTempPath(), "hm-business-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, Constants.ShadowFolder));
            File.WriteAllText(Path.Combine(root, Constants.ShadowFolder, Constants.HealthMonitoringServiceProcessName), "exe");
            try
            {
                serviceHelper.Status = ServiceInstallState.NotInstalled;
                var fileActions = new InstallFolderFileActions(root);
                var validator = new RecoveryValidator(new FileSystemWrapper(), fileActions, new ProcessWrapper(NullLogger<ProcessWrapper>.Instance),
                    serviceHelper, NullLogger<RecoveryValidator>.Instance);

                validator.VerifyAndInstallService();

                var servicePath = Path.Combine(root, Constants.ServiceFolder, Constants.HealthMonitoringServiceProcessName);
                Assert.Equal(servicePath, serviceHelper.Installed);
                Assert.True(File.Exists(servicePath));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        private sealed class FakeTriggerRepair : ITriggerRepair
        {
            public int Count { get; private set; }

            public bool TriggerRepair() => ++Count > 0;

            public bool LaunchRepair(string productCode) => TriggerRepair();
        }

        private sealed class FakeServiceInstallHelper : IServiceInstallHelper
        {
            public ServiceInstallState Status { get; set; }

            public List<string> Started { get; } = new List<string>();

            public string Installed { get; private set; }

            public ServiceInstallState GetServiceStatus(string serviceName) => Status;

            public bool StartInstalledService(string serviceName)
            {
                Started.Add(serviceName);
                return true;
            }

            public bool InstallAndStart(string serviceName, string displayName, string fileName, string arguments = null, string description = null)
            {
                Installed = fileName;
                return true;
            }

            public void Uninstall(string serviceName) => Status = ServiceInstallState.NotInstalled;

            public bool IsServiceInstalled(string serviceName) => Status != ServiceInstallState.NotInstalled;

            public bool RestartService(string serviceName) => StartInstalledService(serviceName);

            public void StartService(string name) => StartInstalledService(name);

            public void StopService(string serviceName) => Status = ServiceInstallState.Stopped;

            public bool SetServicePermissions(string serviceName, bool grantWriteAccess = false) => true;

            public void SetServiceProperties(string serviceName, ScActionType actionType, string serviceFolderName, string serviceProcessName)
            {
            }
        }

        /// <summary>
        /// The real file actions with the install location in a temporary folder.
        /// </summary>
        private sealed class InstallFolderFileActions : IPerformFileActions
        {
            private readonly string root;
            private readonly FileActions actions = new FileActions(new FileSystemWrapper(), NullLogger<FileActions>.Instance);

            public InstallFolderFileActions(string root) => this.root = root;

            public string GetRecoveryServiceInstallLocation() => root;

            public string GetRecoveryServicePath(string serviceFolder, string recoveryServiceProcessName) => Path.Combine(root, serviceFolder, recoveryServiceProcessName);

            public void DeleteDirectoryContent(string directory) => actions.DeleteDirectoryContent(directory);

            public bool ValidateServiceFileHash(string primaryFilePath, string secondaryFile) => actions.ValidateServiceFileHash(primaryFilePath, secondaryFile);

            public Dictionary<string, string> CalculateFileHash(string filePath) => actions.CalculateFileHash(filePath);

            public bool CopyDirectory(string sourceDir, string targetDir) => actions.CopyDirectory(sourceDir, targetDir);

            public (bool IsValid, string Hash) TryCalculateFileHash(string file) => actions.TryCalculateFileHash(file);
        }
    }
}
