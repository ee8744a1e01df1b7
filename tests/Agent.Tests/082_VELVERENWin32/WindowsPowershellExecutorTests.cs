using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Utilities.Powershell;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The agent's PowerShell runner for scripts with a user interface (<see cref="WindowsPowershellExecutor"/>).
    /// </summary>
    public class WindowsPowershellExecutorTests
    {
        [Fact]
        public async Task AScriptForBothArchitectures_IsNotRefused()
        {
            using (var services = new ServiceCollection().AddLogging().AddWin32UtilitiesCore().AddDeviceManagement().BuildServiceProvider())
            {
                var executor = ActivatorUtilities.CreateInstance<WindowsPowershellExecutor>(services);

                // The system context without a user interface is refused only after the script's architecture is resolved.
                var result = await executor.ExecutePowershellCommandWithUiAsync("Get-Date", 30, ExecutionArchitecture.Both, ExecutionContext.SystemWithoutUi);

                Assert.Equal(PowershellErrorCode.InvalidExecutionContext, result.ErrorCode);
            }
        }
    }
}
