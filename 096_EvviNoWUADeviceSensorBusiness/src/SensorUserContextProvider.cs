/*
 * Decides which identity sensor work runs under, based on the active user map and the helper's
 * session checks. If there is no active user map, or its SID is blank, it falls back to the local
 * system SID S-1-5-18 in device-only mode, keeping the user UUID when one is known. With a SID
 * present, it returns a full user context only when someone is logged on and the session is valid.
 * Otherwise it keeps that user's SID but marks the context device-only.
 */
namespace EvviNo.WUA.DeviceSensor.Business
{
    using System.Threading.Tasks;
    using System;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Core.Model;
    using Core.Provider;
    using Microsoft.Extensions.Logging;

    public sealed class SensorUserContextProvider : ISensorUserContextProvider
    {
        private readonly IHelper helper;
        private readonly IUserMapProvider userMapProvider;
        private readonly ILogger<SensorUserContextProvider> logger;

        public SensorUserContextProvider(IHelper helper, IUserMapProvider userMapProvider, ILogger<SensorUserContextProvider> logger)
        {
            this.helper = helper;
            this.userMapProvider = userMapProvider;
            this.logger = logger;
        }

        public async Task<SensorUserContext> GetSensorUserContextAsync()
        {
            UserMapModel? activeUser = await this.userMapProvider.GetActiveUserModelAsync().ConfigureAwait(false);
            if (activeUser == null)
            {
                this.logger.LogInformation(
                    "No active UserMap; using device SID {UserSid} (device-context only).",
                    "S-1-5-18");
                return new SensorUserContext("S-1-5-18", deviceContextOnly: true, string.Empty);
            }

            if (string.IsNullOrWhiteSpace(activeUser.UserSid))
            {
                // A blank or whitespace UUID is turned into an empty string, so callers only need
                // to test one form.
                var uuid = string.IsNullOrWhiteSpace(activeUser.UserUuid)
                    ? string.Empty
                    : activeUser.UserUuid;

                this.logger.LogInformation(
                    "Active UserMap is missing UserSid; using device SID {UserSid} (device-context only).",
                    "S-1-5-18");
                return new SensorUserContext("S-1-5-18", deviceContextOnly: true, uuid);
            }

            return await this.ResolveActiveUserContextAsync(activeUser).ConfigureAwait(false);
        }

        private async Task<SensorUserContext> ResolveActiveUserContextAsync(UserMapModel activeUser)
        {
            var activeUserSid = activeUser.UserSid;
            var userUuid = string.IsNullOrWhiteSpace(activeUser.UserUuid)
                ? string.Empty
                : activeUser.UserUuid;

            var isValidSession = false;

            // The async session check runs only when IsLoggedOn is true; otherwise the session
            // counts as invalid.
            if (this.helper.IsLoggedOn())
            {
                isValidSession = await this.helper
                    .IsValidUserSessionAsync()
                    .ConfigureAwait(false);
            }

            if (isValidSession)
            {
                this.logger.LogDebug(
                    "Sensor context resolved to active user {UserSid}",
                    activeUserSid);

                return new SensorUserContext(activeUserSid, deviceContextOnly: false, userUuid);
            }

            this.logger.LogInformation(
                "Active UserMap {UserSid} present without a valid user session; using device-context only.",
                activeUserSid);

            // Unlike the fallbacks above, this keeps the user's own SID while setting
            // deviceContextOnly. Callers therefore have to check the flag, not the SID, to detect
            // device-only scope.
            return new SensorUserContext(activeUserSid, deviceContextOnly: true, userUuid);
        }
    }
}
