/*
 * Stores one onboarding detail in the registry as a JSON string under the value Detail of the
 * Onboarding subkey, and reads it back. A read returns null when the value is absent or cannot be
 * deserialized. A write first reads the stored copy and drops any incoming detail whose UpdatedAt
 * is older. A single static lock guards both paths across all instances, so the compare-then-write
 * in SetOnboardingDetail cannot interleave with another read or write in this process.
 */
namespace EvviNo.Hub.DeviceState
{
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using Core.Provider.Onboarding;
    using Microsoft.Extensions.Logging;
    using Microsoft.Win32;

    /// <summary>
    /// Provides detail of onboarding phase to Hub.
    /// </summary>
    public class OnboardingDetailProvider : IOnboardingDetailProvider
    {
        /// <summary>
        /// Json serializer options.
        /// </summary>
        public static readonly JsonSerializerOptions JsonSerializerOptions = new ()
        {
            Converters = { new JsonStringEnumConverter(), },
        };

        /// <summary>
        /// Static, so every provider instance takes the same lock around the shared registry value.
        /// </summary>
        private static readonly object SyncObj = new object();

        private readonly IRegistryManager registryManager;
        private readonly ILogger<OnboardingDetailProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnboardingDetailProvider"/> class.
        /// </summary>
        /// <param name="registryManager">
        /// Registry manager utility.
        /// </param>
        /// <param name="logger">
        /// Logger instance, see <see cref="ILogger"/>.
        /// </param>
        public OnboardingDetailProvider(IRegistryManager registryManager, ILogger<OnboardingDetailProvider> logger)
        {
            this.registryManager = registryManager;
            this.logger = logger;
        }

        /// <inheritdoc cref="IOnboardingDetailProvider.GetOnboardingDetail"/>
        public OnboardingDetail GetOnboardingDetail()
        {
            lock (SyncObj)
            {
                using RegistryKey registryBaseKey = this.registryManager.OpenBaseKey();
                using RegistryKey registryKey = this.registryManager.OpenSubKey(registryBaseKey, $"SOFTWARE\\LanvaRen\\Onboarding");
                var encodedDetail = this.registryManager.GetValue<string>(registryKey, "Detail", default);
                // A missing value means nothing has been stored yet, so callers get null rather
                // than an empty detail.
                if (encodedDetail is null)
                {
                    return null;
                }

                try
                {
                    // Deserializing with the same options used for writing lets enum members
                    // stored as names round-trip.
                    var detail = JsonSerializer.Deserialize<OnboardingDetail>(encodedDetail, JsonSerializerOptions);

                    return detail;
                }
                catch (JsonException jsonException)
                {
                    // A malformed stored value is logged with its raw string and then treated like
                    // a missing one, so the next SetOnboardingDetail overwrites it without a
                    // timestamp check.
                    this.logger.LogWarning(jsonException, "Failed to deserialize onboarding detail: {DetailValue}.", encodedDetail);
                }

                return null;
            }
        }

        /// <inheritdoc cref="IOnboardingDetailProvider.SetOnboardingDetail"/>
        public void SetOnboardingDetail(OnboardingDetail onboardingDetail)
        {
            lock (SyncObj)
            {
                // C# locks are re-entrant on the same thread, so calling GetOnboardingDetail while
                // SyncObj is already held does not deadlock.
                var existingDetail = this.GetOnboardingDetail();
                // Only a strictly older UpdatedAt is rejected; an equal timestamp overwrites the
                // stored detail.
                if (existingDetail is not null && onboardingDetail.UpdatedAt < existingDetail.UpdatedAt)
                {
                    this.logger.LogWarning("Onboarding Detail has a newer UpdatedAt value and will be ignored.\nExisting Detail: {@ExistingDetail}\nIgnored Detail: {@IgnoredDetail}", existingDetail, onboardingDetail);
                    return;
                }

                using RegistryKey registryBaseKey = this.registryManager.OpenBaseKey();
                using RegistryKey registryKey = this.registryManager.CreateSubKey(registryBaseKey, $"SOFTWARE\\LanvaRen\\Onboarding");
                var encodedOnboardingDetail = JsonSerializer.Serialize(onboardingDetail, JsonSerializerOptions);
                // The whole detail is replaced as one string value.
                this.registryManager.SetValue(registryKey, "Detail", encodedOnboardingDetail);
            }
        }
    }
}
