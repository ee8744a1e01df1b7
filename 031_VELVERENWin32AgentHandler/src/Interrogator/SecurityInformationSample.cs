/*
 * Builds the security information sample from four values: hardware encryption (3 when the disk
 * encryption check passes, otherwise 0), passcode present, passcode compliant, and a flag equal to
 * the passcode status. Preparing the sample has side effects. On a non-domain device that is not
 * compliant, and while no NativeEnrollment process is running, it applies local security settings
 * from profile.cfg and launches the passcode-change prompt. Passcode status is cached in the
 * "PasscodeStatus" agent setting: a stored "True" is used directly, and any other stored state
 * triggers a fresh check that is written back. The 7-byte payload is placed after an 18-byte
 * generic header.
 */
using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.AgentHandler.Common;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using Microsoft.Extensions.Logging;
using Core.Business;
using Core.Model;
using Core.Provider;
using VELVEREN.Win32.Utilities;
using System.Diagnostics;

namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    /// <summary>
    /// Class which prepares security information Sample
    /// </summary>
    public class SecurityInformationSample : IInterrogatorSample
    {
        private readonly IHelper helper;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IDiskEncryptionSample diskEncryptionSample;
        private readonly IRegistryHelper registryHelper;
        private readonly ICreateProcessAsUserWrapper createProcessAsUserWrapper;
        private readonly ILogger < SecurityInformationSample > logger;
        private readonly IPasscodeHelper passcodeHelper;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityInformationSample"/> class.
        /// </summary>
        /// <param name="passcodeHelper">passcode helper</param>
        /// <param name="helper">helper</param>
        /// <param name="agentSettingBusiness">agent setting business</param>
        /// <param name="diskEncryptionSample">disk encryption sample</param>
        /// <param name="registryHelper">registry helper</param>
        /// <param name="createProcessAsUserWrapper">create process as user wrapper</param>
        /// <param name="logger">logger instance</param>
        public SecurityInformationSample(IPasscodeHelper passcodeHelper, IHelper helper, IAgentSettingBusiness agentSettingBusiness
            , IDiskEncryptionSample diskEncryptionSample
            , IRegistryHelper registryHelper, ICreateProcessAsUserWrapper createProcessAsUserWrapper
            , ILogger < SecurityInformationSample > logger)
        {
            this.passcodeHelper = passcodeHelper;
            this.helper = helper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.diskEncryptionSample = diskEncryptionSample;
            this.registryHelper = registryHelper;
            this.createProcessAsUserWrapper = createProcessAsUserWrapper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public object SampleObject { get; set; }

        /// <inheritdoc />
        public async Task < SampleMessageEntity > PrepareSamplesAsync()
        {
            SampleMessageEntity sampleMessage = new SampleMessageEntity();
            var securitySample = new List < byte >();
            try
            {
                // Only two values are produced here: 3 when the encryption check passes and 0
                // otherwise.
                int hardwareEncryption = 0;
                if(diskEncryptionSample.SystemSecurityStatus())
                {
                    hardwareEncryption = 3;
                }

                var passcodeStatus = await GetPasscodeStatusAsync();
                // passcode and passcodeStatus hold the same value, so the present byte and the
                // error-flag byte are always equal.
                bool passcode = passcodeStatus;
                logger.LogDebug("Passcode Present = {passcodePresent}", passcodeStatus);
                // Any registry value other than the exact string "False", including null, passes
                // the first test. Only then is the profile compliance check called, because &&
                // short-circuits.
                bool compliant = !Equals(registryHelper.GetValueFromRegistry(@"SOFTWARE\LANVAREN", "PasscodeChanged"), "False") && passcodeHelper.CheckPasscodeComplianceWithProfile();
                logger.LogDebug("Passcode compliant with profiles = {passcodeCompliantWithProfiles} ", compliant);
                // A running NativeEnrollment process suppresses the remediation below, so a prompt
                // already on screen is not launched a second time.
                var isEnrollmentProcessRuning = Process.GetProcessesByName("NativeEnrollment").Any();
                //Ctlt + alt + delete for below scenario
                if (!isEnrollmentProcessRuning && !compliant && !passcodeHelper.IsInDomain())
                {
                    // The default profile.cfg next to the agent binaries supplies the settings
                    // applied before the user is prompted.
                    string defaultLanvarenProfilePath = Path.Combine(helper.AgentBinaryPath, "profile.cfg");
                    passcodeHelper.UpdateLocalSecuritySettings(defaultLanvarenProfilePath);
                    PromptPasscodeChange();
                }

                // Payload sizes are a 4-byte int followed by three 1-byte bools, 7 bytes in all.
                byte[] hardwareEncryptionBytes = BitConverter.GetBytes(hardwareEncryption);
                byte[] passcodePresentBytes = BitConverter.GetBytes(passcode);
                byte[] passcodeCompliantBytes = BitConverter.GetBytes(compliant);
                byte[] sampleErrorFlagBytes = BitConverter.GetBytes(passcodeStatus);
                securitySample.AddRange(hardwareEncryptionBytes);
                securitySample.AddRange(passcodePresentBytes);
                securitySample.AddRange(passcodeCompliantBytes);
                securitySample.AddRange(sampleErrorFlagBytes);
                // The list always holds 7 bytes at this point, so this branch is taken whenever no
                // exception occurred.
                if(securitySample.Count > 0)
                {
                    sampleMessage.SampleMessage = GetNetworkSampleBytes(securitySample);
                    return sampleMessage;
                }
            }
            catch(Exception ex)
            {
                logger.LogError(ex, "PrepareSamplesAsync");
            }

            // Reached only after an exception, since the success path returns above.
            sampleMessage.SampleMessage = Array.Empty<byte>();
            return sampleMessage;
        }

        /// <summary>
        /// The header is expected to fill exactly the first 18 bytes. The length passed to it is
        /// the total message length, header included, so a 7-byte payload gives 25.
        /// </summary>
        private static byte[] GetNetworkSampleBytes(List < byte > securitySample)
        {
            // One short for payload length and other for generic header
            var byteData = new byte[securitySample.Count + 18];
            var header = Utility.GetGenericMessageHeader(InterrogatorEnumerations.SecurityInformation, byteData.Length);
            header.CopyTo(byteData, 0);
            securitySample.CopyTo(byteData, 18);
            return byteData;
        }

        private async Task UpdatePasscodeStatusInDatabaseAsync(bool currentStatus)
        {
            // The stored strings must match the exact, case-sensitive "True" comparison in
            // GetPasscodeStatusAsync.
            await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = "PasscodeStatus", Value = currentStatus ? "True" : "False"
            });
        }
        
        private async Task<bool> GetPasscodeStatusAsync()
        {
            // Domain-joined devices report a passcode as present without reading or writing the
            // cached setting.
            if (passcodeHelper.IsInDomain())
            {
                logger.LogDebug("This is domain joined device, not checking for passcode status ");
                return true;
            }

            var agentSetting = await agentSettingBusiness.GetSettingsAsync("PasscodeStatus");
            if(agentSetting != null)
            {
                logger.LogDebug("Passcode status - {passcodeStatusSetting}", agentSetting.Value);
                // Only an exact "True" short-circuits. A stored "False" or a missing setting is
                // re-checked and rewritten on every sample, so a newly set passcode is picked up.
                if(agentSetting.Value.Equals("True"))
                {
                    return true;
                }
            }

            logger.LogDebug("The passcode setting in the database is empty or set to false.");
            logger.LogDebug("Calling passcode present API.");
            // The freshly read value is persisted before returning, so the next call can use the
            // cache once it becomes "True".
            bool passcodeStatus = passcodeHelper.PasscodePresent;
            await UpdatePasscodeStatusInDatabaseAsync(passcodeStatus);
            return passcodeStatus;
        }

        private void PromptPasscodeChange()
        {
            // cmd /C runs NativeEnrollment.exe with the Passcode argument and then exits. That
            // executable's process name is the one checked before prompting.
            string processArguments = "/C  NativeEnrollment.exe \"Passcode\" ";
            createProcessAsUserWrapper.ExecuteCommand("cmd.exe", helper.AgentBinaryNet462Path, processArguments);
        }
    }
}
