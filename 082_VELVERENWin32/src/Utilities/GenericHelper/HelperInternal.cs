using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using VELVEREN.Win32.Utilities.Extensions;
using static VELVEREN.Win32.Utilities.GenericHelper.DllImports;

namespace VELVEREN.Win32.Utilities.GenericHelper
{
    public class HelperInternal : IHelperInternal
    {
        private const uint ERROR_SUCCESS = 0;
        private const uint ERROR_NO_MORE_ITEMS = 259;
        private const uint ERROR_NOT_ALL_ASSIGNED = 1300;
        private const int INSTALLSTATE_DEFAULT = 5;
        private readonly IDllImports dllImports;
        private readonly ILogger<HelperInternal> logger;

        public HelperInternal(IDllImports dllImports, ILogger<HelperInternal> logger)
        {
            this.dllImports = dllImports;
            this.logger = logger;
        }

        public uint GetActiveUserSessionId()
        {
            IntPtr userToken = IntPtr.Zero;

            try
            {
                if (TryGetLoggedInSessionAndUserToken(out var sessionId, ref userToken))
                {
                    return sessionId;
                }
            }
            finally
            {
                dllImports.CloseHandleWrapper(userToken);
            }

            return 0;
        }

        public bool TryGetLoggedInSessionAndUserToken(out uint activeSessionId, ref IntPtr userToken, bool skipUsertoken = false)
        {
            IntPtr ppSessionInfo = IntPtr.Zero;
            int pCount = 0;
            try
            {
                if (dllImports.WTSEnumerateSessionsWrapper(WTS_CURRENT_SERVER_HANDLE, 0, 1, ref ppSessionInfo, ref pCount))
                {
                    for (int i = 0; i < pCount; i++)
                    {
                        WTS_SESSION_INFO si = (WTS_SESSION_INFO)Marshal.PtrToStructure(ppSessionInfo + i * Marshal.SizeOf(typeof(WTS_SESSION_INFO)), typeof(WTS_SESSION_INFO));
                        logger.LogTrace("Session Details: {sessionId} {sessionName} {sessionStatus}", si.SessionID, si.pWinStationName, si.State);
                        if (si.SessionID != 0 && si.State == WTS_CONNECTSTATE_CLASS.WTSActive && CheckforActiveSessionsWithOrWithoutUserToken(skipUsertoken, si.SessionID, ref userToken))
                        {
                            activeSessionId = si.SessionID;
                            return true;
                        }
                    }
                }
                else
                {
                    logger.LogWarning("WTSEnumerateSessions failed {error}", dllImports.GetLastError());
                }
                var sessionId = dllImports.WTSGetActiveConsoleSessionIdWrapper();
                if (CheckforActiveSessionsWithOrWithoutUserToken(skipUsertoken, sessionId, ref userToken))
                {
                    activeSessionId = sessionId;
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to fetch active user session.");
            }
            finally
            {
                dllImports.WTSFreeMemoryWrapper(ppSessionInfo);
            }

            activeSessionId = 0;
            userToken = IntPtr.Zero;
            logger.LogInformation("No active user session.");
            return false;
        }

        private bool CheckforActiveSessionsWithOrWithoutUserToken(bool skipUsertokenCheck, uint sessionId, ref IntPtr userToken)
        {
            if (!skipUsertokenCheck)
            {
                return TryGetUserToken(sessionId, ref userToken);
            }
            else
            {
                var username = GetWTSQuerySessionInformation(sessionId, WtsInfoClass.WTSUserName);

                return !string.IsNullOrWhiteSpace(username) && !username.Equals("SYSTEM", StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool IsMultipleUserSessionActive()
        {
            IntPtr ppSessionInfo = IntPtr.Zero;
            int pCount = 0;
            int numberOfSessions = 0;
            try
            {
                if (dllImports.WTSEnumerateSessionsWrapper(WTS_CURRENT_SERVER_HANDLE, 0, 1, ref ppSessionInfo, ref pCount))
                {
                    for (int i = 0; i < pCount; i++)
                    {
                        WTS_SESSION_INFO si = (WTS_SESSION_INFO)Marshal.PtrToStructure(ppSessionInfo + i * Marshal.SizeOf(typeof(WTS_SESSION_INFO)), typeof(WTS_SESSION_INFO));
                        if (si.SessionID != 0 && (si.State == WTS_CONNECTSTATE_CLASS.WTSActive || si.State == WTS_CONNECTSTATE_CLASS.WTSDisconnected))
                        {
                            numberOfSessions++;
                            logger.LogDebug("Session Details: {sessionId} {sessionName} {sessionStatus} {noOfSession}", si.SessionID, si.pWinStationName, si.State, numberOfSessions);
                        }
                    }
                    return numberOfSessions > 1;
                }
                else
                {
                    logger.LogWarning("WTSEnumerateSessions failed {error}", dllImports.GetLastError());
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to fetch active user session/user token.");
            }
            finally
            {
                dllImports.WTSFreeMemoryWrapper(ppSessionInfo);
            }

            logger.LogInformation("No active user session/user token.");

            return false;
        }

        public bool SetPrivileges(Dictionary<string, bool> privilegeList, ref bool impersonated)
        {
            if (privilegeList.Count == 0)
            {
                logger.LogTrace("No privilege to set.");
                return true;
            }
            logger.LogTrace("Setting privileges {privilegeList}", string.Join(",", privilegeList));
            var tokenHandle = IntPtr.Zero;
            try
            {
                if (!TryOpenThreadToken(ref impersonated, out tokenHandle))
                {
                    return false;
                }

                foreach (var privNameToSet in privilegeList)
                {
                    LUID luid = new LUID();

                    if (!dllImports.LookupPrivilegeValue(null, privNameToSet.Key, out luid))
                    {
                        logger.LogError("Failed to get LUID for {privilege} {error}", privNameToSet.Key, dllImports.GetLastError());
                        RevertIfImpersonated(ref impersonated);
                        return false;
                    }

                    TOKEN_PRIVILEGES tkp = new TOKEN_PRIVILEGES();
                    tkp.PrivilegeCount = 1;
                    tkp.Privileges = new LUID_AND_ATTRIBUTES[1]; // Array of LUID_AND_ATTRIBUTES
                    tkp.Privileges[0].Attributes = privNameToSet.Value ? SE_PRIVILEGE_ENABLED : SE_PRIVILEGE_DISABLED;
                    tkp.Privileges[0].Luid = luid;

                    if (!dllImports.AdjustTokenPrivileges(tokenHandle, false, ref tkp, 0, IntPtr.Zero, IntPtr.Zero))
                    {
                        logger.LogError("Failed to adjust {privilege} {error}", privNameToSet.Key, dllImports.GetLastError());
                        RevertIfImpersonated(ref impersonated);
                        return false;
                    }

                    var adjustError = dllImports.GetLastError();
                    if (privNameToSet.Value && adjustError == ERROR_NOT_ALL_ASSIGNED)
                    {
                        logger.LogError("Failed to adjust {privilege} {error}", privNameToSet.Key, adjustError);
                        RevertIfImpersonated(ref impersonated);
                        return false;
                    }
                }

                logger.LogDebug("Privileges set.");
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to set privileges on the current thread.");
            }
            finally
            {
                dllImports.CloseHandleWrapper(tokenHandle);
            }

            return false;
        }

        public string GetProductCode(string upgradeCode)
        {
            if (string.IsNullOrWhiteSpace(upgradeCode))
            {
                logger.LogError("Upgrade code is null or whitespace.");
                return string.Empty;
            }

            var buf = IntPtr.Zero;
            string productCode = string.Empty;

            const int PRODUCT_CODE_LENGTH = 38;
            const short SIZE_OF_NULL = 1; // Size of null terminator

            try
            {
                buf = Marshal.AllocHGlobal((PRODUCT_CODE_LENGTH + SIZE_OF_NULL) * sizeof(char));

                uint result = 0;
                uint index = 0;
                while (true)
                {
                    result = dllImports.MsiEnumRelatedProductsW(
                    upgradeCode,
                    0,
                    index,
                    buf);

                    if (result == ERROR_NO_MORE_ITEMS) // ERROR_NO_MORE_ITEMS
                    {
                        logger.LogWarning("No more related products found.");
                        break;
                    }

                    if (result != ERROR_SUCCESS)
                    {
                        logger.LogError("MsiEnumRelatedProductsW failed with error {Result}", result);
                        break;
                    }

                    int installState = dllImports.MsiQueryProductStateW(buf);
                    string currentProductCode = Marshal.PtrToStringAuto(buf, PRODUCT_CODE_LENGTH);

                    logger.LogInformation("Install state for product code {CurrentProductCode} at index {Index} is {InstallState}",
                        currentProductCode, index, installState);

                    if (installState == INSTALLSTATE_DEFAULT) // INSTALLSTATE_DEFAULT
                    {
                        productCode = currentProductCode;
                        logger.LogInformation("Found installed product with product code: {ProductCode}", productCode);
                        break;
                    }

                    index++;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception in GetProductCode");
            }
            finally
            {
                if (buf != IntPtr.Zero)
                {
                    logger.LogInformation("Freeing allocated buffer.");
                    try
                    {
                        Marshal.FreeHGlobal(buf);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Error freeing unmanaged memory");
                    }
                }
            }

            return productCode;
        }

        private bool TryGetUserToken(uint sessionId, ref IntPtr userToken)
        {
            if (dllImports.WTSQueryUserTokenWrapper(sessionId, ref userToken))
            {
                return true;
            }
            else
            {
                logger.LogWarning("WTSQueryUserToken failed {error}. Retry with privileges.", dllImports.GetLastError());
                var impersonated = false;
                try
                {
                    var privSetupDict = new Dictionary<string, bool>
                    {
                        {"SeTcbPrivilege", true},
                        {"SeAssignPrimaryTokenPrivilege", true},
                        {"SeCreateTokenPrivilege", true},
                        {"SeIncreaseQuotaPrivilege", true},
                    };

                    if (SetPrivileges(privSetupDict, ref impersonated))
                    {
                        if (dllImports.WTSQueryUserTokenWrapper(sessionId, ref userToken))
                        {
                            return true;
                        }
                        else
                        {
                            logger.LogWarning("WTSQueryUserToken failed {error}.", dllImports.GetLastError());
                        }
                    }
                }
                finally
                {
                    if (impersonated)
                    {
                        dllImports.RevertToSelf();
                    }
                }
            }
            return false;
        }

        private bool TryOpenThreadToken(ref bool impersonated, out IntPtr tokenHandle)
        {
            if (!dllImports.OpenThreadToken(dllImports.GetCurrentThread(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, true, out tokenHandle))
            {
                logger.LogError("Failed to open thread token {error}", dllImports.GetLastError());

                if (impersonated)
                {
                    return false;
                }
                if (!dllImports.ImpersonateSelf(SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation))
                {
                    logger.LogError("Failed to impersonate self {error}", dllImports.GetLastError());
                    return false;
                }
                else
                {
                    impersonated = true;
                    if (!dllImports.OpenThreadToken(dllImports.GetCurrentThread(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, true, out tokenHandle))
                    {
                        logger.LogError("Failed to open thread token {error}", dllImports.GetLastError());
                        RevertIfImpersonated(ref impersonated);
                        return false;
                    }
                }
            }
            return true;
        }

        private void RevertIfImpersonated(ref bool impersonated)
        {
            if (impersonated && dllImports.RevertToSelf())
            {
                impersonated = false;
            }
        }

        private string GetWTSQuerySessionInformation(uint sessionId, WtsInfoClass wtsInfoClass)
        {
            IntPtr pWtsQuerySession = IntPtr.Zero;
            int pwBufferSize;
            string pWtsQuerySessionString = string.Empty;
            try
            {
                if (dllImports.WTSQuerySessionInformationWrapper(IntPtr.Zero, sessionId, wtsInfoClass, out pWtsQuerySession, out pwBufferSize) && pwBufferSize > 1)
                {
                    pWtsQuerySessionString = Marshal.PtrToStringAnsi(pWtsQuerySession);
                }
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to get WTSQuerySessionInformation {error}, {exception}", dllImports.GetLastError(), ex);
            }
            finally
            {
                if (pWtsQuerySession != IntPtr.Zero)
                {
                    dllImports.WTSFreeMemoryWrapper(pWtsQuerySession);
                }
            }
            return pWtsQuerySessionString;
        }
    }
}
