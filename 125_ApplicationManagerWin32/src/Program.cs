using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.DI;
using VELVEREN.Win32.AppManagerBusiness;
using VELVEREN.Win32.AppManagerBusiness.DI;

namespace ApplicationManagerWin32
{
    /// <summary>
    /// The application manager, started by the command processor for ProvisionPackage ("hidden"): it fetches the
    /// product manifest from the application manager URL, runs each product's actions and acknowledges them there.
    /// </summary>
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var serviceCollection = new ServiceCollection();
            serviceCollection.ConfigureLogger();
            serviceCollection.AddProvider().AddCommonWin32Utilities().AddDeviceManagement().AddAppManagerProvisionHandlers()
                .AddFileExecutionHandlers().AddProvisionParsers().AddConditionHandlers();
            serviceCollection.TryAddSingleton<IProcessCancellationProvider>(new CancellationWrapper());
            serviceCollection.TryAddTransient<RequestHandler>();
            await using var serviceProvider = serviceCollection.BuildServiceProvider();
            var requestHandler = serviceProvider.GetRequiredService<RequestHandler>();
            RequestHandler.HiddenMode = args.Contains("hidden");
            await requestHandler.ProcessRequestAsync(await requestHandler.GetManifestAsync().ConfigureAwait(false)).ConfigureAwait(false);
        }
    }
}
