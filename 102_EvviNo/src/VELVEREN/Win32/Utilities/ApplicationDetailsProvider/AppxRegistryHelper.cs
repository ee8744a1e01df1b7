/*
 * Lists Appx packages from the current user's registry repository rather than from the package
 * manager. It picks the 64- or 32-bit registry view from the OS bitness and walks every subkey
 * under the packages repository. From each subkey it reads the PackageID value, keeps those with
 * at least three underscore-separated parts, and takes the version from the second part. Registry
 * keys are disposed after use, and any exception turns into a failed Result carrying the list
 * built so far.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace VELVEREN.Win32.Utilities.ApplicationDetailsProvider
{
    public class AppxRegistryHelper : IAppxRegistryHelper
    {
        private readonly IRegistryManager registryManager;
        private readonly IHelper helper;
        private readonly ILogger<AppxRegistryHelper> logger;

        public AppxRegistryHelper(IRegistryManager registryManager, IHelper helper, ILogger<AppxRegistryHelper> logger)
        {
            this.registryManager = registryManager;
            this.helper = helper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public Result<IEnumerable<Application>> GetAppxPackages()
        {
            // Declared outside the try so the catch can return whatever was collected before an
            // error.
            var applicationList = new List<Application>();

            try
            {
                var is64BitOs = helper.Is64BitOperatingSystem();

                //Gets registry for the current user
                using (var registryBaseKey = registryManager.OpenBaseKey(RegistryHive.CurrentUser, is64BitOs ? RegistryView.Registry64 : RegistryView.Registry32))
                using (var productKey = registryBaseKey.OpenSubKey("Software\\Classes\\Local Settings\\Software\\Microsoft\\Windows\\CurrentVersion\\AppModel\\Repository\\Packages"))
                {
                    var subKeysList = registryManager.GetSubKeyNames(productKey);

                    // Appx applications are installed per user and are generally updated per user instead of installing/updating using the product key (MSI based installation)
                    foreach (var subKey in subKeysList)
                    {
                        // Each package subkey is opened and disposed within one iteration, so only
                        // one package key is open at a time.
                        using (var appxProduct = registryManager.OpenSubKey(productKey, subKey))
                        {
                            // The PackageID is of the format LanvaRenLLC.EvviNo_20.9.0.24_x86__htcwkw4rx2gx4
                            // The format of the PackageID is as follows
                            // <Publisher>.<Product>_<Version>_<Architecture>_<ResourceId>_<PublisherId>
                            string packageId = (string)registryManager.GetValue(appxProduct, "PackageID");
                            if (packageId != null && packageId.Split('_').Length >= 3)
                            {
                                // The Version is the second portion of the PackageID
                                string version = packageId.Split('_')[1];

                                // The Identifier holds the full PackageID, not the family name
                                // that the package manager path uses, so identifiers from the two
                                // sources differ in form.
                                applicationList.Add(new Application
                                {
                                    Identifier = packageId,
                                    Version = version,
                                });
                            }
                        }
                    }
                }

                return Result.Ok(applicationList.AsEnumerable());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while reading the appx packages from the registry.");
                return Result.Fail(applicationList.AsEnumerable());
            }
        }
    }
}
