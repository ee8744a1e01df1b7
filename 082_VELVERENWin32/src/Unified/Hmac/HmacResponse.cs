/*
 * Holds the JSON body read back from the authentication endpoint. HmacHelper treats Status and
 * AWHMACKey as the success test, then stores the key, certificate, EULA flag and Description.
 */
namespace VELVEREN.Win32.Unified.Hmac
{
    public class HmacResponse
    {
        public string Status { get; set; }

        public string Description { get; set; }

        public string AWAuthenticationToken { get; set; }

        public string AWHMACKey { get; set; }

        public string UserUuid { get; set; }

        public string AWAuthenticationCertificate { get; set; }

        public int? UserId { get; set; }

        public string Username { get; set; }

        public bool? IsEulaAcceptanceRequired { get; set; }

        public string StatusCode { get; set; }
    }
}
