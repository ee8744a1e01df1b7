using VELVEREN.Win32.Utilities.FeatureHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.AgentHandler.Common;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FileSignatureValidator;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.NetworkHelper;
using VELVEREN.Win32.Utilities.Powershell;
using System.Linq;
using System.Threading.Tasks;
using AgentHandler;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using Newtonsoft.Json;
using Environment = System.Environment;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.Providers;

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation;

/// <summary>
/// This class handles the invocation of bios verification utility
///</summary>
public class BiosAttestationProcessor : IBiosAttestationProcessor
{
    /// <summary>
    /// Feature flag that, when enabled, makes ProcessAsync fabricate a status instead of running
    /// the script or the utility.
    /// </summary>
    private const string BiosAttestationDiagnosticFeatureName = "BiosAttestationDiagnostic";
    /// <summary>
    /// Feature mode whose integer value is the fabricated status itself, already offset by
    /// FakeBiosVerificationStatusMinValue.
    /// </summary>
    private const string BiosAttestationDiagnosticFeatureModeName = "BiosAttestationDiagnosticMode";
    /// <summary>
    /// Boundary between real and fabricated statuses: a fabricated status is a real one plus 100.
    /// Whenever a failure code is chosen, any value below 100 is treated as real.
    /// </summary>
    private const int FakeBiosVerificationStatusMinValue = 100;
    /// <summary>
    /// Utility exit code treated as "still processing"; it is tested before the exit code is
    /// validated against the exit code enum.
    /// </summary>
    private const int ExtendedTimeoutErrorCode = 25;
    /// <summary>
    /// Argument template for the utility; {0} receives the nonce.
    /// </summary>
    private const string DellBiosAttestationExecuteArgs = "-headless -noncestring {0}";
    /// <summary>
    /// Resolved against the root of the system drive, not against a special folder.
    /// </summary>
    private const string BiosVerificationSignedResponseRelativePath = "ProgramData\\Dell\\BiosVerification\\result.json";

    private readonly IFeatureHelper featureHelper;
    private readonly IFileSignatureValidator fileSignatureValidator;
    private readonly IHelper helper;
    private readonly INetworkHelper networkHelper;
    private readonly INonceHelper nonceHelper;
    private readonly ILogger<BiosAttestationProcessor> logger;
    private readonly IBiosAttestationResponseHelper responseHelper;
    private readonly IPowershellExecutionHelper powershellExecutionHelper;

    /// <summary>
    /// Creates a new instance of the BIOS Verification Processor
    /// </summary>
    /// <param name="logger">logger dependency instance</param>
    /// <param name="featureHelper">feature helper</param>
    /// <param name="fileSignatureValidator">file signature validator</param>
    /// <param name="helper">general helper</param>
    /// <param name="networkHelper">network helper</param>
    /// <param name="nonceHelper">nonce helper</param>
    /// <param name="responseHelper">response helper</param>
    /// <param name="powershellExecutionHelper">powershell execution helper</param>
    public BiosAttestationProcessor(
        ILogger<BiosAttestationProcessor> logger,
        IFeatureHelper featureHelper,
        IFileSignatureValidator fileSignatureValidator,
        IHelper helper,
        INetworkHelper networkHelper,
        INonceHelper nonceHelper,
        IBiosAttestationResponseHelper responseHelper,
        IPowershellExecutionHelper powershellExecutionHelper)
    {
        this.logger = logger;
        this.featureHelper = featureHelper;
        this.fileSignatureValidator = fileSignatureValidator;
        this.helper = helper;
        this.networkHelper = networkHelper;
        this.nonceHelper = nonceHelper;
        this.responseHelper = responseHelper;
        this.powershellExecutionHelper = powershellExecutionHelper;
    }

