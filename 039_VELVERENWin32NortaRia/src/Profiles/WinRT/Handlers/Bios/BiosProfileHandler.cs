/*
 * Applies and removes a BIOS profile. The profile entity comes from stored settings or from a
 * characteristic. The BIOS password is set first, and only if that succeeds are attributes written
 * through dcimCache, in three stages: settings described by DCMAttribute metadata, free-form name
 * and value pairs from JSON, and a configuration package file. Attribute names and value encodings
 * are read by reflection from DCMAttribute on entity properties, so property names used as strings
 * here must match the entity. If a stage fails, the password just set is cleared again; on success
 * it is also handed to the optional dcuCmdInstaller. Uninstall finds the last applied password and
 * sets the BIOS password back to empty.
 */
namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.Bios
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity.Ipc;
    using VELVEREN.Win32.Agent.Entity.Profiles;
    using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
    using VELVEREN.Win32.AgentHandler.Interrogator.Bios;
    using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
    using VELVEREN.Win32.NortaRia.Profiles.Handlers;
    using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.OemUpdate;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;

    /// <summary>
    /// Contains implementation of IProfileHandler for Bios Profile.
    /// </summary>
    public class BiosProfileHandler : IProfileHandler
    {
        /// <summary>
        /// Matched against attribute type names as a string in SetBIOSAttributesAsync, whereas the
        /// peak shift filter compares the attribute type itself.
        /// </summary>
        private const string DcmAttributeName = "DCMAttribute";
        /// <summary>
        /// BIOS attribute name written directly with the value "2" whenever the TPM is switched on,
        /// since no entity property carries it.
        /// </summary>
        private const string TpmActivation = "Trusted Platform Module Activation";

        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IBiosPassword biosPassword;
        private readonly IConfigurationPackageService configurationPackageService;
        private readonly IDcimCache dcimCache;
        /// <summary>
        /// May be null; each use in this class checks for null first, and without it installs and
        /// uninstalls skip the extra password hand-off.
        /// </summary>
        private readonly IDcuCmdInstaller dcuCmdInstaller;
        private readonly ILogger<BiosProfileHandler> logger;
        private readonly IParserHelper parserHelper;
        private readonly IProfileHelper profileHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="BiosProfileHandler"/> class.
        /// </summary>
        /// <param name="fileSystemWrapper">Wraps System.IO.File.</param>
        /// <param name="biosPassword">Instance of IBiosPassword.</param>
        /// <param name="configurationPackageService">package service.</param>
        /// <param name="dcimCache">Dell CIM cache.</param>
        /// <param name="dcuCmdInstaller">Dell command update helper.</param>
        /// <param name="parserHelper">ParserHelper.</param>
        /// <param name="profileHelper">ProfileHelper.</param>
        /// <param name="logger">ILogger instance.</param>
        public BiosProfileHandler(
            IFileSystemWrapper fileSystemWrapper,
            IBiosPassword biosPassword,
            IConfigurationPackageService configurationPackageService,
            IDcimCache dcimCache,
            IDcuCmdInstaller dcuCmdInstaller,
            IParserHelper parserHelper,
            IProfileHelper profileHelper,
            ILogger<BiosProfileHandler> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.biosPassword = biosPassword;
            this.configurationPackageService = configurationPackageService;
            this.dcimCache = dcimCache;
            this.dcuCmdInstaller = dcuCmdInstaller;
            this.parserHelper = parserHelper;
            this.profileHelper = profileHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Gets or sets the BIOS profile entity.
        /// </summary>
        public BiosProfileEntity BiosProfileEntity { get; set; }

        /// <summary>
        /// Install BIOS Profile.
        /// </summary>
        /// <param name="profileGroupId">Profile group identifier.</param>
        /// <param name="isLocalEnforcement">Indicating whether the enforcement is local or not.</param>
        /// <returns>ExecutionResult.</returns>
        public async Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
        {
            try
            {
                // The entity is parsed once and then cached in BiosProfileEntity, so later calls
                // reuse it even when a different profileGroupId is passed; set the property to
                // null to force a reparse.
                if (BiosProfileEntity == null)
                {
                    var profileData = await this.profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
                    // Settings are parsed under the BIOS profile type key and cast; a parsed
                    // entity of another type raises InvalidCastException, which the catch below
                    // turns into Fail.
                    BiosProfileEntity = (BiosProfileEntity)this.parserHelper.ParseProfileEntity("com.lanvaren.winrt.bios", profileData);
                }

                return await this.InstallProfileFromEntityAsync(BiosProfileEntity).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Failures while loading or parsing settings are reported as Fail rather than
                // thrown to the caller.
                this.logger.LogError(ex, "Installation of BIOS Profile Failed.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Fail };
            }
        }

        /// <summary>
        /// Install Profile handler.
        /// </summary>
        /// <param name="characteristic">Profile characteristic to be set.</param>
        /// <param name="isLocalEnforcement">Indicating whether the enforcement is local or not.</param>
        /// <returns>Execution result.</returns>
        public Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            // This method is not async, so the try covers only the synchronous parse; failures
            // inside InstallProfileFromEntityAsync are handled by that method's own catch.
            try
            {
                // An already set BiosProfileEntity wins; an entity parsed from the characteristic
                // is used for this call only and is not stored.
                var profileEntity = BiosProfileEntity ?? (BiosProfileEntity)this.parserHelper.GetProfileEntity(characteristic);
                return this.InstallProfileFromEntityAsync(profileEntity);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Installation of BIOS Profile Failed.");
                return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Fail });
            }
        }

        /// <summary>
        /// Install additional operations of profile which should execute in the context of logged in users.
        /// </summary>
        /// <param name="ipcProfileEntity">Represents profile entity.</param>
        /// <returns>ExecutionResult.</returns>
        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity)
        {
            return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Fail });
        }

        /// <summary>
        /// Uninstall BIOS Profile.
        /// </summary>
        /// <param name="profileGroupId">Profile group identifier.</param>
        /// <returns>Execution result.</returns>
        public async Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
        {
            var lastAppliedPassword = await this.biosPassword.GetPasswordAsync().ConfigureAwait(false);

            // First install of BIOS profile installs the password instead of update
            // therefore we should check if BIOS password has been created for device before
            // we reset it
            if (lastAppliedPassword.Equals(string.Empty))
            {
                lastAppliedPassword = await this.biosPassword.GetPasswordAsync(profileGroupId).ConfigureAwait(false);
            }

            // Called with the target password first and the current one second, as on the install
            // path, so this clears the BIOS password using whichever stored password was found; if
            // both lookups were empty, empty is passed as the current password.
            return await this.biosPassword.SetBiosPasswordAsync(string.Empty, lastAppliedPassword).ConfigureAwait(false);
        }

        /// <summary>
        /// Uninstalls the charaterisistc based profile.
        /// </summary>
        /// <param name="characteristic">Profile characteristic to be set.</param>
        /// <returns>Execution result.</returns>
        public async Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
        {
            // On uninstall we always reset the last applied password.
            var lastAppliedPassword = await this.biosPassword.GetPasswordAsync(characteristic).ConfigureAwait(false);
            // Before clearing, the last applied password is passed to dcuCmdInstaller; its result
            // is only logged and does not change the returned status.
            if (this.dcuCmdInstaller != null)
            {
                var dellInstallResult = await this.dcuCmdInstaller.SetBiosPasswordAsync(lastAppliedPassword).ConfigureAwait(false);
                this.logger.LogInformation("On uninstall Update the last applied BIOS password to DCU is {ExecutionStatus}", dellInstallResult == null ? "null value" : dellInstallResult.ExecutionStatus.ToString());
            }

            // Set Bios password to empty.
            return await this.biosPassword.SetBiosPasswordAsync(string.Empty, lastAppliedPassword).ConfigureAwait(false);
        }

        /// <summary>
        /// Uninstall additional operations of profile which should execute in the context of logged in users.
        /// </summary>
        /// <param name="ipcProfileEntity">Represents profile entity.</param>
        /// <returns>Execution result.</returns>
        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity)
        {
            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Fail };
        }

        /// <summary>
        /// Sets the bios configuration using dell toolkit.
        /// </summary>
        /// <param name="biosProfileEntity">Represents the attributes for BIOS profile.</param>
        /// <returns>Execution result.</returns>
        public async Task<bool> SetBiosUsingDellClientConfigurationToolkitAsync(BiosProfileEntity biosProfileEntity)
        {
            try
            {
                // A profile without a package file name gives this stage nothing to apply, so it
                // counts as success and the install continues.
                if (biosProfileEntity != null && string.IsNullOrWhiteSpace(biosProfileEntity.ConfigurationPackageFileName))
                {
                    this.logger.LogDebug("ConfigurationPackageFileName is null");
                    return true;
                }

                // The temp path is normalised and given a trailing separator so the prefix check
                // below cannot accept a sibling folder whose name merely starts with the same
                // text.
                var tempFolder = Path.GetFullPath(Path.GetTempPath());
                if (!tempFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    tempFolder += Path.DirectorySeparatorChar;
                }

                // GetFullPath resolves relative segments in the file name, so the check works on
                // the final location; an absolute file name replaces the folder in Path.Combine
                // and is rejected as well.
                var cctkFileContentPath = Path.GetFullPath(Path.Combine(tempFolder, biosProfileEntity?.ConfigurationPackageFileName));
                // With temp folder C:\T\, the name a.txt resolves to C:\T\a.txt and passes, while
                // ..\a.txt resolves to C:\a.txt and fails the prefix test; the length test rejects
                // any path no longer than the folder itself.
                if (!cctkFileContentPath.StartsWith(tempFolder, StringComparison.OrdinalIgnoreCase) || cctkFileContentPath.Length <= tempFolder.Length)
                {
                    this.logger.LogError("ConfigurationPackageFileName does not resolve to a file in the temporary folder.");
                    return false;
                }

                var cctkFileContent = biosProfileEntity?.ConfigurationPackageFileContent;

                this.logger.LogDebug("cctkFileContentPath={cctkFileContentPath}, content: {cctkFileContent}", cctkFileContentPath, cctkFileContent);

                // The package content is written out before the command runs, since
                // ApplyCctkCommandAsync receives only the BIOS password and the file path.
                this.fileSystemWrapper.WriteAllText(cctkFileContentPath, cctkFileContent);
                return await this.configurationPackageService.ApplyCctkCommandAsync(biosProfileEntity?.BiosPassword, cctkFileContentPath).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Any exception, from writing the file or running the command, becomes false, so
                // the caller rolls back the password.
                this.logger.LogError(ex, "Exception while setting Bios using DellClientConfiguration Toolkit.");
                return false;
            }
        }

        /// <summary>
        /// Coordinates TrustedExecution with its three dependants TpmChip, CpuVirtualization and
        /// VirtualizationIo, and returns false to stop the install when the requested combination
        /// is refused.
        /// </summary>
        private async Task<bool> HandleTpmandTEAsync(BiosProfileEntity biosProfileEntity)
        {
            var isOk = true;

            // Properties are found by name; renaming one on the entity makes GetProperty return
            // null and the following line throw, which ends the install as Fail through the
            // caller's catch.
            var tpmProperty = biosProfileEntity.GetType().GetProperty("TpmChip");
            var tpm = tpmProperty.GetCustomAttribute(typeof(DCMAttribute)) as DCMAttribute;
            var teProperty = biosProfileEntity.GetType().GetProperty("TrustedExecution");
            var te = teProperty.GetCustomAttribute(typeof(DCMAttribute)) as DCMAttribute;
            // Null when TrustedExecution is unset; it is used only in the branch where
            // TrustedExecution is true.
            var teValue = this.PropertyValueToString(biosProfileEntity, teProperty, te.ValueForTrue);

            var cpuProperty = biosProfileEntity.GetType().GetProperty("CpuVirtualization");
            var cpu = cpuProperty.GetCustomAttribute(typeof(DCMAttribute)) as DCMAttribute;
            var viProperty = biosProfileEntity.GetType().GetProperty("VirtualizationIo");
            var vi = viProperty.GetCustomAttribute(typeof(DCMAttribute)) as DCMAttribute;

            // Turning TrustedExecution on while all three dependants are explicitly off is refused
            // before anything is written, so the stage stops and the password is rolled back.
            if (biosProfileEntity.TrustedExecution == true && biosProfileEntity.CpuVirtualization == false
                && biosProfileEntity.VirtualizationIo == false && biosProfileEntity.TpmChip == false)
            {
                return false;
            }

            // If any of the four is explicitly false, the TrustedExecution attribute is first
            // written as "2", then control falls through so the dependants that have values are
            // written one by one; the result of this first write is not folded into the returned
            // flag.
            if (biosProfileEntity.TrustedExecution == false || biosProfileEntity.CpuVirtualization == false
                || biosProfileEntity.VirtualizationIo == false || biosProfileEntity.TpmChip == false)
            {
                await this.dcimCache.SetBIOSAttributeAsync(te.GetSet, "2", biosProfileEntity.BiosPassword, false).ConfigureAwait(false);
            }
            else if (biosProfileEntity.TrustedExecution == true)
            {
                // Reached when TrustedExecution is true and none of the four is false, so each
                // dependant is true or unset; all three are forced to their true values and the
                // TPM is activated before TrustedExecution itself is written last, and only that
                // last write decides the result.
                await this.dcimCache.SetBIOSAttributeAsync(tpm.GetSet, tpm.ValueForTrue.ToString(), biosProfileEntity.BiosPassword, false).ConfigureAwait(false);
                await this.dcimCache.SetBIOSAttributeAsync(TpmActivation, "2", biosProfileEntity.BiosPassword, false).ConfigureAwait(false);
                await this.dcimCache.SetBIOSAttributeAsync(cpu.GetSet, cpu.ValueForTrue.ToString(), biosProfileEntity.BiosPassword, false).ConfigureAwait(false);
                await this.dcimCache.SetBIOSAttributeAsync(vi.GetSet, vi.ValueForTrue.ToString(), biosProfileEntity.BiosPassword, false).ConfigureAwait(false);
                isOk &= await this.dcimCache.SetBIOSAttributeAsync(te.GetSet, teValue, biosProfileEntity.BiosPassword, false).ConfigureAwait(false);
                return isOk;
            }

            // Reached from the "any false" branch, or when TrustedExecution is unset and nothing
            // is false; dependants left null are not written.
            isOk &= await this.HandleTrustedExecutionDependantsAsync(biosProfileEntity, tpmProperty, cpuProperty, viProperty).ConfigureAwait(false);
            return isOk;
        }

        /// <summary>
        /// Writes each dependant that has a value, using the true or false encoding
        /// PropertyValueToString derives from its DCMAttribute.
        /// </summary>
        private async Task<bool> HandleTrustedExecutionDependantsAsync(BiosProfileEntity biosProfileEntity, PropertyInfo tpmProperty, PropertyInfo cpuProperty, PropertyInfo viProperty)
        {
            var isOk = true;

            // tpm
            var tpm = tpmProperty.GetCustomAttribute(typeof(DCMAttribute)) as DCMAttribute;
            // For a bool? property, ValueForTrue 1 with TpmChip false gives "2"; see
            // PropertyValueToString.
            var tpmValue = this.PropertyValueToString(biosProfileEntity, tpmProperty, tpm.ValueForTrue);

            // cpu
            var cpu = cpuProperty.GetCustomAttribute(typeof(DCMAttribute)) as DCMAttribute;
            var cpuValue = this.PropertyValueToString(biosProfileEntity, cpuProperty, cpu.ValueForTrue);

            // vi
            var vi = viProperty.GetCustomAttribute(typeof(DCMAttribute)) as DCMAttribute;
            var viValue = this.PropertyValueToString(biosProfileEntity, viProperty, vi.ValueForTrue);

            if (biosProfileEntity.CpuVirtualization != null)
            {
                isOk &= await this.dcimCache.SetBIOSAttributeAsync(cpu.GetSet, cpuValue, biosProfileEntity.BiosPassword, false).ConfigureAwait(false);
            }

            if (biosProfileEntity.VirtualizationIo != null)
            {
                isOk &= await this.dcimCache.SetBIOSAttributeAsync(vi.GetSet, viValue, biosProfileEntity.BiosPassword, false).ConfigureAwait(false);
            }

            if (biosProfileEntity.TpmChip != null)
            {
                // Turning the TPM on also writes the activation attribute, and that write's result
                // does not affect the returned flag; turning it off writes only the TPM attribute.
                if (biosProfileEntity.TpmChip.Value)
                {
                    isOk &= await this.dcimCache.SetBIOSAttributeAsync(tpm.GetSet, tpmValue, biosProfileEntity.BiosPassword, false).ConfigureAwait(false);
                    await this.dcimCache.SetBIOSAttributeAsync(TpmActivation, "2", biosProfileEntity.BiosPassword, false).ConfigureAwait(false);
                }
                else
                {
                    isOk &= await this.dcimCache.SetBIOSAttributeAsync(tpm.GetSet, tpmValue, biosProfileEntity.BiosPassword, false).ConfigureAwait(false);
                }
            }

            return isOk;
        }

        /// <summary>
        /// Runs the whole install; every failure path returns Fail rather than throwing.
        /// </summary>
        private async Task<ExecutionResult> InstallProfileFromEntityAsync(BiosProfileEntity biosProfileEntity)
        {
            try
            {
                var existingBiosPassword = string.Empty;
                // Nothing is written unless the cache can be built; otherwise Fail is returned
                // without touching the password.
                if (dcimCache.BuildDcimCache())
                {
                    existingBiosPassword = await this.HandleExistingPasswordAsync(biosProfileEntity).ConfigureAwait(false);
                    // The profile password goes on first because every later attribute write
                    // passes biosProfileEntity.BiosPassword as the current BIOS password.
                    var profileInstallResult = await this.biosPassword.SetBiosPasswordAsync(biosProfileEntity.BiosPassword, existingBiosPassword).ConfigureAwait(false);
                    if (profileInstallResult.ExecutionStatus == ExecutionStatus.Success)
                    {
                        // The three stages run in order, and each runs only when all before it
                        // succeeded, so one failure skips the rest.
                        var allWmiSetOperationsWereAppliedCorrectly = await this.SetBIOSAttributesAsync(biosProfileEntity).ConfigureAwait(false);
                        if (allWmiSetOperationsWereAppliedCorrectly)
                        {
                            allWmiSetOperationsWereAppliedCorrectly = await this.SetCustomBiosAttributesAsync(biosProfileEntity).ConfigureAwait(false);
                        }

                        if (allWmiSetOperationsWereAppliedCorrectly)
                        {
                            allWmiSetOperationsWereAppliedCorrectly = await this.SetBiosUsingDellClientConfigurationToolkitAsync(biosProfileEntity).ConfigureAwait(false);
                        }

                        if (!allWmiSetOperationsWereAppliedCorrectly)
                        {
                            // Rollback: the password just applied is given as the current one to
                            // set the BIOS password back to empty; attribute writes that already
                            // succeeded are not undone, and the rollback result is not checked.
                            await this.biosPassword.SetBiosPasswordAsync(string.Empty, biosProfileEntity.BiosPassword).ConfigureAwait(false);
                        }
                        else if (this.dcuCmdInstaller != null)
                        {
                            // The new password is handed to dcuCmdInstaller only after every stage
                            // succeeded; its result is only logged.
                            var dellInstallResult = await this.dcuCmdInstaller.SetBiosPasswordAsync(biosProfileEntity.BiosPassword).ConfigureAwait(false);
                            this.logger.LogInformation("Update of BIOS password to DCU is {ExecutionStatus}", dellInstallResult.ExecutionStatus);
                        }

                        return new ExecutionResult { ExecutionStatus = allWmiSetOperationsWereAppliedCorrectly ? ExecutionStatus.Success : ExecutionStatus.Fail };
                    }
                }

                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Fail };
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Installation of BIOS profile failed.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Fail };
            }
        }

        /// <summary>
        /// Works out which password the device currently has, so that SetBiosPasswordAsync can
        /// authenticate the change.
        /// </summary>
        private async Task<string> HandleExistingPasswordAsync(BiosProfileEntity biosProfileEntity)
        {
            var originalBiosPassword = await this.biosPassword.GetPasswordAsync().ConfigureAwait(false);
            // When the device has a password but none is stored, the profile's own password is
            // used as the current one; when the device has none, empty is returned whatever is
            // stored.
            if (this.biosPassword.IsBiosPasswordSetOnDevice())
            {
                if (!originalBiosPassword.Equals(string.Empty))
                {
                    return originalBiosPassword;
                }
                else
                {
                    return biosProfileEntity.BiosPassword;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Turns a property value into the string written to the BIOS, using valueForTrue from
        /// DCMAttribute to encode booleans.
        /// </summary>
        private string PropertyValueToString(BiosProfileEntity biosProfileEntity, PropertyInfo property, int valueForTrue)
        {
            var underlyingType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;

            // Int and enum values, nullable or not, are written as their integer value; a nullable
            // one holding null would fail the cast, and SetBIOSAttributesAsync passes only
            // properties whose value is non-null.
            if (underlyingType == typeof(int) || underlyingType.IsEnum)
            {
                return ((int)property.GetValue(biosProfileEntity)).ToString();
            }

            if (property.PropertyType == typeof(bool?))
            {
                var value = (bool?)property.GetValue(biosProfileEntity);
                // The false encoding is the other of "1" and "2": with valueForTrue 2, false
                // becomes "1"; with any other valueForTrue, such as 1, false becomes "2".
                var falseEquivalent = valueForTrue == 2 ? "1" : "2";

                if (value == null)
                {
                    // Null marks an unset setting, which SetBIOSAttributesAsync skips as blank.
                    return null;
                }

                return value.Value ? valueForTrue.ToString() : falseEquivalent;
            }

            if (property.PropertyType == typeof(string))
            {
                return (string)property.GetValue(biosProfileEntity);
            }

            // Any other property type yields null and is likewise skipped.
            return null;
        }

        /// <summary>
        /// First install stage: writes the settings described by DCMAttribute, then the dependent
        /// groups in this order: secure boot, TPM and TrustedExecution, custom battery limits, peak
        /// shift.
        /// </summary>
        private async Task<bool> SetBIOSAttributesAsync(BiosProfileEntity biosProfileEntity)
        {
            // The generic loop writes only the six named properties, and only when they are set
            // and carry an attribute named DcmAttributeName; other attributed properties go
            // through the dedicated steps below or are not written here.
            var wmiProperties = biosProfileEntity.GetType().GetProperties().Where(p =>
            {
                if (p.GetValue(biosProfileEntity) != null)
                {
                    var hasDcmAttributeCustomAttribute = p.CustomAttributes.Any(a => a.AttributeType.Name == DcmAttributeName);
                    var isWirelessLan = p.Name == "WirelessLan";
                    var isCellularRadio = p.Name == "CellularRadio";
                    var isBluetooth = p.Name == "Bluetooth";
                    var isGps = p.Name == "Gps";
                    var isSmartReporting = p.Name == "SmartReporting";
                    var isPrimaryBatteryCharge = p.Name == "PrimaryBatteryCharge";

                    return hasDcmAttributeCustomAttribute
                           && (isWirelessLan
                           || isCellularRadio
                           || isBluetooth
                           || isGps
                           || isSmartReporting
                           || isPrimaryBatteryCharge);
                }

                return false;
            });

            bool isOk = true;
            foreach (var property in wmiProperties)
            {
                var dcmAttribute = property.GetCustomAttribute(typeof(DCMAttribute), false) as DCMAttribute;
                var value = this.PropertyValueToString(biosProfileEntity, property, dcmAttribute.ValueForTrue);
                // Blank conversions are skipped, so an unset or unsupported value is never
                // written.
                if (string.IsNullOrWhiteSpace(value))
                {
                    continue;
                }

                // Failures are gathered in isOk instead of stopping the loop, so every listed
                // property is attempted.
                isOk &= await this.dcimCache.SetBIOSAttributeAsync(dcmAttribute.GetSet, value, biosProfileEntity.BiosPassword, false).ConfigureAwait(false);
            }

            // Secure boot is only switched on here; false or null writes nothing, and a failed
            // write ends the stage at once.
            if (biosProfileEntity.SecureBoot == true)
            {
                var secureBootProperty = biosProfileEntity.GetType().GetProperty("SecureBoot");
                var dcmAttributeSecureBoot = secureBootProperty.GetCustomAttribute(typeof(DCMAttribute)) as DCMAttribute;
                if (!await this.dcimCache.SetBIOSAttributeAsync(dcmAttributeSecureBoot.GetSet, dcmAttributeSecureBoot.ValueForTrue.ToString(), biosProfileEntity.BiosPassword, false).ConfigureAwait(false))
                {
                    return false;
                }
            }

            // A false result, including the refused TrustedExecution combination, ends the stage
            // immediately.
            if (!await this.HandleTpmandTEAsync(biosProfileEntity).ConfigureAwait(false))
            {
                return false;
            }

            // PrimaryBatteryCharge itself was written in the loop above, so the mode is set before
            // its custom limits; both limits go to SetCustomChargeLimitsAsync together, each
            // paired with its attribute name, and either may be null.
            if (biosProfileEntity.PrimaryBatteryCharge == BatteryChargeConfiguration.CustomCharge)
            {
                var customProperties = new (string getSet, int? value)[]
                {
                    (
                        ((DCMAttribute)biosProfileEntity.GetType()
                            .GetProperty("PrimaryBatteryCustomChargeStartLimit")
                            .GetCustomAttribute(typeof(DCMAttribute))).GetSet,
                        biosProfileEntity.PrimaryBatteryCustomChargeStartLimit
                    ),
                    (
                        ((DCMAttribute)biosProfileEntity.GetType()
                            .GetProperty("PrimaryBatteryCustomChargeStopLimit")
                            .GetCustomAttribute(typeof(DCMAttribute))).GetSet,
                        biosProfileEntity.PrimaryBatteryCustomChargeStopLimit
                    )
                };

                // handle the dependent custom battery limits
                if (!await this.dcimCache.SetCustomChargeLimitsAsync(customProperties, biosProfileEntity.BiosPassword).ConfigureAwait(false))
                {
                    return false;
                }
            }

            // Peak shift has its own handler because switching it on also writes a threshold and a
            // schedule.
            if (biosProfileEntity.PeakShift != null)
            {
                isOk &= await this.HandlePeakShiftAsync(biosProfileEntity).ConfigureAwait(false);
            }

            return isOk;
        }

        /// <summary>
        /// Called only when PeakShift is non-null, which .Value below requires.
        /// </summary>
        private async Task<bool> HandlePeakShiftAsync(BiosProfileEntity biosProfileEntity)
        {
            bool isOk = true;

            var peakShiftProperty = biosProfileEntity.GetType().GetProperty("PeakShift");
            var dcmAttribute = peakShiftProperty.GetCustomAttribute(typeof(DCMAttribute)) as DCMAttribute;
            if (biosProfileEntity.PeakShift.Value)
            {
                isOk &= await this.dcimCache.SetBIOSAttributeAsync(dcmAttribute.GetSet, dcmAttribute.ValueForTrue.ToString(), biosProfileEntity.BiosPassword, false).ConfigureAwait(false);
                if (biosProfileEntity.PeakShiftBatteryThreshold != null)
                {
                    var peakShiftBatteryThresholdProperty = biosProfileEntity.GetType().GetProperty("PeakShiftBatteryThreshold");
                    var dcmAttribute2 = peakShiftBatteryThresholdProperty.GetCustomAttribute(typeof(DCMAttribute)) as DCMAttribute;
                    isOk &= await this.dcimCache.SetBIOSAttributeAsync(dcmAttribute2.GetSet, biosProfileEntity.PeakShiftBatteryThreshold.Value.ToString(), biosProfileEntity.BiosPassword, false).ConfigureAwait(false);
                }

                // A schedule failure also clears isOk, but the attribute and threshold writes
                // above stay in place.
                isOk &= await this.SetPeakShiftScheduleAsync(biosProfileEntity).ConfigureAwait(false);
            }
            else
            {
                // Switching peak shift off writes "1" and leaves the threshold and schedule
                // untouched.
                isOk &= await this.dcimCache.SetBIOSAttributeAsync(dcmAttribute.GetSet, "1", biosProfileEntity.BiosPassword, false).ConfigureAwait(false);
            }

            return isOk;
        }

        /// <summary>
        /// Second install stage: applies free-form pairs stored as JSON; for example
        /// [["NameA","ValueA"],["NameB",""]] writes only NameA, since an empty value is skipped.
        /// </summary>
        private async Task<bool> SetCustomBiosAttributesAsync(BiosProfileEntity biosProfileEntity)
        {
            bool isOk = true;

            // handle bios attributes
            if (!string.IsNullOrWhiteSpace(biosProfileEntity.BiosAttributes))
            {
                var password = biosProfileEntity.BiosPassword;
                // Each inner list must hold at least two entries; a shorter one throws, and the
                // caller's catch turns that into Fail.
                var biosAttributesList = JsonConvert.DeserializeObject<List<List<string>>>(biosProfileEntity.BiosAttributes);
                foreach (var attributeList in biosAttributesList)
                {
                    var biosWmiName = attributeList[0];
                    var biosAttributeValue = attributeList[1];
                    if (!string.IsNullOrEmpty(biosAttributeValue))
                    {
                        isOk &= await this.dcimCache.SetBIOSAttributeAsync(biosWmiName, biosAttributeValue, password, false).ConfigureAwait(false);
                    }
                }
            }

            return isOk;
        }

        /// <summary>
        /// Fills the hour and minute slots of a six-entry schedule array, slots 0 and 1 for Start,
        /// 2 and 3 for End, 4 and 5 for ChargeStart, chosen by how the property name ends.
        /// </summary>
        private void SetPeakShift(string value, PropertyInfo property, int[] schedule)
        {
            // A value that does not parse leaves the slots as they were, so in a new array they
            // stay zero.
            if (DateTime.TryParse(value, out var time))
            {
                // ChargeStart must be tested before Start, because those names also end in Start;
                // a ChargeStart value of 13:30 sets slot 4 to 13 and slot 5 to 30.
                if (property.Name.EndsWith("ChargeStart"))
                {
                    schedule[4] = time.Hour;
                    schedule[5] = time.Minute;
                }
                else if (property.Name.EndsWith("End"))
                {
                    schedule[2] = time.Hour;
                    schedule[3] = time.Minute;
                }
                else if (property.Name.EndsWith("Start"))
                {
                    schedule[0] = time.Hour;
                    schedule[1] = time.Minute;
                }
            }
        }

        /// <summary>
        /// Builds one six-entry array per schedule attribute name and sends them all in a single
        /// call.
        /// </summary>
        private async Task<bool> SetPeakShiftScheduleAsync(BiosProfileEntity biosProfileEntity)
        {
            Dictionary<string, int[]> peakShiftSchedule = new Dictionary<string, int[]>();
            // Selects set properties whose DCMAttribute has PeakShiftSchedule true; here the
            // attribute is matched by type rather than by name.
            var peakShiftSchedulePropertyCollection = biosProfileEntity.GetType().GetProperties().Where(p =>
            {
                if (p.GetValue(biosProfileEntity) != null)
                {
                    var hasDcmAttributeCustomAttribute = p.CustomAttributes.Any(a => a.AttributeType == typeof(DCMAttribute));
                    if (hasDcmAttributeCustomAttribute)
                    {
                        var dcmAttribute = p.GetCustomAttribute(typeof(DCMAttribute), false) as DCMAttribute;
                        return dcmAttribute.PeakShiftSchedule;
                    }
                }

                return false;
            });

            var isOk = true;
            foreach (var property in peakShiftSchedulePropertyCollection)
            {
                var dcmAttribute = property.GetCustomAttribute(typeof(DCMAttribute), false) as DCMAttribute;
                // The DateTime is turned into text with the current culture and parsed back in
                // SetPeakShift; a value that is not a DateTime becomes an empty string and sets
                // nothing.
                var value = (property.GetValue(biosProfileEntity) as DateTime?).ToString();

                // Several properties can share one GetSet name and fill different slots of the
                // same array; a Start and an End for one day give [start hour, start minute, end
                // hour, end minute, 0, 0].
                if (peakShiftSchedule.TryGetValue(dcmAttribute.GetSet, out var schedule))
                {
                    this.SetPeakShift(value, property, schedule);
                }
                else
                {
                    schedule = new int[6];
                    this.SetPeakShift(value, property, schedule);
                    peakShiftSchedule.Add(dcmAttribute.GetSet, schedule);
                }
            }

            // The schedule is sent only when peak shift is on and at least one schedule property
            // was set; otherwise nothing is written and true is returned.
            if (biosProfileEntity.PeakShift == true && peakShiftSchedule.Count > 0)
            {
                isOk &= await this.dcimCache.SetPeakShiftScheduleAsync(peakShiftSchedule, biosProfileEntity.BiosPassword).ConfigureAwait(false);
            }

            return isOk;
        }
    }
}
