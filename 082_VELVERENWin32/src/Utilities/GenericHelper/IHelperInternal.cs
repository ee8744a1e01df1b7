/*
 * Low-level calls for sessions, tokens and privileges. The aliases name IntPtr as
 * PlatformApiInvoker and UInt32 as PlatformApiResult.
 */
using System.Collections.Generic;
using PlatformApiInvoker = System.IntPtr;
using PlatformApiResult = System.UInt32;

namespace VELVEREN.Win32.Utilities.GenericHelper
{
    public interface IHelperInternal
    {
        PlatformApiResult GetActiveUserSessionId();
        /// <summary>
        /// userToken is passed by ref, so the caller supplies the variable that receives it.
        /// skipUsertoken defaults to false.
        /// </summary>
        bool TryGetLoggedInSessionAndUserToken(out uint activeSessionId, ref PlatformApiInvoker userToken, bool skipUsertoken = false);
        bool IsMultipleUserSessionActive();
        bool SetPrivileges(Dictionary<string, bool> privilegeList, ref bool impersonated);
        string GetProductCode(string upgradeCode);
    }
}
