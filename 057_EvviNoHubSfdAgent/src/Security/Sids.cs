#region Imports

using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Principal;

using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;

#endregion

namespace EvviNo.Hub.SfdAgent.Security
{
    public class Sids {
        #region Constants

        /// <summary>
        /// Gets the security id of the system.
        /// </summary>
        public static readonly SecurityIdentifier System = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);

        /// <summary>
        /// Gets the security id of the administrators group.
        /// </summary>
        public static readonly SecurityIdentifier Administrators = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);

        /// <summary>
        /// Gets the security id of the creator owner.
        /// </summary>
        public static readonly SecurityIdentifier CreatorOwner = new SecurityIdentifier(WellKnownSidType.CreatorOwnerSid, null);

        /// <summary>
        /// Gets the security id of interactive users.
        /// </summary>
        public static readonly SecurityIdentifier Interactive = new SecurityIdentifier(WellKnownSidType.InteractiveSid, null);

        #endregion

        private readonly Settings settings;

        public Sids(Settings settings)
        {
            this.settings = settings;
        }

        #region Methods

        /// <summary>
        /// A function to create a SecurityIdentifier from the standard string format.
        /// </summary>
        /// <param name="sddlForm">The string form of the user sid.</param>
        /// <param name="sid">The result sid.</param>
        /// <returns>Returns true if this is successfully completed.</returns>
        public static bool GetSid(string sddlForm, out SecurityIdentifier sid)
        {
            sid = null;

            if (string.IsNullOrEmpty(sddlForm))
            {
                return false;
            }
            try
            {
                sid = new SecurityIdentifier(sddlForm);
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Gets the system sid.
        /// </summary>
        public static string GetSystemSid()
        {
            return System.Value;
        }

        /// <summary>
        /// Is the sid the system sid.
        /// </summary>
        public static bool IsSystemSid(string sddlForm)
        {
            return System.Value == sddlForm;
        }

        /// <summary>
        /// Gets a value indicating if the SID is valid.
        /// </summary>
        /// <param name="sddlForm">The user sid to test.</param>
        /// <returns>True if the sid exists properly on the system.</returns>
        [SuppressMessage(
            "Microsoft.Reliability",
            "CA2000:Dispose objects before losing scope",
            Justification = "The output of this method is not disposable.")]
        public static bool IsValid(string sddlForm)
        {
            if (string.IsNullOrEmpty(sddlForm))
            {
                return false;
            }
            SecurityIdentifier sid;
            if (!GetSid(sddlForm, out sid))
            {
                Logger.TraceSource.Error("Unable to CreateSid()");
                return false;
            }
            return sid.IsValid();
        }

        /// <summary>
        /// Gets the string value of the targeted user.
        /// </summary>
        /// <param name="sddlForm">The returned string form of the user sid.</param>
        /// <returns>True if successful.</returns>
        public bool GetTargetedUserSid(out string sddlForm)
        {
            return settings.GetValue<string>("TargetedUserSID",  out sddlForm);
        }

        /// <summary>
        /// Gets the security id of the desktop user.
        /// </summary>
        /// <param name="sid">The returned sid.</param>
        /// <returns>True if successful.</returns>
        public bool GetTargetedUserSid(out SecurityIdentifier sid)
        {
            string sddlForm;
            if (!GetTargetedUserSid(out sddlForm))
            {
                Logger.TraceSource.Error("GetTargetedUserSid Failed.");
                sid = null;
                return false;
            }
            if (!GetSid(sddlForm, out sid))
            {
                Logger.TraceSource.Error("Unable to CreateSid.");
                return false;
            }
            return true;
        }

        #endregion
    }
    
    public static class SidsExtensions
    {
        #region Methods

        /// <summary>
        /// Is this the system sid
        /// </summary>
        public static bool IsSystemSid(this SecurityIdentifier sid)
        {
            return sid == Sids.System;
        }

        /// <summary>
        /// Gets a value indicating whether the SID is valid.
        /// </summary>
        /// <param name="sid">The SID to validate.</param>
        /// <returns>True if the SID is valid.</returns>
        public static bool IsValid(this SecurityIdentifier sid)
        {
            return sid != null;
        }

        #endregion
    }
}
