using System.Security.Principal;
using Microsoft.Win32.SafeHandles;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Defines a class that represents the target user for a (currently) deploying operation.
    /// </summary>
    public interface ITargetUser
    {
        /// <summary>
        /// Gets the security ID of the target user.
        /// </summary>
        /// <param name="sid">Returns the SID of the target user.</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool GetUser(out SecurityIdentifier sid);

        bool GetDeploymentUser(bool isDependency, out SecurityIdentifier sid);

        /// <summary>
        /// Sets an access token for the target user or reverts to LOCALSYSTEM.
        /// </summary>
        /// <param name="tokenHandle">Access token handle to set; must refer to a primary token or impersonation token with sufficient access.</param>
        /// <param name="oldTokenHandle">Releases the previously active access token if it was not already provided with a call to SetAccessToken; otherwise null if the previous token was provided with a prior call.</param>
        /// <remarks>Passing <see cref="SafeAccessTokenHandle.InvalidHandle"/> for <c>tokenHandle</c> will revert to LOCALSYSTEM.</remarks>
        bool SetAccessToken(SafeAccessTokenHandle tokenHandle, out SafeAccessTokenHandle oldTokenHandle);

        /// <summary>
        /// Gets the access token provided with the last call to SetAccessToken. If the returned handle is <see cref="SafeAccessTokenHandle.InvalidHandle"/>,
        /// the user is running in the LOCALSYSTEM context.
        /// </summary>
        /// <param name="accessTokenHandle">Returns an access token handle.</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool GetAccessToken(out SafeAccessTokenHandle accessTokenHandle);
    }
}
