/*
 * Collects the applications recorded under a current-user registry subkey whose path comes in the
 * IPC request. It reads that subkey through the 32-bit registry view and, on a 64-bit operating
 * system, through the 64-bit view as well. Each view's entries come from the application details
 * provider. They are marked as not device-scoped and tagged with the architecture the unified app
 * sample utility reports for that view, then appended into one list. Failures are logged rather
 * than thrown, and the response always carries a list, empty or partly filled.
 */
namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.Applist
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
    using VELVEREN.Win32.Agent.Entity.Ipc;
    using VELVEREN.Win32.Utilities.ApplicationDetailsProvider;
    using VELVEREN.Win32.Utilities.Extensions;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using VELVEREN.Win32.Utilities.UnifiedAppSample;
    using Microsoft.Extensions.Logging;
    using Microsoft.Win32;

    public class CurrentUserApplistHandler : IIpcHandler
    {
        private readonly IApplicationDetailsProvider applicationDetailsProvider;

        private readonly IHelper helper;

        private readonly IUnifiedAppSampleUtility unifiedAppSampleUtility;

        private readonly IRegistryManager registryManager;

        private readonly ILogger<CurrentUserApplistHandler> logger;

        public CurrentUserApplistHandler(
            IApplicationDetailsProvider applicationDetailsProvider,
            IHelper helper,
            IUnifiedAppSampleUtility unifiedAppSampleUtility,
            IRegistryManager registryManager,
            ILogger<CurrentUserApplistHandler> logger)
        {
            this.applicationDetailsProvider = applicationDetailsProvider;
            this.helper = helper;
            this.unifiedAppSampleUtility = unifiedAppSampleUtility;
            this.registryManager = registryManager;
            this.logger = logger;
        }

        public IpcResponse ProcessRequest(IpcEntity ipcEntity)
        {
            // Starts empty so that every return path, including the one after the catch, hands
            // back a list. Entries gathered before an exception stay in it because each stage
            // reassigns this variable.
            var applicationList = new List<Application>();

            try
            {
                var user = ipcEntity.RequestObject?.ToString();

                // A null, empty or whitespace request returns the empty list without opening any
                // registry key.
                if (string.IsNullOrWhiteSpace(user))
                {
                    return new IpcResponse { Response = applicationList };
                }

                // The request string is used directly as the subkey path below the current-user
                // hive.
                using (var hkcu32 = this.registryManager.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
                using (var uninstallKey32 = this.registryManager.OpenSubKey(hkcu32, user))
                {
                    applicationList = applicationList.Concat(this.applicationDetailsProvider.GetApplicationDetailsFromRegistry(uninstallKey32)).ToList();

                    var architecture = this.unifiedAppSampleUtility.GetArchitectureType(RegistryView.Registry32);

                    // Runs before the 64-bit entries are appended, so only the 32-bit entries get
                    // the 32-bit architecture; the 64-bit entries are tagged separately below.
                    applicationList?.ForEach(a =>
                    {
                        a.IsDeviceScope = false;
                        a.ArchitectureType = architecture;
                    });
                }

                if (this.helper.Is64BitOperatingSystem())
                {
                    using (var hklm = this.registryManager.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
                        using (var uninstallKey = this.registryManager.OpenSubKey(hklm, user))
                        {
                            // A missing 64-bit subkey is skipped, leaving the 32-bit results as
                            // the whole answer.
                            if (uninstallKey != null)
                            {
                                var applicationList64 = this.applicationDetailsProvider.GetApplicationDetailsFromRegistry(uninstallKey);

                                var architecture = this.unifiedAppSampleUtility.GetArchitectureType(RegistryView.Registry64);

                                applicationList64?.ForEach(a =>
                                {
                                    a.IsDeviceScope = false;
                                    a.ArchitectureType = architecture;
                                });

                                // A null result from the provider adds nothing instead of failing
                                // the concatenation.
                                applicationList = applicationList.Concat(applicationList64 ?? Enumerable.Empty<Application>()).ToList();
                            }
                        }
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "error while getting current app for applist sample");
            }

            return new IpcResponse { Response = applicationList };
        }
    }
}
