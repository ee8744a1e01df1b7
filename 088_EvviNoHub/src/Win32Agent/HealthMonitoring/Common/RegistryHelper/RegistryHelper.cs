/*
 * Looks up two identifiers in the registry through IRegistryManager. Each lookup returns the name
 * of the first matching subkey, or null. GetHubProductCodeFromRegistry scans the product subkeys
 * under a path the caller gives, in the 64-bit local-machine view, for one whose display name
 * matches. GetEnrollmentGuidFromRegistry takes the subkey names under the accounts key and returns
 * the first that has an enrollment entry in state "1". Keys are opened in using blocks so each
 * handle closes when its step ends, and any exception becomes a logged error and a null result.
 */
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.FileAction;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Interface;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity;

namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.RegistryHelper
{
    public class RegistryHelper : IRegistryHelper
    {
        private readonly IRegistryManager registryWrapper;
        private readonly ILogger<RegistryHelper> logger;
        /// <summary>
        /// The value name read from each enrollment key; EnrollmentStatus is the state text that
        /// counts as a match.
        /// </summary>
        private const string EnrollmentStateKeyName = "EnrollmentState";
        private const string EnrollmentStatus = "1";

        public RegistryHelper(IRegistryManager registryWrapper, ILogger<RegistryHelper> logger)
        {
            this.registryWrapper = registryWrapper;
            this.logger = logger;
        }

        public string GetHubProductCodeFromRegistry(string productDisplayName, string keyPath)
        {
            try
            {
                // The 64-bit view is opened explicitly, so a 32-bit process reads the same keys as
                // a 64-bit one.
                using (var baseKey = registryWrapper.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (var parentSubKey = registryWrapper.OpenSubKey(baseKey, keyPath))
                    {
                        if (parentSubKey != null)
                        {
                            var subKeys = registryWrapper.GetSubKeyNames(parentSubKey);

                            // Subkeys are checked in the order GetSubKeyNames returns them, and
                            // subkeys that lack the display name value are passed over. The first
                            // exact match wins; a missing key path or no match gives null.
                            foreach (var subKeyName in subKeys)
                            {
                                using (var childSubKey = registryWrapper.OpenSubKey(parentSubKey, subKeyName))
                                {
                                    if (childSubKey != null)
                                    {
                                        var displayName = registryWrapper.GetValue(childSubKey, Constants.DisplayName);

                                        if (displayName != null && displayName.Equals(productDisplayName))
                                        {
                                            return subKeyName;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Error occured while getting Product");
            }

            return null;
        }

        public string GetEnrollmentGuidFromRegistry()
        {
            try
            {
                using (var parentRegistryKey = registryWrapper.OpenBaseKey())
                {
                    using (var accountSubKey = registryWrapper.OpenSubKey(parentRegistryKey, Constants.AccountsKeyPath))
                    {
                        if (accountSubKey != null)
                        {
                            var subKeys = registryWrapper.GetSubKeyNames(accountSubKey);
                            // An accounts key with no subkeys is logged as not enrolled; a missing
                            // accounts key returns null without this log.
                            if (subKeys.Length == 0)
                            {
                                logger.LogInformation("No Accounts key exists. DM is not enrolled");
                                return null;
                            }

                            foreach (var subKeyName in subKeys)
                            {
                                // Each account name is looked up under the enrollments path from
                                // the base key, not under the accounts key, and names with no
                                // enrollment entry are skipped. Example: for accounts A and B,
                                // where A's state is 0 and B's is 1, the result is B.
                                using (var enrollmentSubKey = registryWrapper.OpenSubKey(parentRegistryKey, $"{Constants.EnrollmentsKeyPath}\\{subKeyName}"))
                                {
                                    if (enrollmentSubKey != null)
                                    {
                                        var enrollmentStatus = registryWrapper.GetValue(enrollmentSubKey, EnrollmentStateKeyName);

                                        // The state is compared as text, so a stored number 1 and
                                        // a stored string "1" both match.
                                        if (enrollmentStatus != null && enrollmentStatus.ToString().Equals(EnrollmentStatus, StringComparison.OrdinalIgnoreCase))
                                        {
                                            return subKeyName;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to Fetch DM Enrollment guid through registry");
            }

            return null;
        }
    }
}
