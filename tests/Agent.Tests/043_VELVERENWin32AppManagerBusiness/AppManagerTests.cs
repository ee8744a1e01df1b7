using System;
using System.IO;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AppManagerBusiness.DI;
using VELVEREN.Win32.AppManagerBusiness.Helpers;
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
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
        private readonly ServiceProvider provider;

        public AppManagerTests()
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.TryAddSingleton<IProcessCancellationProvider>(new CancellationWrapper());
            services.AddWin32UtilitiesMinimum();
            services.AddDeviceManagement();
            services.AddAppManagerProvisionHandlers();
            services.AddConditionHandlers();
            provider = services.BuildServiceProvider();
            folder = Path.Combine(Directory.CreateDirectory(Path.Combine(root, "D:")).FullName, "work");
        }

        public void Dispose()
        {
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

        private static BaseCondition Schedule(DateTime at) => new BaseCondition
        {
            Condition = ConditionsEnum.Recurrence,
            PayLoad = $"<condition><parms><parm name=\"1\" value=\"{at.Month}\" /><parm name=\"2\" value=\"{at.Day}\" /><parm name=\"3\" value=\"{at.Year}\" /><parm name=\"4\" value=\"{at.Hour}\" /><parm name=\"5\" value=\"{at.Minute}\" /></parms></condition>",
        };
    }
}
