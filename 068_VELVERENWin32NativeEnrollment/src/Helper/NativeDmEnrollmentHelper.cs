namespace VELVEREN.Win32.NativeEnrollment.Helper
{
    using System;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.DI;
    using VELVEREN.Win32.Utilities.MDMRegistration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Logging;

    /// <summary>
    /// Helper class to handle native client enrollment.
    /// </summary>
    public class NativeDmEnrollmentHelper
    {
        /// <summary>
        /// Handle native mdm enrollment of windows client.
        /// </summary>
        /// <param name="sessionToken">session token for client communication.</param>
        /// <param name="discoveryEndPoint">Discovery endpoint for token generation.</param>
        /// <param name="userEmail">user email</param>
        /// <returns>The response as <see cref="DmEnrollmentCode.DmEnrollmentSuccess"/> for success
        /// otherwise the response will be returned other than success for failure cases.</returns>
        public static DmEnrollmentCode HandleDmClientEnrollment(string sessionToken, string discoveryEndPoint, string? userEmail = null)
        {
            try
            {
                // An empty or whitespace email falls back to a fixed staging address, so
                // registration always gets a value.
                string email = string.IsNullOrWhiteSpace(userEmail) ? "staging@enrollment.example" : userEmail;

                // The null-forgiving operator means a missing IDmEnrollmentHandler registration
                // throws here and is caught below.
                return ServiceProviderHandle.ServiceProvider.GetService<IDmEnrollmentHandler>()!.RegisterDeviceWithManagement(
                                        email,
                                        discoveryEndPoint,
                                        sessionToken);
            }
            catch (Exception ex)
            {
                // The failure is written to both the event log and the app log before a code is
                // returned.
                EventLogger.LogError($"{ex.Message} {ex.StackTrace}");
                Log.Logger.LogError(ex, "Native Client Enrollment Failed.");
                // Any exception becomes this one fixed failure code, so callers never see the
                // exception itself.
                return unchecked((DmEnrollmentCode)0x80092EFD);
            }
        }
    }
}
