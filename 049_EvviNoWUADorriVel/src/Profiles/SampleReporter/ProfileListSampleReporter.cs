/*
 * Builds a report of the managed configuration profiles on the device and posts it to the UEM
 * devices gateway. SendProfileListSampleAsync reads the device settings to get the user SID and
 * asks the profile status reader for that user's profiles. It turns each usable profile into a
 * ProfileListSample and hands the collection to SendSampleAsync. SendSampleAsync serializes the
 * collection to snake_case JSON and posts it to a URL built from the host name and device ID.
 * Every failure inside the public method, including one thrown by the post, ends as a logged false
 * rather than an exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using LanvaRen.UEM.DeviceSampling.Models.V2;   
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using EvviNo.Hub.Device.Management.Models;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Unified.Profiles;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using EvviNo.Hub.Win32Agent.Common;

namespace EvviNo.WUA.DorriVel.Profiles.SampleReporter
{
    public class ProfileListSampleReporter : IProfileListSampleReporter
    {
        private readonly IUemSecureRestClient restClient;
        private readonly IProfileStatusReader profileStatusReader;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly ILogger<ProfileListSampleReporter> logger;

        /// <summary>
        /// Snake-case naming sends each property name in lower case with underscores, so DeviceType
        /// goes out as device_type.
        /// </summary>
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new SnakeCaseNamingStrategy()
            }
        };

        public ProfileListSampleReporter(IProfileStatusReader profileStatusReader,
            IUemSecureRestClient restClient, IDeviceSettingsProvider deviceSettingsProvider,
            ILogger<ProfileListSampleReporter> logger)
        {
            this.profileStatusReader = profileStatusReader;
            this.restClient = restClient;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Gets profile list sample from the device and sends it to uem.
        /// </summary>
        /// <returns>Returns a value indicating if sample is successfully sent to uem. </returns>
        public async Task<bool> SendProfileListSampleAsync()
        {
            try
            {

                var deviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);

                // A null settings object leaves the SID null, and that null is passed on to the
                // reader as is.
                var userSid = deviceSettings?.UserSid;
                var managedProfiles = await this.profileStatusReader.GetProfilesAsync(userSid).ConfigureAwait(false);
                
                var interrogatorCollection = new InterrogatorCollection
                {
                    DeviceType = "WIN_RT"
                };

                foreach (var managedProfile in managedProfiles)
                {
                    // Profiles without an ID or a version are skipped, so the posted collection
                    // can hold fewer entries than were read, or none at all; an empty collection
                    // is still posted.
                    if (string.IsNullOrWhiteSpace(managedProfile.ProfileUuid) ||
                            string.IsNullOrWhiteSpace(managedProfile.Version))
                    {
                        continue;
                    }

                    // The same version string fills both version fields, so a profile with version
                    // "3" is reported with 3 for each. An ID that is not a GUID or a version that
                    // is not an integer throws, and the whole report then returns false.
                    interrogatorCollection.Add(new ProfileListSample
                    {
                        DeviceProfileUUID = Guid.Parse(managedProfile.ProfileUuid),
                        ProfileVersion = int.Parse(managedProfile.Version),
                        PayloadVersion = int.Parse(managedProfile.Version),
                        IsManaged = true
                    });
                }

                return await SendSampleAsync(interrogatorCollection).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to send Profile list samples.");
                return false;
            }
        }

        /// <summary>
        /// Sends profile list sample to uem using gateway endpoint
        /// </summary>
        /// <param name="interrogatorCollection">Profile list sample to be sent to uem.</param>
        /// <returns>A task that returns a boolean indicating the status of sending sample to UEM.</returns>
        private async Task<bool> SendSampleAsync(InterrogatorCollection interrogatorCollection)
        {
            // Device settings are read again here for the host name and device ID used to build
            // the URL.
            var deviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);

            var profileSamplePayloadJson = JsonConvert.SerializeObject(interrogatorCollection, SerializerSettings);
            logger.LogDebug("Profile list sample payload {profileSamplePayloadJson}", profileSamplePayloadJson);
            // The URL is the gateway path on the device's host over HTTPS, ending with the device
            // ID.
            var url = $"https://{deviceSettings.HostName}" + string.Format("/devicesgateway/device-samples/v1/devices/{0}", deviceSettings.DeviceId);
            // The JSON body is encoded as ASCII bytes before the post.
            var httpResonse = await restClient.PostAsByteArrayAsync(url, Encoding.ASCII.GetBytes(profileSamplePayloadJson), null).ConfigureAwait(false);
            if (!httpResonse.IsSuccessStatusCode)
            {
                logger.LogError("Failed to report profile list sample for one or more profiles: " +
                        "{profileSamplePayloadJson} from device {DeviceUuid}. StatusCode: {HttpStatusCode}, Content : {@Content}",
                        profileSamplePayloadJson, deviceSettings.DeviceId, httpResonse.StatusCode, httpResonse.Content);
            }
            // Only the status code decides the result. A non-success response is logged with its
            // payload and content and yields false, while a thrown exception passes up to the
            // caller's catch.
            return httpResonse.IsSuccessStatusCode;
        }
    }
}
