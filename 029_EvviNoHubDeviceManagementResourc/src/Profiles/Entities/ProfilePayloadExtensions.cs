/*
 * Reads settings out of a ProfilePayload's payload list, where each entry is a dictionary tagged
 * by its PayloadType key. GetPayloadSettings finds the first entry of a given type, ignoring case.
 * The other methods build on it to test whether a type is present, whether the BIOS payload asks
 * for a password reset, and whether the encryption payload's settings call for user context. Every
 * method tolerates a null payload or null list and then reports false or null.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Profiles;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvviNo.Hub.DeviceManagementResources.Profiles.Entities
{
    public static class ProfilePayloadExtensions
    {
        private const string ResetBiosPasswordSettingsKey = "ResetBiosPassword";
        private const string EnforceAuthenticationPin = "EnforceAuthenticationPin";
        private const string AuthenticationMode = "AuthenticationMode";
        private const string UsePasswordIfTpmNotAvailable = "UsePasswordIfTpmNotAvailable";
        private const string PayloadTypeSettingsKey = "PayloadType";

        ///<summary>
        /// IsResetBiosPasswordApplicable
        /// </summary>
        /// <param name="profilePayload"></param>
        /// <returns>If ResetBiosPassword setting present in ProfilePayLoad returns value of ResetBiosPassword else false.</returns>
        public static bool IsResetBiosPasswordApplicable(this ProfilePayload profilePayload)
        {
            // A missing payload, an empty settings dictionary or a missing key all give false. The
            // value goes through Convert.ToBoolean, which accepts true or false text in any case
            // and throws FormatException on other text.
            var biosPayload = profilePayload?.GetPayloadSettings("com.lanvaren.winrt.bios");
            if (biosPayload != null && biosPayload.Count > 0 &&
                biosPayload.TryGetValue(ResetBiosPasswordSettingsKey, out string value))
            {
                return Convert.ToBoolean(value);
            }

            return false;
        }

        public static bool IsProfileConfigured(this ProfilePayload profilePayload, string profileType)
        {
            var profile = profilePayload?.GetPayloadSettings(profileType);
            // A matching entry always holds at least its PayloadType key, so this is true whenever
            // an entry of that type exists.
            return profile != null && profile.Count > 0;
        }

        public static Dictionary<string, string> GetPayloadSettings(
            this ProfilePayload profilePayload, string profileType)
        {
            if (profilePayload == null)
            {
                return null;
            }

            var payloadList = profilePayload.PayloadList;
            if (payloadList == null)
            {
                return null;
            }

            // Only the first match is returned, so a second entry with the same PayloadType is
            // ignored, and entries without a PayloadType key never match. Example: profileType ABC
            // matches an entry whose PayloadType is abc.
            return payloadList.FirstOrDefault(setting =>
                setting.TryGetValue(PayloadTypeSettingsKey, out var payloadType) &&
                string.Equals(payloadType, profileType, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Determines whether the specified profile payload has bitlocker payload and requires user context.
        /// </summary>
        /// <param name="profilePayload">The profile payload.</param>
        /// <returns>
        /// <c>true</c> if the specified profile payload has bitlocker payload and requires user context; otherwise, <c>false</c>.
        /// </returns>
        public static bool HasBitlockerPayloadAndNeedsUserContext(this ProfilePayload profilePayload)
        {
            var bitlockerPayload = profilePayload?.GetPayloadSettings("com.lanvaren.winrt.encryption");
            if (bitlockerPayload != null)
            {
                string authModeString;
                // This Enum.TryParse overload is case-sensitive, so the mode must spell the Tpm
                // name exactly; a value that does not parse falls through to the flag checks.
                if (bitlockerPayload.TryGetValue(AuthenticationMode, out authModeString) &&
                    Enum.TryParse<BitlockerAuthenticationModeType>(authModeString, out var authModeType) &&
                    authModeType == BitlockerAuthenticationModeType.Tpm)
                {
                    return true;
                }

                string enforceAuthenticationPin;
                // Each flag counts only when its text equals true ignoring case; any other value,
                // including 1, is treated as off.
                if (bitlockerPayload.TryGetValue(EnforceAuthenticationPin, out enforceAuthenticationPin) &&
                    "true".Equals(enforceAuthenticationPin, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                string usePasswordIfTpmNotAvailable;
                if (bitlockerPayload.TryGetValue(UsePasswordIfTpmNotAvailable, out usePasswordIfTpmNotAvailable) &&
                    "true".Equals(usePasswordIfTpmNotAvailable, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
