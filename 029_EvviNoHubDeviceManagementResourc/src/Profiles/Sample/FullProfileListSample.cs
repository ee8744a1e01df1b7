/*
 * Rebuilds native profile node cache state through IProfileStatusMigration first and then sends
 * the full profile status list through IProfileStatusReporter, always in that order.
 */
using VELVEREN.Win32.NortaRia.Profiles;
using VELVEREN.Win32.Utilities.Samples;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.DeviceManagementResources.Profiles.Sample
{
    /// <summary>
    ///     Sends full list of profiles as a sample
    /// </summary>
    public class FullProfileListSample : ISample
    {
        private readonly IProfileStatusReporter profileStatusReporter;
        private readonly ILogger<FullProfileListSample> logger;
        private readonly IProfileStatusMigration profileStatusMigration;

        public FullProfileListSample(IProfileStatusReporter profileStatusReporter,
            ILogger<FullProfileListSample> logger, IProfileStatusMigration profileStatusMigration)
        {
            this.profileStatusReporter = profileStatusReporter;
            this.logger = logger;
            this.profileStatusMigration = profileStatusMigration;
        }

        /// <summary>
        ///     Sends and reports full profile list sample
        /// </summary>
        /// <returns>True if sample successfully sent, False otherwise</returns>
        public async Task<bool> SendSampleAsync()
        {
            try
            {
                // The rehydration catches its own errors and returns a bool that is discarded
                // here, so the list is still sent when rehydration failed.
                await profileStatusMigration.RehydrateNativeProfileStatusAsync().ConfigureAwait(false);
                await profileStatusReporter.SendFullListProfilesStatusSampleAsync().ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                // False comes only from an exception, mainly one from the reporter; it is logged
                // and not rethrown.
                logger.LogError(ex, "Failed to send full profile list sample.");
                return false;
            }
        }
    }
}
