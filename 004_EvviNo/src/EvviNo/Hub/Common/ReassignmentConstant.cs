namespace EvviNo.Hub.Common
{
    /// <summary>
    /// The reassignment constant.
    /// </summary>
    public class ReassignmentConstant
    {
        /// <summary>
        /// The AWHMAC key string.
        /// </summary>
        public const string AwhmacKeyString = "AWHMACKey";

        /// <summary>
        /// The SID string.
        /// </summary>
        public const string SidString = "SID";

        /// <summary>
        /// The UPN string.
        /// </summary>
        public const string UpnString = "UPN";

        /// <summary>
        /// The true string.
        /// </summary>
        public const string TrueString = "true";

        /// <summary>
        /// The false string.
        /// </summary>
        public const string FalseString = "false";

        /// <summary>
        /// The eula content Id string.
        /// </summary>
        public const string EulaContentIdString = "EulaContentId";

        /// <summary>
        /// The eula content String.
        /// </summary>
        public const string EulaContentString = "EulaContent";

        /// <summary>
        /// The message string.
        /// </summary>
        public const string MessageString = "Message";

        /// <summary>
        /// The eula content file name.
        /// </summary>
        public const string EulaContentFileName = "eula_content.txt";

        /// <summary>
        /// The default user id.
        /// </summary>
        public const string DefaultUserId = "-1";

        /// <summary>
        /// The Group Id prompt was cancelled, user will be empty.
        /// </summary>
        public const string GroupIdPromptCancelledError = "GroupId prompt is enabled. User closed the groupId prompt.";

        /// <summary>
        /// {0} is the error code and {1} is the message, with "::" and "##" as separators. For
        /// example, (5, "x") gives "ErrorCode::5##EventMessage::x". A message containing "##" will
        /// make the result ambiguous when it is read back.
        /// </summary>
        public const string EventToConsoleDataFormat = "ErrorCode::{0}##EventMessage::{1}";
    }
}
