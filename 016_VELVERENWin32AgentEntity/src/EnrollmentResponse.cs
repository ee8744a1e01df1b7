/*
 * Holds an enrollment reply: session id, welcome texts, install and enroll addresses, a success
 * flag with description, the raw JSON text and a completion flag.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public class EnrollmentResponse
    {

        public string SessionId { get; set; }

        public string WelcomeMessageHeader { get; set; }

        public string WelcomeMessage { get; set; }

        public string MdmInstallUrl { get; set; }

        public string EnrollUrl { get; set; }

        public bool Success { get; set; }

        public string Description { get; set; }

        public string JsonResponseString { get; set; }

        /// <summary>
        /// Success and EnrollmentComplete are separate bools, so a reply can succeed without being
        /// complete.
        /// </summary>
        public bool EnrollmentComplete { get; set; }
    }
}
