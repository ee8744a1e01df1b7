/*
 * Reads, checks and sets the device BIOS admin password through a local password store, profile
 * settings and the DCIM WMI classes under ROOT\dcim\sysman. A password is read from the local
 * store first, then from a cached profile group's settings, then from the characteristic's own
 * profile entity. The ProvisioningDoc, ProfileGroupModel and BiosProfileEntity properties act as
 * caches: once set, later lookups reuse them instead of querying again. Setting the password tries
 * several WMI argument sets in turn, and the local store is written only after the device reports
 * success.
 */
namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.Bios
{
    using System;
    using System.Collections.Generic;
    using System.Management;
    using System.Threading.Tasks;
    using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
    using VELVEREN.Win32.NortaRia.Profiles.Handlers;
    using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
    using VELVEREN.Win32.Agent.Entity.Profiles;
    using VELVEREN.Win32.Unified.Helper;
    using VELVEREN.Win32.Utilities.WMI;
    using Core.Model;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Implementation of bios password interface.
    /// </summary>
    public class BiosPassword : IBiosPassword
    {
        /// <summary>
        /// Backs the local password store, which is read by the parameterless GetPasswordAsync and
        /// written only by SetBiosPasswordAsync after the device accepts a change.
        /// </summary>
        private readonly IBiosPasswordHelper biosPasswordHelper;
        private readonly IParserHelper parserHelper;
        private readonly IProfileHelper profileHelper;
        private readonly IWmiHelper wmiHelper;
        private readonly ILogger<BiosPassword> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="BiosPassword"/> class.
        /// </summary>
        /// <param name="biosPasswordHelper">The bios password helper.</param>
        /// <param name="parserHelper">The parser helper.</param>
        /// <param name="profileHelper">The profile helper.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="wmiHelper">WMI helper</param>
        public BiosPassword(
            IBiosPasswordHelper biosPasswordHelper,
            IParserHelper parserHelper,
            IProfileHelper profileHelper,
            ILogger<BiosPassword> logger,
            IWmiHelper wmiHelper)
        {
            this.biosPasswordHelper = biosPasswordHelper;
            this.parserHelper = parserHelper;
            this.profileHelper = profileHelper;
            this.wmiHelper = wmiHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Gets or sets the Profile Group Model.
        /// </summary>
        public ProfileGroupModel ProfileGroupModel { get; set; }

        /// <summary>
        /// Gets or sets the ProvisioningDoc.
        /// </summary>
        public ProvisioningDoc ProvisioningDoc { get; set; }

        /// <summary>
        /// Gets or sets Bios Profile Entity.
        /// </summary>
        public BiosProfileEntity BiosProfileEntity { get; set; }

        /// <summary>
        /// Gets password of bios.
        /// </summary>
        /// <returns>Bios password.</returns>
        public Task<string> GetPasswordAsync()
        {
            return this.biosPasswordHelper.GetPasswordAsync();
        }

        /// <summary>
        /// Gets password of bios.
        /// </summary>
        /// <param name="characteristic">Characteristic.</param>
        /// <returns>Bios password.</returns>
        public async Task<string> GetPasswordAsync(Characteristic characteristic)
        {
            // Only an exactly empty stored value falls through to the profile lookup; a null from
            // the store is not equal to string.Empty and is returned unchanged.
            var localPassword = await this.GetPasswordAsync().ConfigureAwait(false);
            if (localPassword != string.Empty)
            {
                return localPassword;
            }

            // The parsed document is not stored back, so without a preset ProvisioningDoc the
            // payload is parsed again on each call that reaches here.
            var provisioningDoc = this.ProvisioningDoc ?? this.parserHelper.GetProvisioningDoc(characteristic.CompletePayLoad);
            // The ??= assignment caches the looked-up model, so later calls reuse it even if they
            // pass a characteristic with a different document name.
            this.ProfileGroupModel ??= await this.profileHelper.GetBiosProfileGroupModelAsync(provisioningDoc.Name).ConfigureAwait(false);
            if (this.ProfileGroupModel == null || this.ProfileGroupModel.Name == null)
            {
                // With no usable group, the password comes from the characteristic's own entity;
                // the cast throws if the parsed entity is not a BiosProfileEntity.
                return ((BiosProfileEntity)this.parserHelper.GetProfileEntity(characteristic)).BiosPassword;
            }

            return await this.GetPasswordAsync(this.ProfileGroupModel.Id).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets password of bios.
        /// </summary>
        /// <param name="profileGroupId">Profile group id.</param>
        /// <returns>Bios password.</returns>
        public async Task<string> GetPasswordAsync(string profileGroupId)
        {
            // Once BiosProfileEntity is set, the profileGroupId argument is ignored and the cached
            // password is returned.
            if (this.BiosProfileEntity == null)
            {
                var biosSettings = await this.profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
                if (biosSettings == null || biosSettings.Count == 0)
                {
                    // The entity stays null here, so a later call queries the settings again.
                    return string.Empty;
                }

                this.BiosProfileEntity = (BiosProfileEntity)this.parserHelper.ParseProfileEntity("com.lanvaren.winrt.bios", biosSettings);
            }

            return this.BiosProfileEntity.BiosPassword;
        }

        /// <summary>
        /// Checks if BIOS password is set on device or not.
        /// </summary>
        /// <returns> True if BIOS password is set, False otherwise.</returns>
        public bool IsBiosPasswordSetOnDevice()
        {
            try
            {
                // Any DCIM_BIOSPassword instance reporting IsSet counts, not only the admin one; a
                // failed query or a non-boolean cast ends in the catch and yields false.
                foreach (ManagementBaseObject biosNode in this.wmiHelper.GetManagementObjectList(@"\\localhost\ROOT\dcim\sysman", "DCIM_BIOSPassword"))
                {
                    // IsSet is compared as text, so a missing property or a value that does not
                    // parse as a boolean is skipped rather than treated as set.
                    if (bool.TryParse(biosNode.GetPropertyValue("IsSet")?.ToString(), out bool isSet) && isSet)
                    {
                        this.logger.LogInformation("{AttributeName} Bios Password is set on device", biosNode.GetPropertyValue("AttributeName"));
                        return true;
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Unable to get password set or not");
                return false;
            }
        }

        /// <summary>
        /// To set Bios password.
        /// </summary>
        /// <param name="submittedPwd">Submitted Password.</param>
        /// <param name="appliedPwd">Applied Password.</param>
        /// <returns>Execution Result to determine whether bios password succeeded or not.</returns>
        public async Task<ExecutionResult> SetBiosPasswordAsync(string submittedPwd, string appliedPwd)
        {
            try
            {
                // Three argument sets are tried in order: authorized by the previously applied
                // password, then by the submitted password itself, then with no authorization
                // token. The first variant the device accepts wins.
                Dictionary<string, object>[] configurationMethods =
                {
                    new Dictionary<string, object> { { "AttributeName", new string[] { "AdminPwd" } }, { "AttributeValue", new string[] { submittedPwd } }, { "AuthorizationToken", appliedPwd } },
                    new Dictionary<string, object> { { "AttributeName", new string[] { "AdminPwd" } }, { "AttributeValue", new string[] { submittedPwd } }, { "AuthorizationToken", submittedPwd } },
                    new Dictionary<string, object> { { "AttributeName", new string[] { "AdminPwd" } }, { "AttributeValue", new string[] { submittedPwd } } },
                };

                foreach (var methodParams in configurationMethods)
                {
                    object setResultValue = null;
                    this.wmiHelper.Invoke(@"\\localhost\ROOT\dcim\sysman", "DCIM_BIOSService", null, "SetBIOSAttributes", methodParams, "SetResult", out setResultValue);
                    // A call that yields no SetResult moves on to the next argument set.
                    if (setResultValue == null)
                    {
                        continue;
                    }

                    uint[] result = (uint[])setResultValue;
                    // Only the first status code is checked; zero means success. An empty result
                    // array throws and is reported as Unsuccessful by the outer catch.
                    if (result[0] != 0)
                    {
                        this.logger.LogError("Unable to set Admin BIOS password okSetResultValue={result}.", string.Join(" ", result));
                        continue;
                    }

                    // An empty submitted password means a clear, so the device is read back before
                    // the local store is changed; if the clear is not confirmed, the remaining
                    // variants are not tried.
                    if (string.IsNullOrEmpty(submittedPwd) && !this.IsAdminPasswordClearVerified())
                    {
                        this.logger.LogError("Admin BIOS password clear could not be verified (AdminPwd still set or WMI verification failed). Skipping local password store update to avoid desync.");
                        return new ExecutionResult { ExecutionStatus = ExecutionStatus.Unsuccessful };
                    }

                    this.logger.LogDebug("Setting BIOS Password.");
                    // Storing only after a confirmed device change keeps GetPasswordAsync in line
                    // with what the device holds.
                    await this.biosPasswordHelper.SetPasswordAsync(submittedPwd).ConfigureAwait(false);
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Successful };
                }

                this.logger.LogError("Unable to set BIOS Password.");
                // Reached when every argument set returned no result or a nonzero status.
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Unsuccessful };
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to set Bios password");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Unsuccessful };
            }
        }

        /// <summary>
        /// Returns true only when the read-back positively reports AdminPwd as not set; a null
        /// result, meaning no readable instance, counts as unverified.
        /// </summary>
        private bool IsAdminPasswordClearVerified()
        {
            try
            {
                bool? adminPwdIsSet = this.TryReadAdminPwdIsSet();
                if (adminPwdIsSet == true)
                {
                    this.logger.LogInformation("AdminPwd is still set on device after a reported successful clear.");
                    return false;
                }

                return adminPwdIsSet == false;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Cannot verify whether AdminPwd is set after a clear attempt.");
                return false;
            }
        }

        /// <summary>
        /// Returns true as soon as any AdminPwd instance reports IsSet true, and false if at least
        /// one parsed as false and none as true. Otherwise it returns null, for example when no
        /// instances come back or none parses. Instances reporting "False" and an unparsable value
        /// give false.
        /// </summary>
        private bool? TryReadAdminPwdIsSet()
        {
            bool? observed = null;
            foreach (ManagementBaseObject biosNode in this.wmiHelper.GetManagementObjectList(
                         @"\\localhost\ROOT\dcim\sysman",
                         "DCIM_BIOSPassword",
                         "AdminPwd"))
            {
                if (!bool.TryParse(biosNode.GetPropertyValue("IsSet")?.ToString(), out bool isSet))
                {
                    continue;
                }

                if (isSet)
                {
                    return true;
                }

                observed = false;
            }

            return observed;
        }
    }
}
