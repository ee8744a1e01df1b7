/*
 * Declares the Windows identity and access-token operations the agent relies on, so that callers
 * work against this contract rather than a concrete class. Most members report success as a bool
 * and return their result through out parameters.
 */
using Microsoft.Win32.SafeHandles;
using System.Security.Principal;
using EvviNo.Hub.SfdAgent.Interop.Windows;

namespace EvviNo.Hub.SfdAgent.Security
{
  public interface IWindowsIdentity
  {
    bool ActiveSessionExists();
    bool GetUserOrProcessSid(string sddlForm, out SecurityIdentifier sid);
    /// <summary>
    /// Unlike the two-argument overload, this one also returns the access token handle, a
    /// disposable SafeAccessTokenHandle.
    /// </summary>
    bool GetUserOrProcessSid(string sddlForm, out SecurityIdentifier sid, out SafeAccessTokenHandle accessTokenHandle);
    bool GetUserOrSystemSid(string sddlForm, out SecurityIdentifier sid);
    bool QueryUserLoggedOn(string sddlForm, out SecurityIdentifier sid);
    bool GetCurrentProcessSid(out SecurityIdentifier sid);
    bool GetCurrentProcessSid(TokenAccessLevels accessLevels, out SecurityIdentifier sid);
    uint GetTokenIntegrityRid(SafeAccessTokenHandle tokenHandle);
    bool GetElevatedTokenForAdmin(SafeAccessTokenHandle tokenHandle, out SafeAccessTokenHandle linkedTokenHandle);
    SafeAccessTokenHandle CreateElevatedUserTokenUnsafe(SafeAccessTokenHandle hUserToken);
    bool IsRunningAsAdministrator();
    bool IsRunningAsSystem();
    bool GetProcessToken(TokenAccessLevels accessLevels, out SafeAccessTokenHandle tokenHandle);
    /// <summary>
    /// The parameters follow the Win32 CreateProcessAsUser signature, with the environment block
    /// passed as a raw native pointer (nint).
    /// </summary>
    bool CreateProcessAsUser(
      SafeAccessTokenHandle hToken,
      string lpApplicationName,
      string lpCommandLine,
      SecurityAttributes lpProcessAttributes,
      SecurityAttributes lpThreadAttributes,
      bool bInheritHandles,
      uint dwCreationFlags,
      nint lpEnvironment,
      string lpCurrentDirectory,
      StartupInfo lpStartupInfo,
      out ProcessInformation lpProcessInformation);
  }
}
