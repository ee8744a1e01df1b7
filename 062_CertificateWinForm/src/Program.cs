/*
 * Builds the dependency-injection container that the hidden Form1 resolves from while it runs,
 * registering PasscodeHelper, the file-system wrapper and the helper services as singletons. The
 * provider is published through the static ServiceProviderHandle before the form is constructed,
 * so lookups in Form1_Load succeed. Its using scope ends, disposing the provider, only when
 * Application.Run returns after the form calls Application.Exit.
 */
using System;
using System.Windows.Forms;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.Wrapper.Implementation;
using IServiceProvider = System.IServiceProvider;

namespace CertificateWinForm
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            var serviceCollection = new ServiceCollection();
            serviceCollection.AddSingleton<PasscodeHelper>();
            serviceCollection.AddSingleton<IFileSystemWrapper, FileSystemWrapper>();
            serviceCollection.AddSingleton<IHelperInternal, HelperInternal>();
            serviceCollection.AddSingleton<IHelper, Helper>();
            serviceCollection.AddWin32UtilitiesCore().AddDeviceManagement();
            serviceCollection.ConfigureLogger();
            using (var serviceProvider = serviceCollection.BuildServiceProvider())
            {
                // This must be assigned before new Form1 runs, since Form1 reads the provider only
                // through this static handle and not through a constructor parameter.
                ServiceProviderHandle.ServiceProvider = serviceProvider;
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // The raw command-line arguments pass straight to Form1, whose constructor chooses
                // the task and whose Load handler carries it out.
                Application.Run(new Form1(args));
            }
        }
    }
}
