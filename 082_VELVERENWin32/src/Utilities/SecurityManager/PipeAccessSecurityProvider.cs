using System.Collections.Generic;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using VELVEREN.Win32.Agent.Entity.Ipc;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.SecurityManager
{
    public class PipeAccessSecurityProvider : IPipeAccessSecurityProvider
    {
        private readonly ILogger<PipeAccessSecurityProvider> logger;
        public PipeAccessSecurityProvider(ILogger<PipeAccessSecurityProvider> logger)
        {
            this.logger = logger;
        }
        public PipeSecurity GetPipeSecurity(ProcessContextEnum securityType)
        {
            switch (securityType)
            {
                case ProcessContextEnum.System:

                    return GetSystemAccessSecurity();
                case ProcessContextEnum.Secure:

                    return GetSecureAccessSecurity();
                case ProcessContextEnum.User:

                    return GetUserAccessSecurity();

                default:
                    return null;
            }
        }

        #region [ PipeSecurity ]
        /// <summary>
        /// Get pipe security for Secure process which is started under SYSTEM context
        /// </summary>
        /// <returns><see cref="PipeSecurity"/></returns>
        private PipeSecurity GetSecureAccessSecurity()
        {
            PipeSecurity pipeSecurity = new PipeSecurity();
            AddSecurity(pipeSecurity, PipeAccessRights.FullControl, new List<WellKnownSidType> { WellKnownSidType.BuiltinAdministratorsSid, WellKnownSidType.LocalSystemSid });
            try
            {
                PipeAccessRule pipeAccessRule = new PipeAccessRule(
                    new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null).Translate(typeof(NTAccount)).Value,
                    PipeAccessRights.Read,
                    AccessControlType.Allow);
                pipeSecurity.RemoveAccessRule(pipeAccessRule);
            }
            catch (IdentityNotMappedException)
            {
                //do nothing as this exception will come when we try to remove the Read access for user SID group
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, "GetSecureAccessSecurity");
            }

            return pipeSecurity;
        }

        /// <summary>
        /// Get pipe security for System process which is started under SYSTEM context and can access all user session 
        /// </summary>
        /// <returns><see cref="PipeSecurity"/></returns>
        private PipeSecurity GetSystemAccessSecurity()
        {
            PipeSecurity pipeSecurity = new PipeSecurity();
            AddSecurity(pipeSecurity, PipeAccessRights.ReadWrite, new List<WellKnownSidType> { WellKnownSidType.WorldSid });
            return pipeSecurity;
        }

        /// <summary>
        /// Get pipe security for User process which is started under User context.
        /// </summary>
        /// <returns><see cref="PipeSecurity"/></returns>
        private PipeSecurity GetUserAccessSecurity()
        {
            PipeSecurity pipeSecurity = new PipeSecurity();
            AddSecurity(pipeSecurity, PipeAccessRights.FullControl,
                new List<WellKnownSidType> { WellKnownSidType.BuiltinAdministratorsSid, WellKnownSidType.LocalSystemSid, WellKnownSidType.BuiltinUsersSid });

            return pipeSecurity;
        }

        /// <summary>
        /// Add security to pipe access security
        /// </summary>
        /// <param name="pipeSecurity"><see cref="PipeSecurity"/></param>
        /// <param name="accessRights"><see cref="PipeAccessRights"/></param>
        /// <param name="wellKnownSids">List of SID</param>
        private void AddSecurity(PipeSecurity pipeSecurity, PipeAccessRights accessRights, IEnumerable<WellKnownSidType> wellKnownSids)
        {
            foreach (WellKnownSidType wellKnownSid in wellKnownSids)
            {
                try
                {
                    PipeAccessRule accessRule = new PipeAccessRule(
                        new SecurityIdentifier(wellKnownSid, null),
                        accessRights,
                        AccessControlType.Allow);

                    pipeSecurity.AddAccessRule(accessRule);
                }
                catch (System.Exception ex)
                {
                    this.logger.LogError(ex, "Exception setting pipe security");
                }
            }
        }
        #endregion
    }
}
