/*
 * Keeps a record of pending reboot requests as one subkey per resource under a single
 * "SOFTWARE\LANVAREN\Applications" key, reached through the injected registry manager, and answers
 * queries over those records. Writes open or create that parent key, then a subkey named by the
 * app Guid or resource id, storing the deadline, name, UTC entry time and sometimes an install
 * status or resource type. Reads enumerate the subkeys to list names, test whether an id is
 * present, find the earliest deadline, or delete entries older than a given reboot time. Each
 * operation after the constructor catches and logs its own exceptions and falls back to an empty
 * string, false or no change. Timestamps are written and parsed as "yyyy-MM-ddTHH:mm:ssZ" in
 * invariant culture, so the deadline and cleanup queries only see values stored in exactly that
 * text form.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using VELVEREN.Win32.Agent.Entity.SystemReboot;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.RebootManagement.Interfaces;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace VELVEREN.Win32.Utilities.RebootManagement
{
    /// <summary>
    /// Class defining operations to be performed on reboot registry
    /// </summary>
    public class RebootRegistryOperations : IPerformRebootRegistryOperations
    {
        /// <summary>
        /// Value names stored under each resource subkey; Deadline and EntryTime are parsed back by
        /// GetDeadlineFromRegistry and RemoveRebootedResources, and Name by
        /// GetResourcesNamesForReboot.
        /// </summary>
        public const string RebootDeadline = "Deadline";

        public const string ResourceName = "Name";

        public const string RebootEntryTime = "EntryTime";

        /// <summary>
        /// Written only by the string-based CreateRebootRegistry overload and never read in this
        /// class.
        /// </summary>
        public const string ResourceType = "ResourceType";
        
        /// <summary>
        /// Each method opens the base key itself inside a using block and disposes it, so this
        /// class keeps no registry handle between calls.
        /// </summary>
        private readonly IRegistryManager registryManager;

        private readonly ILogger<RebootRegistryOperations> logger;

        public RebootRegistryOperations(IRegistryManager registryManager, ILogger<RebootRegistryOperations> logger)
        {
            this.registryManager = registryManager;
            this.logger = logger;
        }

        /// <summary>
        /// Get list of resources that are present in registry cache and ready for reboot
        /// </summary>
        /// <returns>Resources requesting reboot.</returns>
        public string GetResourcesNamesForReboot()
        {
            // Builds a newline-separated list of the Name value of every entry subkey, reading
            // each subkey in the order the manager enumerates them.
            try
            {
                using (var unifiedAccessKey = registryManager.OpenBaseKey())
                {
                    using (var rebootResourceRegistry = registryManager.OpenSubKey(unifiedAccessKey, "SOFTWARE\\LANVAREN\\Applications", true))
                    {
                        // When the parent key does not exist, control falls through to the
                        // empty-string return below.
                        if (rebootResourceRegistry != null)
                        {
                            var output = new StringBuilder();
                            var rebootAppSubKeyNames = registryManager.GetSubKeyNames(rebootResourceRegistry);
                            foreach (var rebootAppSubKeyName in rebootAppSubKeyNames)
                            {
                                using (var rebootAppResources = registryManager.OpenSubKey(rebootResourceRegistry, rebootAppSubKeyName))
                                {
                                    // Subkeys with no Name value, or an empty one, add nothing to
                                    // the output.
                                    var appName = registryManager.GetValue(rebootAppResources, ResourceName)?.ToString();
                                    if (!string.IsNullOrEmpty(appName))
                                    {
                                        // AppendLine puts a line break after every name, so
                                        // entries named A and B give "A", a break, "B" and a
                                        // trailing break.
                                        output.AppendLine(appName);
                                    }
                                }
                            }

                            // If the key exists but no subkey has a name, this still returns an
                            // empty string, the same result as a missing key or a caught error.
                            return output.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while fetching resources for reboot");
            }

            return string.Empty;
        }

        /// <summary>
        /// Create reboot registry entry
        /// </summary>
        /// <param name="systemRebootInput"></param>
        public void CreateRebootRegistry(SystemRebootInput systemRebootInput)
        {
            // Writes one subkey per app in the request; all of them get the request's single
            // Deadline value.
            try
            {
                using (var unifiedAccessKey = registryManager.OpenBaseKey())
                {
                    // The parent key is opened for writing and created only if opening returns
                    // null.
                    using (var rebootResourceRegistry = registryManager.OpenSubKey(unifiedAccessKey, "SOFTWARE\\LANVAREN\\Applications", true) ??
                                                        registryManager.CreateSubKey(unifiedAccessKey, "SOFTWARE\\LANVAREN\\Applications"))
                    {
                        foreach (var appDetail in systemRebootInput.Apps)
                        {
                            // The subkey name is the app's Guid, and
                            // RemoveRebootRegistry(SystemRebootInput) deletes by that same Guid.
                            using (var appJournalRegistry = registryManager.CreateSubKey(rebootResourceRegistry, appDetail.Guid))
                            {
                                registryManager.SetValue(appJournalRegistry, RebootDeadline, systemRebootInput.Deadline);
                                registryManager.SetValue(appJournalRegistry, ResourceName, appDetail.Name);
                                // Install Status is stored only when the app carries a value,
                                // under a literal name with a space instead of one of the
                                // constants above.
                                if (appDetail.InstallStatus.HasValue)
                                {
                                    registryManager.SetValue(appJournalRegistry, "Install Status", appDetail.InstallStatus);
                                }

                                // The entry time is current UTC with a literal Z.
                                // RemoveRebootedResources compares it to a reboot time, so an
                                // entry written at 10:00:00Z is removed for a reboot at 10:05:00Z.
                                registryManager.SetValue(appJournalRegistry, RebootEntryTime, DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception part-way through the loop leaves the apps already written in place.
                logger.LogError(ex, "Unable to create reboot entry in registry");
            }
        }

        /// <summary>
        /// Create reboot registry entry
        /// </summary>
        /// <param name="resourceId">Guid or Name of resource</param>
        /// <param name="name">Name of resource if resourceId is Guid</param>
        /// <param name="delayAfter">Reboot deadline</param>
        /// <param name="resourceType">Document or Flow or Application</param>
        public void CreateRebootRegistry(string resourceId, string name, string delayAfter, string resourceType)
        {
            try
            {
                using (var unifiedAccessKey = registryManager.OpenBaseKey())
                {
                    using (var rebootResourceRegistry = registryManager.OpenSubKey(unifiedAccessKey, "SOFTWARE\\LANVAREN\\Applications", true) ??
                                                        registryManager.CreateSubKey(unifiedAccessKey, "SOFTWARE\\LANVAREN\\Applications"))
                    {
                        // The caller's resourceId, either a Guid or a name, becomes the subkey
                        // name, so IsRebootResourceInRegistry and RemoveRebootRegistry(string)
                        // must be given the same text.
                        using (var appJournalRegistry = registryManager.CreateSubKey(rebootResourceRegistry, resourceId))
                        {
                            registryManager.SetValue(appJournalRegistry, RebootDeadline, delayAfter);
                            registryManager.SetValue(appJournalRegistry, ResourceName, name);
                            registryManager.SetValue(appJournalRegistry, RebootEntryTime, DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
                            // The resource type is stored only in this overload.
                            registryManager.SetValue(appJournalRegistry, ResourceType, resourceType);

                            logger.LogDebug("CreateRebootRegistry: {Id}, {DelayAfter}, {Name}, {ResourceType}", resourceId, delayAfter, name, resourceType);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to create reboot entry in registry");
            }
        }

        /// <summary>
        /// Remove reboot registry entry
        /// </summary>
        public void RemoveRebootRegistry(SystemRebootInput systemRebootInput)
        {
            try
            {
                using (var unifiedAccessKey = registryManager.OpenBaseKey())
                {
                    using (var rebootResourcesRegistry = registryManager.OpenSubKey(unifiedAccessKey, "SOFTWARE\\LANVAREN\\Applications", true))
                    {
                        if (rebootResourcesRegistry != null)
                        {
                            foreach (var appDetail in systemRebootInput.Apps)
                            {
                                // The third argument is false here and true in the single-id
                                // overload; under RegistryKey.DeleteSubKey semantics it decides
                                // whether a missing subkey throws.
                                registryManager.DeleteSubKey(rebootResourcesRegistry, appDetail.Guid, false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, so later apps in the request keep their entries.
                logger.LogError(ex, "Unable to remove reboot entry in registry");
            }
        }

        /// <summary>
        /// Remove reboot registry entry
        /// </summary>
        /// <returns>true on successfully removed from registry else false</returns>
        public bool RemoveRebootRegistry(string resourceId)
        {
            try
            {
                using (var unifiedAccessKey = registryManager.OpenBaseKey())
                {
                    using (var rebootResourcesRegistry = registryManager.OpenSubKey(unifiedAccessKey, "SOFTWARE\\LANVAREN\\Applications", true))
                    {
                        if (rebootResourcesRegistry != null)
                        {
                            // With the true flag, a missing subkey surfaces as an exception, which
                            // the catch turns into a false result.
                            registryManager.DeleteSubKey(rebootResourcesRegistry, resourceId, true);
                            // True means the delete call returned; a missing parent key skips this
                            // and yields false.
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to remove reboot registry");
            }

            return false;
        }

        /// <summary>
        /// Removes reboot cache from registry
        /// </summary>
        public void RemoveRebootRegistry()
        {
            try
            {
                using (var unifiedAccessKey = registryManager.OpenBaseKey())
                {
                    using (var rebootResourcesRegistry = registryManager.OpenSubKey(unifiedAccessKey, "SOFTWARE\\LANVAREN\\Applications", true))
                    {
                        // A missing parent key is only logged, since there is nothing to delete.
                        if (rebootResourcesRegistry == null)
                        {
                            logger.LogDebug("No resources are present in reboot registry cache for removal.");
                        }
                        else
                        {
                            // The whole parent key and all entries are deleted from the base key
                            // rather than from the opened handle, so the next create call has to
                            // rebuild the parent key.
                            registryManager.DeleteSubKeyTree(unifiedAccessKey, "SOFTWARE\\LANVAREN\\Applications", false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to remove reboot registry");
            }
        }

        /// <summary>
        /// Checks if reboot resource is in registry
        /// </summary>
        /// <param name="resourceId"> Resource Id thats to be searched in registry </param>
        /// <returns> true if resource is in registry false other wise </returns>
        public bool IsRebootResourceInRegistry(string resourceId)
        {
            try
            {
                using (var unifiedAccessKey = registryManager.OpenBaseKey())
                {
                    using (var rebootResourcesRegistry = registryManager.OpenSubKey(unifiedAccessKey, "SOFTWARE\\LANVAREN\\Applications", true))
                    {
                        if (rebootResourcesRegistry != null)
                        {
                            var subKeyNames = registryManager.GetSubKeyNames(rebootResourcesRegistry);
                            // Contains uses the default string equality, an exact case-sensitive
                            // match, and a null name list counts as not present.
                            return subKeyNames?.Contains(resourceId) == true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to check reboot registry");
            }

            return false;
        }

        /// <summary>
        /// Remove reboot entry from registry based on reboot time
        /// </summary>
        /// <param name="rebootDatetime"></param>
        /// <returns>false if nothing is removed otherwise true</returns>
        public bool RemoveRebootedResources(DateTime rebootDatetime)
        {
            // Set to true once any single deletion reports success; an exception part-way through
            // keeps the result gathered so far.
            var removedAnything = false;

            try
            {
                using (var unifiedAccessKey = registryManager.OpenBaseKey())
                {
                    using (var rebootResourcesRegistry = registryManager.OpenSubKey(unifiedAccessKey, "SOFTWARE\\LANVAREN\\Applications", true))
                    {
                        if (rebootResourcesRegistry != null)
                        {
                            var rebootAppSubKeyNames = registryManager.GetSubKeyNames(rebootResourcesRegistry);

                            foreach (var rebootAppSubKeyName in rebootAppSubKeyNames)
                            {
                                using (var rebootAppResources = registryManager.OpenSubKey(rebootResourcesRegistry, rebootAppSubKeyName, true))
                                {
                                    // A missing or unparseable entry time becomes an empty string
                                    // that fails to parse, so such entries are kept. Only entries
                                    // strictly older than rebootDatetime are removed; an entry
                                    // time equal to it stays.
                                    if ((registryManager.GetValue(rebootAppResources, RebootEntryTime)?.ToString() ?? string.Empty).TryParseDateToUtc("yyyy-MM-ddTHH:mm:ssZ", out var entryTime) && rebootDatetime > entryTime)
                                    {
                                        logger.LogDebug("removed: {Resources}", rebootAppSubKeyName);
                                        // The call is placed before the || so it runs for every
                                        // matching entry even after removedAnything is already
                                        // true. It reopens the registry through the single-id
                                        // overload.
                                        removedAnything = RemoveRebootRegistry(rebootAppSubKeyName) || removedAnything;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to remove the reboot registry");
            }

            return removedAnything;
        }

        /// <summary>
        /// Returns the earliest parseable Deadline among all entries in the same text format, or an
        /// empty string when there is none.
        /// </summary>
        public string GetDeadlineFromRegistry()
        {
            // DateTime.MaxValue marks that no deadline has been found yet, and any parsed deadline
            // is earlier than it.
            var rebootDeadline = DateTime.MaxValue;
            try
            {
                using (var unifiedAccessKey = registryManager.OpenBaseKey())
                {
                    using (var rebootResourcesRegistry = registryManager.OpenSubKey(unifiedAccessKey, "SOFTWARE\\LANVAREN\\Applications", true))
                    {
                        if (rebootResourcesRegistry != null)
                        {
                            var rebootAppSubKeyNames = registryManager.GetSubKeyNames(rebootResourcesRegistry);

                            foreach (var rebootAppSubKeyName in rebootAppSubKeyNames)
                            {
                                using (var rebootAppResources = registryManager.OpenSubKey(rebootResourcesRegistry, rebootAppSubKeyName, true))
                                {
                                    // Get the reboot deadline from each app
                                    if ((registryManager.GetValue(rebootAppResources, RebootDeadline)?.ToString() ?? string.Empty).TryParseDateToUtc("yyyy-MM-ddTHH:mm:ssZ", out var deadlineTime) &&
                                        rebootDeadline > deadlineTime)
                                    {
                                        // Keeps the minimum: entries with deadlines of 09:00Z and
                                        // 08:00Z on the same day leave 08:00Z.
                                        rebootDeadline = deadlineTime;
                                    }
                                }
                            }
                        }

                        // Reached with the sentinel when the parent key is missing, has no
                        // subkeys, or no deadline parses.
                        if (rebootDeadline == DateTime.MaxValue)
                        {
                            // reboot registry is empty, return string.Empty
                            return string.Empty;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while fetching deadline for reboot");
                // Errors are logged and reported as an empty string, the same result as an empty
                // registry.
                return string.Empty;
            }

            // Formatted with the same pattern used for parsing, so the result can be stored and
            // parsed again.
            return rebootDeadline.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }
    }
}
