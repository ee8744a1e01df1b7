/*
 * Declares session, user-token, privilege and product-code lookups.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.Utilities.GenericHelper
{
    public interface IHelperInternal
    {
        uint GetActiveUserSessionId();
        /// <summary>
        /// The session id comes back as an out value, but the token is passed by ref, so the caller
        /// supplies its starting value.
        /// </summary>
        bool TryGetLoggedInSessionAndUserToken(out uint activeSessionId, ref nint userToken, bool skipUsertoken = false);
        bool IsMultipleUserSessionActive();
        /// <summary>
        /// privilegeList maps privilege names to bools, and impersonated is passed by ref so it can
        /// be both read and updated.
        /// </summary>
        bool SetPrivileges(Dictionary<string, bool> privilegeList, ref bool impersonated);
        string GetProductCode(string upgradeCode);
    }
}
