/*
 * Defines string keys for user lookups; each value repeats its constant's name, except
 * ExpandedPathKey, whose value drops the Key suffix.
 */
namespace EvviNo.Hub.Common
{
    public class UserDataConstants
    {
        public const string ExpandedPathKey = "ExpandedPath";

        public const string GetCurrentUserSid = "GetCurrentUserSid";

        public const string GetCurrentUserUpn = "GetCurrentUserUpn";

        public const string GetCurrentUserEmailId = "GetCurrentUserEmailId";

        public const string GetCurrentUserGuid = "GetCurrentUserGuid";

        public const string GetCurrentUserSamAccountName = "GetCurrentUserSamAccountName";

        public const string GetCurrentUserHomeDirectory = "GetCurrentUserHomeDirectory";

        public const string GetCurrentUserLanguage = "GetCurrentUserLanguage";
    }
}