    /// <summary>
    /// This method provides an async handle to the processing of the task.
    /// all the logic for establishing connection, sending some arguments to the utility.
    /// the utility takes care of doing the verification or not.
    ///
    /// Sample command that will be executed (replacing path on the system on which its run)
    /// path.TrustedDevice.Service.Runner.Console.exe -headless -noncestring SnUcwA870GL2g06ZOXvXXXXXX
    /// where SnUcwA870GL2g06ZOXvXXXXXX - non-verified nonce, this will be appended by the util to the server request URL
    /// </summary>
    public async Task ProcessAsync(List<byte> windowsSecurityInfoSample)
    {
        // The diagnostic flag wins over the server version: when it is on, neither the script nor
        // the utility runs.
        var bv_diagnostic_feature_enabled = await this.featureHelper.IsFeatureEnabledAsync(BiosAttestationDiagnosticFeatureName).ConfigureAwait(false);
        this.logger.LogDebug("BIOS verification feature is enabled, BIOS verification diagnostic feature is {Status}. Trying to collect the status now.", bv_diagnostic_feature_enabled ? "Enabled" : "Disabled");

        string samplingVersion = await helper.GetServerVersionAsync().ConfigureAwait(false);

        // The version result is used twice: first to choose the status source and then to choose
        // the append overload below.
        bool is2602OrAbove = samplingVersion.IsVersionGreaterThanOrEqualToUemPatch("26.2.0.0");

        BiosVerificationResult biosVerificationStatus;
        // Stays null on the diagnostic and legacy paths, so a 26.2 or later server with
        // diagnostics enabled receives only the status byte.
        BiosAttestationResult biosAttestationResult = null;

        if (bv_diagnostic_feature_enabled)
        {
            biosVerificationStatus = await this.GetBiosAttestationFakeStatusAsync().ConfigureAwait(false);
        }
        else if (is2602OrAbove)
        {
            (biosVerificationStatus, biosAttestationResult) = await this.GetBiosAttestationStatusFromDellScriptAsync().ConfigureAwait(false);
        }
        else
        {
            // A nonce is generated only on the legacy utility path; the signed response file is
            // later checked through nonceHelper.VerifyNonce in the two-argument overload.
            var nonce = this.nonceHelper.GenerateNonce(60000);
            biosVerificationStatus = await this.GetBiosAttestationStatusAsync(nonce).ConfigureAwait(false);
        }

        // The overload follows the server version, not the source used, so a fabricated pass or
        // fail on an older server still goes through the signed response file check.
        if (is2602OrAbove)
        {
            this.AppendDellBiosAttestationResult(windowsSecurityInfoSample, biosVerificationStatus, biosAttestationResult);
        }
        else
        {
            this.AppendDellBiosAttestationResult(windowsSecurityInfoSample, biosVerificationStatus);
        }
    }

    /// <summary>
    /// Append result to windows security info sample, VELVEREN Hub will directly read the value from sample.
    /// Error/success code is not added to log, VELVEREN Hub will use target value in code for logging.
    /// </summary>
    /// <param name="windowsSecurityInfoSample"></param>
    /// <param name="biosVerificationStatus"></param>
    /// <param name="biosAttestationResult"></param>
    public void AppendDellBiosAttestationResult(List<byte> windowsSecurityInfoSample, BiosVerificationResult biosVerificationStatus, BiosAttestationResult biosAttestationResult)
    {
        // The status byte always comes first; the JSON that may follow has no separator or length
        // prefix.
        windowsSecurityInfoSample.Add((byte)biosVerificationStatus);
        // A null result, as on the no-network, error and diagnostic paths, produces no JSON bytes
        // at all.
        var dellBiosResult = biosAttestationResult != null ? JsonConvert.SerializeObject(biosAttestationResult) : string.Empty;
        if (!string.IsNullOrEmpty(dellBiosResult))
        {
            windowsSecurityInfoSample.AddRange(System.Text.Encoding.UTF8.GetBytes(dellBiosResult));
        }

        this.logger.LogDebug("BiosVerificationStatus: {BiosVerificationStatus}", biosVerificationStatus);
    }

