/*
 * Defines the enrollment response models. An EnrollmentResponse wraps a header, a status, a
 * next-step description and an enroll URL. The status pairs a step-status code with notification
 * text. The next-step description carries the step type and the many settings, lists and messages
 * that step may use. Two small classes hold token and external-ID replies, and their JsonProperty
 * attributes bind each property to a fixed JSON key name.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels
{
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class EnrollmentNextStep
    {
        /// <summary>
        /// Type holds an EnrollmentStep value naming the step that comes next.
        /// </summary>
        public EnrollmentStep Type { get; set; }

        public string InstallUrl { get; set; }

        public string ServiceUrl { get; set; }

        public bool IsCaptchaRequired { get; set; }

        public string CaptchaValue { get; set; }

        public int EulaId { get; set; }

        public string EulaText { get; set; }

        public string Username { get; set; }

        public string EmailAddress { get; set; }

        public string EmailUserAccount { get; set; }

        public bool StagingRequired { get; set; }

        public DeviceUserMode DeviceUserMode { get; set; }

        public bool EnableEmailPrompt { get; set; }

        public Dictionary<string, int> OwnerList { get; set; }

        public Dictionary<string, int> OwnershipValueList { get; set; }

        public bool PromptDeviceAssetNumber { get; set; }

        public bool PromptDeviceOwnership { get; set; }

        public int DefaultDeviceOwnershipId { get; set; }

        public string WelcomeMessageHeader { get; set; }

        public string WelcomeMessage { get; set; }

        public string EnrollmentBlockedMessage { get; set; }

        public Dictionary<string, int> Groups { get; set; }

        public string InitiateSamlUrl { get; set; }

        public bool ShowPrivacyPage { get; set; }

        public bool CollectAnalytics { get; set; }

        public string PrivacyLink { get; set; }

        public bool IsVidmConfigured { get; set; }

        public string VidmServerUrl { get; set; }

        public string Domain { get; set; }

        public bool IsContainerModeEnabled { get; set; }

        public bool IsWindowsAutoStepUpEnabled { get; set; }

        public string BeaconConsoleSettingsServer { get; set; }

        public string ClientID { get; set; }

        public bool IsDisplayAuthenticationScreenMessage { get; set; }

        public string AuthenticationHintMessage { get; set; }
    }

    public class EnrollmentResponse
    {
        /// <summary>
        /// Creating all three sections here means a new response always has non-null Header, Status
        /// and NextStep until they are reassigned.
        /// </summary>
        public EnrollmentResponse()
        {
            Header = new EnrollmentHeader();
            Status = new EnrollmentStatus();
            NextStep = new EnrollmentNextStep();
        }

        public EnrollmentHeader Header { get; set; }

        public EnrollmentStatus Status { get; set; }

        public EnrollmentNextStep NextStep { get; set; }

        /// <summary>
        /// EnrollUrl sits at the top level beside the three sections, not inside NextStep.
        /// </summary>
        public string EnrollUrl { get; set; }
    }

    /// <summary>
    /// Code holds an EnrollmentStepStatus value, and Notification carries the accompanying text.
    /// </summary>
    public class EnrollmentStatus
    {
        public EnrollmentStepStatus Code { get; set; }

        public string Notification { get; set; }
    }

    public class VidmAccessTokenResponse
    {
        /// <summary>
        /// Names follow the snake_case keys access_token, token_type and expires_in. ExpiresIn is a
        /// long, so values above the int range still fit.
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public long ExpiresIn { get; set; }
    }

    public class VidmExternalIdResponse
    {
        /// <summary>
        /// The attributes bind these properties to the camelCase JSON keys externalId and id, and
        /// both values are kept as strings.
        /// </summary>
        [JsonProperty("externalId")]
        public string ExternalId { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
