/*
 * Carries the JSON body posted to the authentication endpoint. PrepareRequest fills it from the
 * caller's UDID, credentials, authorization code and capability bytes, and encodes the bytes as
 * Base64. It always sets DeviceType to 12, AuthenticationType to 2 and a fixed RequestingApp,
 * whatever the arguments.
 */
namespace VELVEREN.Win32.Unified.Hmac
{
    using System;

    public class HmacRequest
    {
        public string Udid { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public int DeviceType { get; set; }

        public int AuthenticationType { get; set; }

        public string AuthenticationGroup { get; set; }

        public string BundleId { get; set; }

        public string AuthorizationCode { get; set; }

        public string RequestingApp { get; set; }

        public string DeviceCapabilities { get; set; }

        /// <summary>
        /// Convert.ToBase64String throws on a null array, so callers must pass capability bytes; an
        /// empty array gives an empty string.
        /// </summary>
        public static HmacRequest PrepareRequest(
            string udid,
            string username,
            string password,
            string authorizationCode,
            byte[] deviceCapabilities,
            string authenticationGroup = "com.lanvaren.windowsprotectionagent",
            string bundleId = "com.lanvaren.windowsprotectionagent")
        {
            return new HmacRequest()
            {
                Udid = udid,
                UserName = username,
                Password = password,
                DeviceCapabilities = Convert.ToBase64String(deviceCapabilities),
                DeviceType = 12,
                AuthenticationType = 2,
                AuthorizationCode = authorizationCode,
                AuthenticationGroup = authenticationGroup,
                BundleId = bundleId,
                RequestingApp = "com.lanvaren.windowsprotectionagent",
            };
        }
    }
}
