/*
 * Lists the server URLs and the feature and captcha flags returned after a group ID is validated.
 */
namespace EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService
{
    public class GroupIdentifierResponse
    {
        public string VidmServerUrl { get; set; }

        public string GreenBoxUrl { get; set; }

        public bool IsVidmConfigured { get; set; }

        public bool IsGreenBoxCatalogEnabled { get; set; }
        public bool EnableEmailPrompt { get; set; }
        public bool showEnrollmentInfoMessages { get; set; }
        public bool IsCaptchaRequired { get; set; }
        public string CaptchaValue { get; set; }
    }
}
