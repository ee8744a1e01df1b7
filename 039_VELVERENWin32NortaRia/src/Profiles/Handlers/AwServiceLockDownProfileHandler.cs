/*
 * Applies a lockdown profile by changing the permissions of one fixed service name through
 * IServiceInstallWrapper. Install parses the characteristic via IParserHelper into an
 * AwServiceLockDownProfileEntity and passes the negation of its RevokeAwServiceAccess flag to
 * SetServicePermissions, while uninstall always passes true. Either path reports Completed only
 * when the wrapper returns true. The string-based and IPC overloads throw NotImplementedException,
 * so only the Characteristic overloads do any work.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.Utilities.ServiceInstall;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.Profiles.Handlers
{
    /// <summary>
    /// AwServiceLockDownProfileHandler - Class that performs all Install &amp; uninstall operations.
    /// </summary>
    public class AwServiceLockDownProfileHandler : IProfileHandler
    {
        private readonly ILogger<AwServiceLockDownProfileHandler> logger;
        private readonly IParserHelper parserHelper;
        /// <summary>
        /// This is the only dependency that changes system state, and install and uninstall both
        /// call its SetServicePermissions with the same service name.
        /// </summary>
        private readonly IServiceInstallWrapper serverInstallWrapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="AwServiceLockDownProfileHandler"/> class.
        /// </summary>
        /// <param name="parserHelper">Parser Helper.</param>
        /// <param name="serverInstallWrapper">Service Install Wrapper.</param>
        /// <param name="logger">Logger.</param>
        public AwServiceLockDownProfileHandler(IParserHelper parserHelper, IServiceInstallWrapper serverInstallWrapper, ILogger<AwServiceLockDownProfileHandler> logger)
        {
            this.parserHelper = parserHelper;
            this.logger = logger;
            this.serverInstallWrapper = serverInstallWrapper;
        }

        /// <inheritdoc/>
        public Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            try
            {
                // The cast assumes the parser helper returns an AwServiceLockDownProfileEntity for
                // this characteristic; any other type throws InvalidCastException, which the catch
                // below turns into a Failed result.
                var profileEntity = (AwServiceLockDownProfileEntity)this.parserHelper.GetProfileEntity(characteristic);
                this.logger.LogDebug("Payload LockDownAwService = {access}", profileEntity.RevokeAwServiceAccess);
                // The flag is inverted, so a payload value of true passes false and false passes
                // true, which is the same argument uninstall uses. A false return from the wrapper
                // skips the success branch and falls through to the Failed result.
                if (this.serverInstallWrapper.SetServicePermissions("LanvarenService", !profileEntity.RevokeAwServiceAccess))
                {
                    this.logger.LogDebug(
                        "SetServicePermissions Successful.LockDownAwService = {access}",
                        profileEntity.RevokeAwServiceAccess);

                    return Task.FromResult(new ExecutionResult
                    {
                        ExecutionStatus = ExecutionStatus.Completed,
                    });
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to install the profile : AwServiceLockDown");
            }

            // Reached both when SetServicePermissions returns false and after a logged exception,
            // so the status alone does not tell the two apart.
            return Task.FromResult(new ExecutionResult
            {
                ExecutionStatus = ExecutionStatus.Failed,
            });
        }

        /// <inheritdoc/>
        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId) => throw new NotImplementedException();

        /// <inheritdoc/>
        public Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
        {
            // Ignores the characteristic and passes true, so uninstalling makes the same call as
            // installing a profile whose RevokeAwServiceAccess is false.
            return Task.FromResult(new ExecutionResult
            {
                ExecutionStatus = this.serverInstallWrapper.SetServicePermissions("LanvarenService", true) ?
                 ExecutionStatus.Completed : ExecutionStatus.Failed
            });
        }

        /// <inheritdoc/>
        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity) => throw new NotImplementedException();
    }
}