    /// <summary>
    /// Append result to windows security info sample, VELVEREN Hub will directly read the value from sample.
    /// Error/success code is not added to log, VELVEREN Hub will use target value in code for logging.
    /// </summary>
    /// <param name="windowsSecurityInfoSample"></param>
    /// <param name="biosVerificationStatus"></param>
    public void AppendDellBiosAttestationResult(List<byte> windowsSecurityInfoSample, BiosVerificationResult biosVerificationStatus)
    {
        BiosVerificationResult bvResult;
        string justificationJson = string.Empty;
        try
        {
            // Only real pass or fail and fabricated pass or fail look for a signed response; every
            // other status is appended unchanged with no JSON.
            if (this.ReceivedResponseFromServer(biosVerificationStatus) ||
                this.FabricatedResponseForDiagnostics(biosVerificationStatus))
            {
                // Example: if the system folder is C:\Windows\system32, the root is C:\ and the
                // relative path is appended to it.
                var bvSignedResponsePath =
                    Path.Combine(
                        Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System)),
                        BiosVerificationSignedResponseRelativePath);
                if (this.responseHelper.SignedResponseExists(bvSignedResponsePath))
                {
                    var safeBiosResponseSignedEnvelopeJson = this.responseHelper.ReadSignedResponse(bvSignedResponsePath);
                    // VerifyNonce is evaluated first even for a fabricated pass or fail, so an
                    // exception from it still reaches the catch block; only its false result is
                    // ignored for fabricated statuses.
                    if (this.VerifyNonce(safeBiosResponseSignedEnvelopeJson) ||
                        this.FabricatedResponseForDiagnostics(biosVerificationStatus))
                    {
                        // Only a response that passed the nonce check, or one accepted for a
                        // fabricated status, is attached as justification.
                        justificationJson = safeBiosResponseSignedEnvelopeJson;
                    }
                    else
                    {
                        // A failed nonce replaces the pass or fail status, so the server sees why
                        // no justification follows.
                        bvResult = (int)biosVerificationStatus < FakeBiosVerificationStatusMinValue ? BiosVerificationResult.NonceVerificationFailed : BiosVerificationResult.FakeNonceVerificationFailed;
                        biosVerificationStatus = bvResult;
                    }
                }
                else
                {
                    // Example: a real BiosAttestationFail becomes SignedResponseFileNotFound, and
                    // a fabricated pass becomes FakeSignedResponseFileNotFound.
                    bvResult = (int)biosVerificationStatus < FakeBiosVerificationStatusMinValue ? BiosVerificationResult.SignedResponseFileNotFound : BiosVerificationResult.FakeSignedResponseFileNotFound;
                    biosVerificationStatus = bvResult;
                }
            }
        }
        catch (Exception e)
        {
            // justificationJson is still empty here because it is assigned only after the last
            // call that can throw, so only the error status is appended.
            this.logger.LogError(e, "Error processing safe bios response file");
            biosVerificationStatus = (int)biosVerificationStatus < FakeBiosVerificationStatusMinValue ? BiosVerificationResult.SignedResponseProcessingError : BiosVerificationResult.FakeSignedResponseProcessingError;
        }

        // Status byte first, then the justification as UTF-8, matching the layout of the
        // three-argument overload.
        windowsSecurityInfoSample.Add((byte)biosVerificationStatus);
        if (!string.IsNullOrWhiteSpace(justificationJson))
        {
            windowsSecurityInfoSample.AddRange(System.Text.Encoding.UTF8.GetBytes(justificationJson));
        }
    }

    /// <summary>
    /// Subtracts the offset and accepts the mode value only if the difference is a defined real
    /// status. Example: a mode value of 105 gives 5; if 5 is defined, 105 is returned as the
    /// fabricated status, otherwise FakeBiosVerificationTampered.
    /// </summary>
    private Task<BiosVerificationResult> GetBiosAttestationFakeStatusAsync()
    {
        var enumResult = this.featureHelper.GetFeatureModeValue(BiosAttestationDiagnosticFeatureModeName);
        var internalCode = enumResult - FakeBiosVerificationStatusMinValue;
        if (Enum.GetValues(typeof(BiosVerificationResult)).Cast<int>().Contains(internalCode))
        {
            this.logger.LogDebug("Faking {internalCode} scenario for diagnostic/testing", (BiosVerificationResult)internalCode);
            return Task.FromResult((BiosVerificationResult)enumResult);
        }

        this.logger.LogError("Error validating diagnostic BIOS verification status, Found: {fakeStatusCode}", enumResult);
        return Task.FromResult(BiosVerificationResult.FakeBiosVerificationTampered);
    }

    /// <summary>
    /// This logic will call the bios verification utility with the generated nonce and gather the exit code from the process.
    /// Once we get the exit code from the process then mapping it to the result enums and returns the BiosVerificationStatus.
    /// </summary>
    /// <param name="nonce"></param>
    /// <returns></returns>
    private async Task<BiosVerificationResult> GetBiosAttestationStatusAsync(string nonce)
    {
        // Checks run in a fixed order and the first failure returns: network, utility located,
        // path non-empty, signature, then exit code. Any exception yields
        // BiosVerificationUnknownError.
        try
        {
            if (!this.networkHelper.IsInternetConnectivityAvailable())
            {
                this.logger.LogWarning("BIOS verification: no network connection");
                return BiosVerificationResult.NoNetworkPresent;
            }

            // See BiosVerificationAgentInfo for how the executable path is chosen.
            BiosVerificationAgentInfo uemAgentInfo = BiosVerificationAgentInfo.GetInfo(helper);
            if (!uemAgentInfo.Found)
            {
                this.logger.LogWarning("BIOS verification utility is not found on the device");
                return BiosVerificationResult.NoBiosAttestationUtilityInstalled;
            }

            if (string.IsNullOrEmpty(uemAgentInfo.BiosVerificationAgentPath))
            {
                this.logger.LogWarning("BIOS verification utility path is invalid");
                return BiosVerificationResult.NoBiosAttestationUtilityInstalled;
            }

            // The executable must pass the trust check with one of two certificate subjects. The
            // second subject is tried only after the first fails, and failing both returns
            // BiosVerificationUtilityTampered without running the file.
            bool isBVjFileTrustAndSigningCertSubjectDesignated = this.fileSignatureValidator.VerifyFileTrustAndSigningCertSubject(uemAgentInfo.BiosVerificationAgentPath, "CN=Dell Technologies Inc");
            if (!isBVjFileTrustAndSigningCertSubjectDesignated)
            {
                bool isBVjFileTrustAndSigningCertSubjectDeviceCanAccess = this.fileSignatureValidator.VerifyFileTrustAndSigningCertSubject(uemAgentInfo.BiosVerificationAgentPath, "CN=Dell Inc");
                if (!isBVjFileTrustAndSigningCertSubjectDeviceCanAccess)
                {
                    this.logger.LogWarning("{BiosVerificationAgentPath} is not signed by Oem vendor. Please validate the executable is authentic and provide one that is signed for use.", uemAgentInfo.BiosVerificationAgentPath);
                    return BiosVerificationResult.BiosVerificationUtilityTampered;
                }
            }

            this.logger.LogDebug("Executing BIOS verification utility at location {BiosVerificationAgentPath} with arguments {DellBiosAttestationExecuteArgs}.", uemAgentInfo.BiosVerificationAgentPath, DellBiosAttestationExecuteArgs);

            // Start process with redirected standard output
            int? exitCode = await this.RequestBiosVerificationProcessAsync(uemAgentInfo.BiosVerificationAgentPath, nonce).ConfigureAwait(false);

            // A null exit code from the process helper is reported as an unknown error instead of
            // being mapped.
            if (exitCode == null)
            {
                this.logger.LogWarning("An error occurred while executing BIOS verification utility executable: {BiosVerificationAgentPath}", uemAgentInfo.BiosVerificationAgentPath);
                return BiosVerificationResult.BiosVerificationUnknownError;
            }

            // Tested before Enum.IsDefined, so code 25 yields BiosVerificationRequestProcessing
            // whether or not the enum defines it.
            if (exitCode == ExtendedTimeoutErrorCode)
            {
                this.logger.LogWarning("BIOS verification utility is taking too long, Bios verification sample will be sent asynchronously");
                return BiosVerificationResult.BiosVerificationRequestProcessing;
            }

            // Rejects codes outside the exit code enum, so the switch below sees only named
            // values.
            if (!Enum.IsDefined(typeof(DellBiosExitCode), exitCode))
            {
                this.logger.LogWarning("BIOS verification utility: Unknown exit code");
                return BiosVerificationResult.BiosVerificationUnknownError;
            }

            // Each named exit code maps to one status. Only Success and FailedResult produce
            // statuses that later trigger the signed response check.
            switch ((DellBiosExitCode)exitCode)
            {
            case DellBiosExitCode.Success:
                this.logger.LogDebug("BIOS verification utility: The BIOS on this system matches the expected values");
                return BiosVerificationResult.BiosVerificationPass;
            case DellBiosExitCode.FailedResult:
                this.logger.LogWarning("BIOS verification utility: The BIOS on this system does not match the expected values");
                return BiosVerificationResult.BiosAttestationFail;
            case DellBiosExitCode.TamperedResult:
                this.logger.LogWarning("BIOS verification utility: The verification result has been tampered with");
                return BiosVerificationResult.BiosVerificationTampered;
            case DellBiosExitCode.InvalidCommandLineArg:
                this.logger.LogWarning("BIOS verification utility: An invalid command line argument was specified");
                return BiosVerificationResult.BiosVerificationInvalidCommandLineArg;
            case DellBiosExitCode.InsufficientPrivileges:
                this.logger.LogWarning("BIOS verification utility: Application is running with insufficient privileges");
                return BiosVerificationResult.BiosVerificationInsufficientPrivileges;
            case DellBiosExitCode.InternalError:
                this.logger.LogWarning("BIOS verification utility: An internal error has occurred");
                return BiosVerificationResult.BiosVerificationInternalError;
            case DellBiosExitCode.ServerResponseError:
                this.logger.LogWarning("BIOS verification utility: Server responded with an error");
                return BiosVerificationResult.BiosVerificationServerResponseError;
            case DellBiosExitCode.DriverError:
                this.logger.LogWarning("BIOS verification utility: An issue in the driver has occurred");
                return BiosVerificationResult.BiosVerificationDriverError;
            case DellBiosExitCode.InvalidBiosDataError:
                this.logger.LogWarning("BIOS verification utility:  An error has occurred because a piece of the BIOS data used to perform verification is invalid");
                return BiosVerificationResult.BiosVerificationInvalidBiosDataError;
            case DellBiosExitCode.PrintHelpSuccess:
                this.logger.LogWarning("BIOS verification utility: This is returned when the help command line argument was specified from command line. This is not a failure but used to distinguish between a true success of this utility");
                return BiosVerificationResult.BiosVerificationPrintHelpSuccess;
            case DellBiosExitCode.UnknownError:
                this.logger.LogWarning("BIOS verification utility: An unknown error occurred");
                return BiosVerificationResult.BiosVerificationUnknownError;
            case DellBiosExitCode.PlatformNotSupported:
                this.logger.LogWarning("BIOS verification utility: Unsupported platform");
                return BiosVerificationResult.PlatformNotSupported;
            default:
                this.logger.LogWarning("BIOS verification utility: Unknown exit code");
                return BiosVerificationResult.BiosVerificationUnknownError;
            }
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, "Error while getting BIOS Verification Status");
            return BiosVerificationResult.BiosVerificationUnknownError;
        }
    }

    /// <summary>
    /// Runs the embedded BIOS attestation PowerShell script and maps its output to a verification result
    /// together with the parsed attestation data.
    /// </summary>
    /// <returns></returns>
    private async Task<(BiosVerificationResult, BiosAttestationResult)> GetBiosAttestationStatusFromDellScriptAsync()
    {
        // The network check sits outside the try block and returns before the script resource is
        // loaded.
        if (!this.networkHelper.IsInternetConnectivityAvailable())
        {
            this.logger.LogWarning("BIOS verification: no network connection");
            return (BiosVerificationResult.NoNetworkPresent, null);
        }

        try
        {
            this.logger.LogInformation("Powershell command run started for BIOS attestation");
            // The script comes from an embedded resource as raw bytes.
            var executionResult = await this.ExecutePowershellScriptAsync(global::AgentHandler.BiosProfileResources.Get_TrustedDeviceResults).ConfigureAwait(false);
            this.logger.LogInformation("Powershell command run completed");

            // Only the Results list of the execution response is used.
            return this.ParsePowershellResults(executionResult.Results);
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, "Error while getting BIOS Verification Status");
            return (BiosVerificationResult.BiosVerificationUnknownError, null);
        }
    }

    private Task<PowershellExecutionResponse> ExecutePowershellScriptAsync(byte[] scriptBytes)
    {
        // The script bytes are Base64-encoded before being handed to the PowerShell helper, along
        // with 120 as its timeout argument and the native architecture.
        string encodedScript = Convert.ToBase64String(scriptBytes);

        return this.powershellExecutionHelper.LaunchPowershellProcessAsync(
            encodedScript,
            120,
            ExecutionArchitecture.Native);
    }

    private (BiosVerificationResult, BiosAttestationResult) ParsePowershellResults(List<string> results)
    {
        try
        {
            // Only the first output line is parsed and later lines are ignored; a null or empty
            // list is treated like blank output.
            var output = results?.FirstOrDefault();
            if (string.IsNullOrWhiteSpace(output))
            {
                return (BiosVerificationResult.BiosVerificationUnknownError, null);
            }

            this.logger.LogDebug("Powershell command output: {Output}", output);

            // JSON null deserializes to null and becomes BiosAttestationFail; malformed text
            // throws and ends in the catch block as an unknown error.
            var biosAttestationResult = JsonConvert.DeserializeObject<BiosAttestationResult>(output);
            if (biosAttestationResult == null)
            {
                return (BiosVerificationResult.BiosAttestationFail, null);
            }

            // Flags are checked in precedence order: tampering, then pass, then unsupported
            // platform, else failure. Example: BvResult true with BvResultIndicatesTampering true
            // returns BiosVerificationTampered; all three false returns BiosAttestationFail.
            if (biosAttestationResult.BvResultIndicatesTampering)
            {
                return (BiosVerificationResult.BiosVerificationTampered, biosAttestationResult);
            }

            if (biosAttestationResult.BvResult)
            {
                return (BiosVerificationResult.BiosVerificationPass, biosAttestationResult);
            }
            else if (biosAttestationResult.BvResultBiosNotSupported)
            {
                return (BiosVerificationResult.PlatformNotSupported, biosAttestationResult);
            }

            return (BiosVerificationResult.BiosAttestationFail, biosAttestationResult);
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, "Error occurred while parsing PowerShell results");
            return (BiosVerificationResult.BiosVerificationUnknownError, null);
        }
    }

    /// <summary>
    /// Checks whether the status is a pass or fail result received from the server; tamper codes are deliberately
    /// not included.
    /// </summary>
    /// <returns></returns>
    private bool ReceivedResponseFromServer(BiosVerificationResult biosAttestationStatus)
    {
        // These are the only real statuses for which the two-argument append overload reads the
        // signed response file.
        return biosAttestationStatus == BiosVerificationResult.BiosVerificationPass || biosAttestationStatus == BiosVerificationResult.BiosAttestationFail;
    }

    /// <summary>
    /// This condition can fabricate a response for diagnostic and testing purposes.
    /// </summary>
    /// <returns></returns>
    private bool FabricatedResponseForDiagnostics(BiosVerificationResult biosAttestationStatus)
    {
        // These fabricated counterparts of pass and fail get the signed response file check, but
        // their nonce outcome is ignored.
        return biosAttestationStatus == BiosVerificationResult.FakeBiosVerificationPass ||
            biosAttestationStatus == BiosVerificationResult.FakeBiosVerificationFail;
    }

    /// <summary>
    /// Verifies that the safe result signed nonce matches the original nonce
    /// </summary>
    /// <returns></returns>
    private bool VerifyNonce(string responseJson)
    {
        // Invalid JSON throws here and is handled by the caller's catch block; a missing Payload
        // or Nonce passes null to nonceHelper.VerifyNonce.
        var sample = JsonConvert.DeserializeObject<SafeBiosSignedSample>(responseJson);
        return this.nonceHelper.VerifyNonce(sample?.Payload?.Nonce);
    }

    /// <summary>
    /// Sets up the request for BIOS Verification and runs the utility
    /// </summary>
    /// <param name="biosVerificationAgentPath"></param>
    /// <param name="nonceString"></param>
    /// <returns></returns>
    private Task<int?> RequestBiosVerificationProcessAsync(string biosVerificationAgentPath, string nonceString)
    {
        // Example: the nonce abc produces the arguments -headless -noncestring abc.
        var arguments = string.Format(DellBiosAttestationExecuteArgs, nonceString); // pass nonce in arguments

        // wait until the utility has executed, the utility handles the HTTP call
        return this.helper.StartProcessWithOutputAsync(biosVerificationAgentPath, arguments, BiosAttestationResponseHelper.ExtendedTimeout);
    }

    /// <summary>
    /// Minimal shape for deserializing the signed response file: only Payload.Nonce is read, and
    /// Newtonsoft ignores other properties by default.
    /// </summary>
    public sealed class SafeBiosSignedSample
    {
        public SafeBiosPayload Payload { get; set; }

        public sealed class SafeBiosPayload
        {
            public string Nonce { get; set; }
        }
    }
}
